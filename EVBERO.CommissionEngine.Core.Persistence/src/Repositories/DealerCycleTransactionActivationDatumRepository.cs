/*
 * Repository for DealerCycleTransactionActivationDatum that keeps its own reference to the
 * CommissionContext also given to the base class, and adds one lookup by commission data ID.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DealerCycleTransactionActivationDatumRepository : BaseRepository<DealerCycleTransactionActivationDatum>, IDealerCycleTransactionActivationDatumRepository
    {
        private readonly CommissionContext db;

        public DealerCycleTransactionActivationDatumRepository(CommissionContext Db, ILogger<DealerCycleTransactionActivationDatumRepository> log)
            : base(Db, log)
        {
            this.db = Db; 
        }

        /// <summary>
        /// Filters on CommissionDataId and returns null when no row has it. With no ordering, the
        /// database decides which of several matches is returned.
        /// </summary>
        public DealerCycleTransactionActivationDatum GetByID(long commissionDataID)
        {
           return db.DealerCycleTransactionActivationDatums.FirstOrDefault(x => x.CommissionDataId == commissionDataID);
        }
    }
}
