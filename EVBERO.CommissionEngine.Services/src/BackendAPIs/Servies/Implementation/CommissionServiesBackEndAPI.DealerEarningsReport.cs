/*
 * Builds two reports. GetDealerEarningsReport reads approved or finalized evaluation results
 * created in the current calendar year, groups them by dealer, and splits each dealer's amounts
 * into three one-month windows counted back from that dealer's latest result. It labels each
 * dealer with a channel taken from the channel-member lookup. GetFailedPayoutCommissionReport
 * loads failed payout transactions, optionally narrowed to requesters matching dealer,
 * distributor, area, region or segment filters. It fetches their schemas in one query and their
 * cycles one at a time, and turns each kept transaction into a formatted report row.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Requester = EVBERO.CommissionEngine.Common.DataContract.Requester;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.Utilities.Common.Enums;
using System.Runtime;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        public async Task<List<DealerEarningsReportItem>> GetDealerEarningsReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
             List<DealerEarningsReportItem> dealerEarningsReport = new List<DealerEarningsReportItem>();

            try
            {
                // A zero or negative channel is treated the same as no channel.
                channel = channel != null && channel > 0 ? channel : null;
                dealerCode = string.IsNullOrWhiteSpace(dealerCode) ? null : dealerCode;
                fromDate = fromDate == null ? null : fromDate;
                toDate = toDate == null ? null : toDate;

                // The window uses the local clock and runs from January 1 of this year up to, but
                // not including, January 1 of the next year.
                DateTime startOfYear = new DateTime(DateTime.Now.Year, 1, 1);
                DateTime endOfYear = startOfYear.AddYears(1);

                // The channel-member list is fetched once and searched for every dealer below.
                var requestersList = await LopkupsIntegration.GetChannelMembers();
                int approvedStatus = ((int)GeneralStatusEnum.Approved);
                var evalResult = await unityOfWork.EvaluationResults.ListAllAsync(e =>
                 (e.StatusID == approvedStatus || e.StatusID == (int)StatusEnum.Finalized) &&
                 e.CreationDate >= startOfYear && e.CreationDate < endOfYear &&
                (dealerCode == null || e.Dealer == dealerCode));


                if (evalResult != null && evalResult.Count > 0)
                {
                    // Results with a null dealer are dropped here, so they never appear in the
                    // report.
                    var groupByDealerResult = evalResult.GroupBy(r => r.Dealer).Where(x=>x.Key!=null).ToList();

                    foreach (var dr in groupByDealerResult)
                    {
                        // Each dealer's windows are measured back from that dealer's own latest
                        // result, not from today. Example: if the latest result is on day 15 of
                        // month M, the last window holds results after day 15 of M-1. The previous
                        // window holds results after day 15 of M-2 up to day 15 of M-1. The
                        // pre-previous window holds everything on or before day 15 of M-2 that is
                        // still within this year.
                        var lastTransactionDate = dr.Max(er => er.CreationDate);
                        var previousTransactionDate = lastTransactionDate.AddMonths(-1);
                        var prePreviousTransactionDate = lastTransactionDate.AddMonths(-2);

                        // Channel is the dealer's RequesterClassId cast to a Requester name, with
                        // underscores turned into spaces; a dealer missing from the lookup is cast
                        // from 0. Each window total is rounded to three decimals.
                        DealerEarningsReportItem dealerItem = new DealerEarningsReportItem()
                        {
                            DealerCode = dr.Key,

                            Channel = ((Common.DataContract.Requester)(requestersList.FirstOrDefault(x => x.Code == dr.Key)?.RequesterClassId ?? 0)).ToString().Replace("_", " "),
                            LastMonthTotalCommission = Math.Round(dr.Where(e => e.CreationDate > previousTransactionDate).Sum(e => e.Amount), 3),
                            PreviousMonthTotalCommission = Math.Round(dr.Where(e => e.CreationDate > prePreviousTransactionDate && e.CreationDate <= previousTransactionDate).Sum(e => e.Amount), 3),
                            PrePreviousMonthTotalCommission = Math.Round(dr.Where(e => e.CreationDate <= prePreviousTransactionDate).Sum(e => e.Amount), 3),
                        };
                        dealerEarningsReport.Add(dealerItem);
                    }
                }

            }
            catch (Exception ex)
            {
                var x = ex;
                throw;
            }
            
            return dealerEarningsReport;
        }

        public async Task<List<FailedPayoutCommissionReport>> GetFailedPayoutCommissionReport(
            DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int requesterId)
        {
            List<FailedPayoutCommissionReport> failedCommissionList = new List<FailedPayoutCommissionReport>();
            // The end date is moved to the last millisecond of its day, so a dateTo at midnight
            // still includes that whole day.
            if (dateTo is DateTime datetimeTo)
            {
                dateTo = datetimeTo.AddDays(1).AddMilliseconds(-1);
            }
            List<RequesterDto> requestersList = new List<RequesterDto>();

            List<string> requestersStrList = new List<string>();
            // Any area other than "0", including null, counts as a filter. When nothing filters,
            // no requester lookup runs and an empty code list is passed on.
            bool isFiltered = !string.IsNullOrWhiteSpace(dealer) || !string.IsNullOrWhiteSpace(distributor) || area != "0" || regionId > 0 || segmentId > 0;
            if (isFiltered)
            {
                requestersList = await LopkupsIntegration.GetRequesterDetailsWithFilter(dealer, distributor, area, regionId, segmentId);
                if (requestersList != null)
                    requestersStrList = requestersList.Select(x => x.Code).ToList();
            }


            var failedTransactionsList = await unityOfWork.PayoutTransactions.GetPayoutTransactionsFailedInclude(dateFrom, dateTo, dealer, isFiltered, requestersStrList);
            var failedTransactions = failedTransactionsList.ToList();
            // Schema IDs are made distinct so all needed schemas come back in one query;
            // transactions without a SchemaID get a null schema below.
            List<long> schemasIds = failedTransactions.Where(x => x.SchemaID.HasValue).Select(p => p.SchemaID.Value).Distinct().ToList();
            var schemasIeEnumerable = await unityOfWork.Schemas.ListAllAsync(p => schemasIds.Contains(p.ID));
            var schemasList = schemasIeEnumerable.ToList();
            foreach (var transaction in failedTransactions)
            {
                Core.Domain.Schema? schema = schemasList.FirstOrDefault(p => p.ID == transaction.SchemaID);
                // A requesterId of 0 keeps every transaction; otherwise QueryNamesRequester
                // decides, given the schema's query or an empty string when there is no schema.
                if (QueryNamesRequester(schema?.Query ?? "", requesterId) || requesterId == 0)
                {
                    PaymentMethod? paymentMethod = (PaymentMethod?)schema?.PaymentMethod;
                    // The cycle is read synchronously, once per kept transaction.
                    var cycle = transaction.CycleID.HasValue ? unityOfWork.Cycles.GetById(transaction.CycleID.Value) : null;
                    // Amounts use three decimals, and Reason is the PaymentStatusEnum name.
                    // DistributionChannel parses each comma-separated CommissionMeritedClassId
                    // part with int.Parse, which throws on a non-numeric part. PaidAs is empty
                    // when there is no schema, because a null nullable prints as an empty string,
                    // and gets a trailing "-" for CashBag.
                    FailedPayoutCommissionReport report = new FailedPayoutCommissionReport()
                    {
                        PayoutTransactionID = transaction.ID,
                        Amount = string.Format("{0:0.000}", transaction.Amount),
                        GrossAmount = string.Format("{0:0.000}", transaction.GrossAmount),
                        Cycle = cycle?.Name,
                        Schema = schema?.Name,
                        CycleDate = cycle?.CreationDate,
                        Dealer = transaction.DealerCode,
                        Reason = ((PaymentStatusEnum)transaction.PaymentStatusId).ToString(),
                        ReasonDetails = transaction.Payload,
                        DistributionChannel = schema == null ? null : string.Join(", ", schema.CommissionMeritedClassId.Split(',').Select(c => ((Requester)int.Parse(c)).ToString().Replace("_", " "))),
                        PaidAs = paymentMethod.ToString() + (paymentMethod == PaymentMethod.CashBag ? "-" : string.Empty),
                        PaymentDate = transaction.LastUpdateDate
                    };
                    failedCommissionList.Add(report);
                }
            }
            return failedCommissionList;
        }
    }
}
