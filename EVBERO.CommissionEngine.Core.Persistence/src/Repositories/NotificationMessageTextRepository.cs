/*
 * Gives NotificationMessageText entities whatever operations the generic base repository provides
 * and adds no extra queries. The constructor only forwards the context and logger to the base.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class NotificationMessageTextRepository : BaseRepository<NotificationMessageText>, INotificationMessageTextRepository
    {
        public NotificationMessageTextRepository(CommissionContext db,
                                                    ILogger<NotificationMessageTextRepository> log)
                                   : base(db, log)
        {
        }
    }
}
