/*
 * Repository for DealerSuspension entities with no members of its own, so the generic base
 * repository supplies all data access.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DealerSuspensionRepository : BaseRepository<DealerSuspension>, IDealerSuspensionRepository
    {
        public DealerSuspensionRepository(CommissionContext db, ILogger<DealerSuspensionRepository> log) : base(db, log) { }
    }
}
