/*
 * Queries PayoutTransaction rows with Entity Framework Core filters that are each switched off by
 * a sentinel argument. The first two methods load the related CommissionTransaction and its Cycle,
 * so callers can read run dates and cycle data without further queries. All three methods run
 * against the context field that is also handed to the base repository.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class PayoutTransactionRepository : BaseRepository<PayoutTransaction>, IPayoutTransactionRepository
    {
        private readonly CommissionContext db;

        public PayoutTransactionRepository(CommissionContext db,
                                    ILogger<PayoutTransactionRepository> log)
                       : base(db, log)
        {
            this.db = db;
        }

        /// <summary>
        /// Each filter is skipped when its argument holds its "no filter" value: null dates,
        /// paymentStatus or cycleFrequencyId of 0, a blank dealer, or hasDealerFilters false. The
        /// filters that remain are combined with AND.
        /// </summary>
        public async Task<List<PayoutTransaction>> GetPayoutTransactionsInclude(DateTime? dateFrom,
                                                                               DateTime? dateTo,
                                                                               string dealer,
                                                                               int paymentStatus,
                                                                               long cycleFrequencyId,
                                                                               bool hasDealerFilters,
                                                                               List<string> dealerCodes)
        {
            var payoutTransactions = db.PayoutTransactions
                .Include(x => x.CommissionTransaction)
                .ThenInclude(x => x.Cycle)
                .Where(payments => 
                            (dateFrom == null || payments.CommissionTransaction.RunDateTime >= dateFrom) &&
                            (dateTo == null || payments.CommissionTransaction.RunDateTime <= dateTo) &&
                            (paymentStatus == 0 || payments.PaymentStatusId == paymentStatus) &&
                            (cycleFrequencyId == 0 || payments.CommissionTransaction.Cycle.FrequencyId == cycleFrequencyId) &&
                            (string.IsNullOrEmpty(dealer) || string.IsNullOrWhiteSpace(dealer) || payments.DealerCode == dealer) &&
                            ((!hasDealerFilters || dealerCodes.Contains(payments.DealerCode)))   
                );

            return await payoutTransactions.ToListAsync();
        }

        /// <summary>
        /// Works like GetPayoutTransactionsInclude, but the payment status is fixed to IDs 3, 7 or
        /// 8 and there is no cycle frequency filter.
        /// </summary>
        public async Task<List<PayoutTransaction>> GetPayoutTransactionsFailedInclude(DateTime? dateFrom,
                                                                              DateTime? dateTo,
                                                                              string dealer,
                                                                              bool hasDealerFilters,
                                                                              List<string> dealerCodes)
        {
            var payoutTransactions = db.PayoutTransactions
                                     .Include(x => x.CommissionTransaction)
                                     .ThenInclude(x => x.Cycle)
                                     .Where(payments => (dateFrom == null || payments.CommissionTransaction.RunDateTime >= dateFrom) &&
                                                           (dateTo == null || payments.CommissionTransaction.RunDateTime <= dateTo) &&
                                                         (payments.PaymentStatusId == 3 || payments.PaymentStatusId == 7 || payments.PaymentStatusId == 8) &&
                                                         (string.IsNullOrWhiteSpace(dealer) || payments.DealerCode == dealer) &&
                                                         (!hasDealerFilters || dealerCodes.Contains(payments.DealerCode)));

            return await payoutTransactions.ToListAsync();
        }


        /// <summary>
        /// A null cycleId, schemaId or channelMember skips that filter. An empty channelMember
        /// string is still compared, so it matches only payouts whose DealerCode is empty. No
        /// navigation properties are loaded, so CommissionTransaction stays unloaded on the
        /// results.
        /// </summary>
        public async Task<List<PayoutTransaction>> GetPayoutTransactionsBycycleAnsSchema( long? cycleId, long? schemaId, string channelMember)
        {
            var payoutTransactions = db.PayoutTransactions.Where(payment => 
                                                                            (cycleId == null || payment.CycleTransactionID == cycleId) &&
                                                                            (schemaId == null || payment.SchemaID == schemaId) &&
                                                                            (channelMember == null || payment.DealerCode == channelMember)
                                                                           );

            return await payoutTransactions.ToListAsync();
        }
    }
}
