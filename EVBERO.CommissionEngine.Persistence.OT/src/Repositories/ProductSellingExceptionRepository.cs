/*
 * Exposes product selling exceptions through the generic base repository with no extra queries.
 * All data access is inherited from the base type, built from the context and logger.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class ProductSellingExceptionRepository : BaseRepository<ProductSellingException>, IProductSellingExceptionRepository
    {
        public ProductSellingExceptionRepository(CommissionContext db, ILogger<ProductSellingExceptionRepository> log)
        : base(db, log)
        {
        }
    }
}
