/*
 * Gives NotificationMessage entities the generic base repository's operations and adds no queries
 * of its own. The context and logger go straight to the base constructor.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class NotificationMessageRepository : BaseRepository<NotificationMessage>, INotificationMessageRepository
    {
        public NotificationMessageRepository(CommissionContext db,
                                    ILogger<NotificationMessageRepository> log)
                       : base(db, log)
        {
        }
    }
}
