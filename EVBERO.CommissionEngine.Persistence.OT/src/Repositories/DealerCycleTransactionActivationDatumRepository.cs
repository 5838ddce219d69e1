/*
 * Repository for dealer cycle transaction activation data. It adds a lookup by commission data ID
 * to the generic base repository, using its own reference to the context it also passes to that
 * base.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DealerCycleTransactionActivationDatumRepository : BaseRepository<DealerCycleTransactionActivationDatum>, IDealerCycleTransactionActivationDatumRepository
    {
        private readonly CommissionContext db;
        public DealerCycleTransactionActivationDatumRepository(CommissionContext Db, ILogger<DealerCycleTransactionActivationDatumRepository> log) : base(Db, log) => db = Db;
        /// <summary>
        /// Returns the first row whose CommissionDataId matches, or null when none does.
        /// </summary>
        public DealerCycleTransactionActivationDatum GetByID(long commissionDataID)
        {
            return db.DealerCycleTransactionActivationDatums.FirstOrDefault(x => x.CommissionDataId == commissionDataID);
        }

    }
}
