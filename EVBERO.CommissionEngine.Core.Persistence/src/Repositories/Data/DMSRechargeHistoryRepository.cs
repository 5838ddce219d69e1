/*
 * DMSRechargeHistory repository that relies entirely on BaseRepository's generic members.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    public class DMSRechargeHistoryRepository : BaseRepository<DMSRechargeHistory>, IDMSRechargeHistoryRepository
    {
        public DMSRechargeHistoryRepository(CommissionContext db, ILogger<DMSRechargeHistoryRepository> log) : base(db, log) { }
    }
}
