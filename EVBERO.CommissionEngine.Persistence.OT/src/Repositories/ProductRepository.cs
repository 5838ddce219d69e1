/*
 * Exposes products through the generic base repository with no extra queries. All reads and writes
 * are inherited from the base type.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class ProductRepository : BaseRepository<Product>, IProductRepository
    {
        public ProductRepository(CommissionContext db, ILogger<ProductRepository> log)
        : base(db, log)
        {
        }
    }
}
