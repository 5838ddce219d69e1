/*
 * DMSBillPaymentHistory repository with no members of its own beyond BaseRepository's generic
 * operations.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    public class DMSBillPaymentHistoryRepository : BaseRepository<DMSBillPaymentHistory>, IDMSBillPaymentHistoryRepository
    {
        public DMSBillPaymentHistoryRepository(CommissionContext db, ILogger<DMSBillPaymentHistoryRepository> log) : base(db, log) { }
    }
}
