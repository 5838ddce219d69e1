/*
 * Exposes DwhdumpsTrial records through the shared BaseRepository and adds no members; the context
 * and logger go straight to the base constructor.
 */
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DwhdumpsTrialRepository : BaseRepository<EVBERO.CommissionEngine.Domain.OT.DwhdumpsTrial>, IDwhdumpsTrialRepository
    {
        public DwhdumpsTrialRepository(CommissionContext db, ILogger<DwhdumpsTrialRepository> log) : base(db, log)
        {
        }
    }
}
