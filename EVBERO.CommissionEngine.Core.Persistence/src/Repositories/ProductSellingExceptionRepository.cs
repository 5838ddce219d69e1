/*
 * Gives ProductSellingException entities the operations of the generic base repository without
 * adding queries. The constructor passes the context and logger straight to the base class.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class ProductSellingExceptionRepository : BaseRepository<ProductSellingException>, IProductSellingExceptionRepository
    {
        public ProductSellingExceptionRepository(CommissionContext db,
                                             ILogger<ProductSellingExceptionRepository> log)
                                             : base(db, log)
        {
        }

    }
}
