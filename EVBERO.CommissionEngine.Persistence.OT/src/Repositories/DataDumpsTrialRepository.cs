/*
 * Repository for DataDumpsTrial entities with no members of its own, so all data access comes from
 * the generic base repository.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;


namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DataDumpsTrialRepository : BaseRepository<DataDumpsTrial>, IDataDumpsTrialRepository
    {
        public DataDumpsTrialRepository(CommissionContext db, ILogger<DataDumpsTrialRepository> log) : base(db, log)
        {

        }
    }
}
