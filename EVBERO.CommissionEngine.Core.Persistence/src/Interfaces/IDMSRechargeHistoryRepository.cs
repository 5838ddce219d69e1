/*
 * Generic repository for DMSRechargeHistory rows, with no extra members.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IDMSRechargeHistoryRepository : IAsyncRepository<DMSRechargeHistory>
    {
    }
}
