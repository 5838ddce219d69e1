/*
 * Totals payout transaction amounts per payment status name. When any dealer, distributor, area,
 * region or segment filter is present, it first asks the lookups integration for matching
 * requesters and passes their codes to the payout repository query. It then loads the schemas of
 * the returned transactions in one query. Each transaction whose schema query names requesterId,
 * or every transaction when requesterId is 0, is added to the bucket for its status.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        #region Implementation ICommissionServiesBackEndAPI
        public async Task<List<TotalPayoutCommissions>> GetTotalAmountByStatusAsync(DateTime? dateFrom, DateTime? dateTo,
                                                                                    string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus,
                                                                                    int requesterId, long cycleFrequencyId)
        {
            List<TotalPayoutCommissions> totalAmounts = new();
            List<PayoutTransaction> ptList = null;
            List<RequesterDto> requesters = new List<RequesterDto>();
            List<string> paymentCodes = new List<string>();
            // Pushes dateTo to the last millisecond of its day only when it falls at midnight:
            // 00:00 becomes 23:59:59.999, while 10:30 becomes 10:29:59.999 the next day.
            if (dateTo.HasValue)
            {
                dateTo = dateTo.Value.AddDays(1).AddMilliseconds(-1);
            }
            // An area of "0" means no area filter. A null or empty area is not "0", so it still
            // sets getData to true.
            var getData = !string.IsNullOrWhiteSpace(dealer) || !string.IsNullOrWhiteSpace(distributor) || (area!="0") || regionId > 0 || segmentId > 0;

            if (getData)
            {
                requesters = await LopkupsIntegration.GetRequesterDetailsWithFilter(dealer, distributor, area, regionId, segmentId);
            }

            // A null lookup result leaves paymentCodes as an empty list.
            if (requesters != null) paymentCodes = requesters.Select(x => x.Code).ToList();

            // The repository receives getData and the requester codes along with the date, dealer,
            // status and frequency filters.
            ptList = await (unityOfWork.PayoutTransactions.GetPayoutTransactionsInclude(dateFrom, dateTo, dealer, paymentStatus, cycleFrequencyId, getData, paymentCodes));

            if (ptList != null && ptList.Count > 0)
            {
                var schemasIds = ptList.ToList().Select(p => p.SchemaID).ToList();
                var test = ptList.GroupBy(p => p.DealerCode);
                var schemaRepo = unityOfWork.Schemas;
                // Fetches all the schemas named by the transactions in one call instead of once
                // per transaction.
                var listSchemas = await schemaRepo.ListAllAsync(p => schemasIds.Contains(p.ID));
                foreach (var t in test)
                {
                    var tr = t.ToList();
                    foreach (var payoutTransaction in tr)
                    {
                        // First throws InvalidOperationException when a transaction's SchemaID has
                        // no loaded schema, and nothing here catches it.
                        var schema = listSchemas.ToList().First(s => s.ID == payoutTransaction.SchemaID);

                        // The regex runs even when requesterId is 0, so schema.Query must not be
                        // null. Requester 12 matches a query containing "(12,3)" but not one
                        // containing only "112" or "120".
                        if (QueryNamesRequester(schema.Query, requesterId) || requesterId == 0)
                        {
                            // The status name is the PaymentStatusEnum member name; an id with no
                            // matching member becomes its number as text.
                            var status = ((PaymentStatusEnum)payoutTransaction.PaymentStatusId).ToString();
                            var statusId = payoutTransaction.PaymentStatusId;
                            var amount = payoutTransaction.Amount;
                            // Buckets are found by a linear search on the status name, so the
                            // output lists statuses in the order each first appears.
                            var index = totalAmounts.FindIndex(x => x.Status == status);
                            if (index >= 0)
                            {
                                var total = totalAmounts.ElementAt(index);
                                total.Total += amount;
                            }
                            else
                            {
                                totalAmounts.Add(new TotalPayoutCommissions()
                               {
                                   Total = amount,
                                   Status = status,
                                   StatusId = statusId
                               });
                            }
                        }

                    }

                }
            }

            return totalAmounts;

        }

        // a schema's query names the requester class id as a whole number (not as part of a longer one)
        private static bool QueryNamesRequester(string query, int requesterId) =>
            Regex.IsMatch(query, $@"(?<!\d){Regex.Escape(requesterId.ToString())}(?!\d)");
        #endregion
    }
}
