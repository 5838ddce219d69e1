/*
 * Gives ProductSelling entities the generic base repository's operations. It also keeps the
 * context in its own field, though none of the shown members query through that field, and it
 * defines no methods of its own.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class ProductSellingRepository : BaseRepository<ProductSelling>, IProductSellingRepository
    {
        private readonly CommissionContext db;
        public ProductSellingRepository(CommissionContext Db,
                                                ILogger<ProductSellingRepository> log)
                                                : base(Db, log)
        {
            db = Db;
        }





    }


}
