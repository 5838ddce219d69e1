/*
 * Exposes DataDumpsTrial persistence through the generic base repository and adds no queries; the
 * constructor only forwards the context and logger.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DataDumpsTrialRepository : BaseRepository<DataDumpsTrial>, IDataDumpsTrialRepository
    {
        public DataDumpsTrialRepository(CommissionContext db, ILogger<DataDumpsTrialRepository> log)
            : base(db, log) { }
    }
}
