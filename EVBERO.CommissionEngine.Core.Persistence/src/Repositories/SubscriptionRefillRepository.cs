/*
 * Gives SubscriptionRefill entities the generic base repository's operations and defines no
 * additional queries. The constructor forwards the context and logger to the base.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class SubscriptionRefillRepository : BaseRepository<SubscriptionRefill>, ISubscriptionRefillRepository
    {
        public SubscriptionRefillRepository(CommissionContext db,
                                 ILogger<SubscriptionRefillRepository> log)
                                 : base(db, log)
        {
        }
    }
}
