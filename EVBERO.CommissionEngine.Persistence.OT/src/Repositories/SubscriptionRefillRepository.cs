/*
 * Exposes subscription refills through the generic base repository with no extra queries. All data
 * access is inherited from the base type, built from context and logger.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class SubscriptionRefillRepository : BaseRepository<SubscriptionRefill>, ISubscriptionRefillRepository
    {
        public SubscriptionRefillRepository(CommissionContext db, ILogger<SubscriptionRefillRepository> log)
        : base(db, log)
        {
        }
    }
}
