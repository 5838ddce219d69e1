/*
 * Declares the repository contract for PayoutTransaction entities. It adds three awaited queries
 * that each return a PayoutTransaction list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IPayoutTransactionRepository : IAsyncRepository<PayoutTransaction>
    {
        /// <summary>
        /// Both date bounds are nullable, so either can be passed as null. A single dealer string
        /// and a list of dealer codes are taken side by side with the hasDealerFilters flag.
        /// </summary>
        Task<List<PayoutTransaction>> GetPayoutTransactionsInclude(DateTime? dateFrom, DateTime? dateTo, string dealer, int paymentStatus, long cycleFrequencyId, bool hasDealerFilters, List<string> dealerCodes);
        Task<List<PayoutTransaction>> GetPayoutTransactionsFailedInclude(DateTime? dateFrom, DateTime? dateTo, string dealer, bool hasDealerFilters, List<string> dealerCodes);
        /// <summary>
        /// Each of the three filters is nullable or a reference type, so any of them may be passed
        /// as null.
        /// </summary>
        Task<List<PayoutTransaction>> GetPayoutTransactionsBycycleAnsSchema(long? cycleId, long? schemaId, string channelMember);
    }
}
