/*
 * Declares the repository contract for PayoutTransactionActualization entities from Domain.Data,
 * with no members added.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IPayoutTransactionActualizationRepository : IAsyncRepository<PayoutTransactionActualization>
    {
    }
}
