/*
 * Exposes product selling records through the generic base repository with no queries of its own.
 * It also keeps its own reference to the same context that it passes to the base.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class ProductSellingRepository : BaseRepository<ProductSelling>, IProductSellingRepository
    {
        private readonly CommissionContext db;
        public ProductSellingRepository(CommissionContext Db, ILogger<ProductSellingRepository> log)
        : base(Db, log)
        {
            db = Db;
        }
    }

}
