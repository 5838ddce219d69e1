/*
 * Exposes notification message texts through the generic base repository with no extra queries.
 * All data access comes from the base type, which is built from the context and logger.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class NotificationMessageTextRepository : BaseRepository<NotificationMessageText>, INotificationMessageTextRepository
    {
        public NotificationMessageTextRepository(CommissionContext db, ILogger<NotificationMessageTextRepository> log)
        : base(db, log)
        {
        }
    }
}
