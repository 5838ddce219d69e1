/*
 * Exposes notification messages through the generic base repository with no extra queries. All
 * data access comes from the base type, which is built from the injected context and logger.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class NotificationMessageRepository : BaseRepository<NotificationMessage>, INotificationMessageRepository
    {
        public NotificationMessageRepository(CommissionContext db, ILogger<NotificationMessageRepository> log)
        : base(db, log)
        {
        }
    }
}
