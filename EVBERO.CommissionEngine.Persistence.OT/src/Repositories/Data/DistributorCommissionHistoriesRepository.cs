/*
 * Repository for DistributorCommissionHistory rows that adds nothing of its own: every query and
 * write is inherited from BaseRepository, built on the given CommissionContext and logger.
 */
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    public class DistributorCommissionHistoriesRepository : BaseRepository<DistributorCommissionHistory>, IDistributorCommissionHistoriesRepository
    {
        public DistributorCommissionHistoriesRepository(CommissionContext db, ILogger<DistributorCommissionHistoriesRepository> log) : base(db, log)
        {

        }
    }
}
