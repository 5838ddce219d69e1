/*
 * Binds DwhdumpsTrial entities to the generic repository base by passing the commission context
 * and logger through, with no extra queries.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DwhdumpsTrialRepository : BaseRepository<DwhdumpsTrial>, IDwhdumpsTrialRepository
    {
        public DwhdumpsTrialRepository(CommissionContext db, ILogger<DwhdumpsTrialRepository> log) : base(db, log)
        {
        }
    }
}
