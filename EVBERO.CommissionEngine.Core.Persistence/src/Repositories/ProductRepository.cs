/*
 * Gives Product entities the generic base repository's operations and defines no queries of its
 * own. The constructor forwards the context and logger unchanged.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class ProductRepository : BaseRepository<Product>, IProductRepository
    {
        public ProductRepository(CommissionContext db,
                                 ILogger<ProductRepository> log)
                                 : base(db, log)
        {
        }
    }
}
