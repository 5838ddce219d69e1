/*
 * Provides DealerSuspension persistence only through the inherited BaseRepository operations; the
 * constructor passes the context and logger straight to it.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DealerSuspensionRepository : BaseRepository<DealerSuspension>, IDealerSuspensionRepository
    {
        public DealerSuspensionRepository(CommissionContext db, ILogger<DealerSuspensionRepository> log)
            : base(db, log) { }
    }
}
