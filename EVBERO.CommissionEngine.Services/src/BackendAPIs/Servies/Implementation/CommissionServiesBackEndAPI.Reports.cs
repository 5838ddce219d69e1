/*
 * Builds commission report lists and real-time performance figures. The Postgres-backed reports
 * run a set-returning function through ExecuteStoreProcedure and map each returned row into a
 * contract object. In the query text, dates are formatted as yyyy-MM-dd, while string filters
 * travel as Npgsql parameters with null turned into an empty string. The instant and summary
 * reports are then reshaped by a ReportGroupTypeEnum grouping helper. The remaining methods read
 * through the shared unit of work: element lookup by name or id, per-history commission totals,
 * and a channel member's achievement against its first criterion's target, with timings logged to
 * the database.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Data;
using EVBERO.CommissionEngine.Core.Domain;
using System.Linq.Expressions;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using Npgsql;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using ChannelMemberPerformanc = EVBERO.CommissionEngine.Common.DataContract.ChannelMemberPerformanc;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {


        /// <summary>
        /// Each parameter maps as follows: dateFrom and dateTo lose their time of day, and a null
        /// dealerCode reaches the function as "" rather than NULL. When the function returns no
        /// rows, the empty list is returned without grouping. Exceptions are rethrown unchanged, so
        /// callers see the database or mapping error directly.
        /// </summary>
        public async Task<List<InstantCommissionDetails>> GetInstantCommissionReport(DateTime dateFrom, DateTime dateTo, string dealerCode, ReportGroupTypeEnum groupType)
        {
            var instantCommissionDetails = new List<InstantCommissionDetails>();
            try
            {
                var resultSP = ExecuteStoreProcedure($"select * from public.\"GetInstantCommissionPivotReport\"('{dateFrom.ToString("yyyy-MM-dd")}','{dateTo.ToString("yyyy-MM-dd")}',@dealerCode)",
                    new List<NpgsqlParameter> { new NpgsqlParameter("dealerCode", dealerCode ?? string.Empty) });
                // Turns each row of the returned DataTable into a
                // GetInstantCommissionPivotReportResult before copying it into the contract type.
                var result = resultSP.ToList<GetInstantCommissionPivotReportResult>();
                if (result != null)
                {
                    if (result.Count() > 0)
                    {
                        foreach (var item in result)
                        {
                            instantCommissionDetails.Add(new InstantCommissionDetails()
                            {
                                CycleDate = item.CycleDate,
                                Dealer = item.Dealer,
                                ActivationDate = item.ActivationDate,
                                IMSI = item.IMSI,
                                PaymentStatus = item.PaymentStatus,
                                Payload = item.Payload,
                                Guaranteed = item.Guaranteed,
                                TargetExceeded = item.TargetExceeded
                            });
                        }
                        // Replaces the flat list with the grouped one; for NONE it is the same
                        // list instance.
                        instantCommissionDetails = GroupingInstantCommission(instantCommissionDetails, groupType);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // This is the method's only await, so the query and mapping above run synchronously on
            // the caller's thread before the method first yields.
            await LongRunningOperationAsync();

            return instantCommissionDetails;
        }

        /// <summary>
        /// Collapses instant commission rows according to reportGroup. BY_DEALER keys on cycle
        /// date, dealer and payment status; ALL_DEALERS_BY_CYCLE_DATE keys on cycle date and
        /// payment status only. In each group, Payload values are joined with ", " and Guaranteed
        /// and TargetExceeded are summed. For example, two rows with the same key, Payload "A" and
        /// "B", and Guaranteed 10 and 5 become one row with Payload "A, B" and Guaranteed 15.
        /// ActivationDate and IMSI are left at their defaults in grouped rows.
        /// </summary>
        private List<InstantCommissionDetails> GroupingInstantCommission(List<InstantCommissionDetails> InstantCommissionDetails, ReportGroupTypeEnum reportGroup)
        {
            var groupedList = new List<InstantCommissionDetails>();
            switch (reportGroup)
            {
                case ReportGroupTypeEnum.NONE:
                    {
                        // No copy is made, so the caller gets back the very list it passed in.
                        groupedList = InstantCommissionDetails;
                    }
                    break;
                case ReportGroupTypeEnum.BY_DEALER:
                    {
                        // The anonymous-type key compares all its members by value, so rows fall
                        // into one group only when cycle date, dealer and payment status are all
                        // equal.
                        var result = InstantCommissionDetails.GroupBy(x => new { x.CycleDate, x.Dealer, x.PaymentStatus }).ToList();
                        foreach (var group in result)
                        {
                            groupedList.Add(new InstantCommissionDetails()
                            {
                                CycleDate = group.Key.CycleDate,
                                Dealer = group.Key.Dealer,
                                PaymentStatus = group.Key.PaymentStatus,
                                Payload = string.Join(", ", group.Select(x => x.Payload)),
                                Guaranteed = group.Sum(a => a.Guaranteed),
                                TargetExceeded = group.Sum(a => a.TargetExceeded)
                            });
                        }
                    }
                    break;
                case ReportGroupTypeEnum.ALL_DEALERS_BY_CYCLE_DATE:
                    {
                        // Dealer is not in the key, so grouped rows carry no dealer; every
                        // dealer's amounts for a date and status are added together.
                        var result = InstantCommissionDetails.GroupBy(x => new { x.CycleDate, x.PaymentStatus }).ToList();
                        foreach (var group in result)
                        {
                            groupedList.Add(new InstantCommissionDetails()
                            {
                                CycleDate = group.Key.CycleDate,
                                PaymentStatus = group.Key.PaymentStatus,
                                Payload = string.Join(", ", group.Select(x => x.Payload)),
                                Guaranteed = group.Sum(a => a.Guaranteed),
                                TargetExceeded = group.Sum(a => a.TargetExceeded),

                            });
                        }
                    }
                    break;

                // Any enum value not handled above returns an empty list, which drops every row
                // from the report.
                default:
                    break;
            }
            return groupedList;
        }


        /// <summary>
        /// Follows the same shape as the instant report, but reads GetDealerCommissionData. Every
        /// row must have a RunDateTime: a null one throws InvalidOperationException at .Value,
        /// which the catch rethrows. The amounts are cast to decimal? for the contract type.
        /// </summary>
        public async Task<List<CommissionSummary>> GetCommissionSummaryReport(DateTime dateFrom, DateTime dateTo, string dealerCode, ReportGroupTypeEnum groupType)
        {
            var commissionSummaries = new List<CommissionSummary>();
            try
            {
                var resultSP = ExecuteStoreProcedure($"select * from public.\"GetDealerCommissionData\"('{dateFrom.ToString("yyyy-MM-dd")}','{dateTo.ToString("yyyy-MM-dd")}',@dealerCode)",
                    new List<NpgsqlParameter> { new NpgsqlParameter("dealerCode", dealerCode ?? string.Empty) });
                var result = resultSP.ToList<GetDealerCommissionDataResult>();

                if (result != null)
                {
                    if (result.Count() > 0)
                    {
                        foreach (var item in result)
                        {
                            commissionSummaries.Add(new CommissionSummary()
                            {
                                DealerCode = item.DealerCode,
                                CycleDate = item.RunDateTime.Value.ToString("yyyy-MM-dd"),
                                PrepaidCustomerBase = item.PrepaidCustomerBase,
                                PostpaidCustomerBase = item.PostpaidCustomerBase,
                                TotalCustomerBase = item.TotalCustomerBase,
                                PrepaidTarget = item.PrepaidTarget,
                                PostpaidTarget = item.PostpaidTarget,
                                CalculatedAmount = (decimal?)item.CalculatedAmount,
                                PayoutAmount = (decimal?)item.PayoutAmount
                            });


                        }
                        commissionSummaries = GroupingCommissionSummary(commissionSummaries, groupType);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            await LongRunningOperationAsync();

            return commissionSummaries;
        }

        /// <summary>
        /// Only waits 1 ms with Task.Delay; the report methods await it after their synchronous
        /// database work.
        /// </summary>
        private async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }
        /// <summary>
        /// NONE and BY_DEALER return the input list unchanged. ALL_DEALERS_BY_CYCLE_DATE produces
        /// one row per CycleDate string, summing the customer bases and the two amounts. In those
        /// rows, DealerCode and the prepaid and postpaid targets stay unset. Any other enum value
        /// yields an empty list.
        /// </summary>
        private List<CommissionSummary> GroupingCommissionSummary(List<CommissionSummary> commissionSummaries, ReportGroupTypeEnum reportGroup)
        {
            var groupedList = new List<CommissionSummary>();
            switch (reportGroup)
            {
                case ReportGroupTypeEnum.NONE:
                case ReportGroupTypeEnum.BY_DEALER:
                    {
                        groupedList = commissionSummaries;
                    }
                    break;
                case ReportGroupTypeEnum.ALL_DEALERS_BY_CYCLE_DATE:
                    {
                        var result = commissionSummaries.GroupBy(x => new { x.CycleDate }).ToList();
                        foreach (var group in result)
                        {
                            groupedList.Add(new CommissionSummary()
                            {
                                CycleDate = group.Key.CycleDate,
                                PrepaidCustomerBase = group.Sum(a => a.PrepaidCustomerBase),
                                PostpaidCustomerBase = group.Sum(a => a.PostpaidCustomerBase),
                                TotalCustomerBase = group.Sum(a => a.TotalCustomerBase),
                                CalculatedAmount = group.Sum(a => a.CalculatedAmount),
                                PayoutAmount = group.Sum(a => a.PayoutAmount)

                            });
                        }
                    }
                    break;

                default:
                    break;
            }
            return groupedList;
        }

        /// <summary>
        /// Sends all filters to GetPayoutCommissionBySegmentandRegion. A null dateFrom or dateTo
        /// becomes '' inside the quotes, and the numeric ids are written straight into the SQL
        /// text. Null distributor, area and dealer are sent as "". There is no await and no try
        /// block, so the method finishes synchronously and any database exception surfaces from the
        /// returned task.
        /// </summary>
        public async Task<List<PayoutCommissionReport>> GetPayoutCommissions(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus, int requesterId, long cycleFrequencyId)
        {
            var resultSet = new List<PayoutCommissionReport>();

            var resultSP = ExecuteStoreProcedure($"select * from public.\"GetPayoutCommissionBySegmentandRegion\"('{dateFrom?.ToString("yyyy-MM-dd")}','{dateTo?.ToString("yyyy-MM-dd")}',@distributor,@area,{regionId},{segmentId},@dealer,{requesterId},{paymentStatus},{cycleFrequencyId})",
                new List<NpgsqlParameter>
                {
                    new NpgsqlParameter("distributor", distributor ?? string.Empty),
                    new NpgsqlParameter("area", area ?? string.Empty),
                    new NpgsqlParameter("dealer", dealer ?? string.Empty)
                });
            var result = resultSP.ToList<GetPayoutCommissionBySegmentAndRegionResult>();

            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    resultSet.Add(new PayoutCommissionReport()
                    {
                        TransactionID = item.TransactionID,
                        CycleDate = item.RunDateTime != null ? item.RunDateTime.Value.ToString("yyyy-MM-dd") : "",
                        CycleFrequencyName = item.CycleFrequencyName,
                        CycleFrequencyID = item.CycleFrequencyID,
                        ChannelMemberID = item.DealerID,
                        DealerCode = item.DealerCode,
                        DealerName = item.DealerName,
                        SegmentName = item.SegmentName,
                        ParentName = item.PrarentID.ToString(),
                        RegionName = item.RegionName,
                        AreaName = item.AreaName,
                        PrepaidCustomerBase = item.PrepaidCustomerBase,
                        PostpaidCustomerBase = item.PostpaidCustomerBase,
                        TotalCustomerBase = item.TotalCustomerBase.HasValue ? item.TotalCustomerBase.Value : null,
                        PrepaidTarget = item.PrepaidTarget.HasValue ? item.PrepaidTarget.Value : null,
                        PostpaidTarget = item.PostpaidTarget.HasValue ? item.PostpaidTarget.Value : null,
                        CalculatedAmount = item.CalculatedAmount.HasValue ? item.CalculatedAmount : null,
                        PayoutAmount = item.PayoutAmount.HasValue ? item.PayoutAmount : null,
                        PayoutPayoutStatus = item.PayoutStatus
                    });
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Rounds to three decimals with midpoints moved away from zero, going through decimal so
        /// the midpoint is judged on the decimal value. For example, -1.2345 becomes -1.235.
        /// Convert.ToDecimal throws OverflowException for NaN, infinity or values outside decimal's
        /// range.
        /// </summary>
        private double RoundDouble(double input)
        {
            var result = Convert.ToDecimal(input);
            return (double)decimal.Round(result, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Uses the same argument handling as GetPayoutCommissions, but calls
        /// GetTotalPayoutCommissionsByStatus and maps one row per payment status. TotalDealerCount
        /// is taken from the function's TotalDealersCurrentCycle column.
        /// </summary>
        public async Task<List<TotalPayoutCommissions>> GetTotalPayoutCommissionsByStatus(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus, int requesterId, long cycleFrequencyId)
        {
            var resultSet = new List<TotalPayoutCommissions>();

            var resultSP = ExecuteStoreProcedure(
                 $"select * from public.\"GetTotalPayoutCommissionsByStatus\"('{dateFrom?.ToString("yyyy-MM-dd")}','{dateTo?.ToString("yyyy-MM-dd")}',@distributor,@area,{regionId},{segmentId},@dealer,{requesterId},{paymentStatus},{cycleFrequencyId});",
                 new List<NpgsqlParameter>
                 {
                     new NpgsqlParameter("distributor", distributor ?? string.Empty),
                     new NpgsqlParameter("area", area ?? string.Empty),
                     new NpgsqlParameter("dealer", dealer ?? string.Empty)
                 });
            var result = resultSP.ToList<GetTotalPayoutCommissionsByStatusResult>();

            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    resultSet.Add(new TotalPayoutCommissions()
                    {
                        PaymentStatusID = item.PaymentStatusID,
                        PaymentStatus = item.PaymentStatus,
                        CalculatedAmount = item.CalculatedAmount,
                        PayoutAmount = item.PayoutAmount,
                        TotalDealerCount = item.TotalDealersCurrentCycle,
                    });
                }
               
            }

            return resultSet;
        }

        /// <summary>
        /// Returns values of different shapes as object. An empty Name together with a null or
        /// non-positive Id gives a list of every element. A non-empty Name takes precedence over Id
        /// and returns the first element whose Name or ForeignName equals it, or null. Otherwise, a
        /// positive Id returns the first element with that ID, or null. Each item carries ID, Name,
        /// ForeignName and ModifiedDate formatted as dd/MM/yyyy HH:mm:ss, or null when ModifiedAt
        /// is unset.
        /// </summary>
        public async Task<object> GetAllElement(string Name, long? Id)
        {


            if (string.IsNullOrEmpty(Name) && (Id == null || Id < 1))//return All
            {
                var elements = await unityOfWork.Elements.ListAllAsync();
                var result = elements.Select(x => new
                {
                    x.ID,
                    x.Name,
                    x.ForeignName,
                    ModifiedDate = x.ModifiedAt != null ? x.ModifiedAt.Value.ToString("dd/MM/yyyy HH:mm:ss") : null
                }).ToList();
                return result;
            }
            else if (!string.IsNullOrEmpty(Name))
            {

                // The match is exact, so a name is found through either its Name or its
                // ForeignName column.
                var elements = await unityOfWork.Elements.ListAllAsync(x => x.Name == Name || x.ForeignName == Name);


                var result = elements.Select(x => new
                {
                    x.ID,
                    x.Name,
                    x.ForeignName,
                    ModifiedDate = x.ModifiedAt != null ? x.ModifiedAt.Value.ToString("dd/MM/yyyy HH:mm:ss") : null
                }).ToList();
                return result.FirstOrDefault(); ;
            }
            else if (Id > 0)
            {

                var elements = await unityOfWork.Elements.ListAllAsync(x => x.ID == Id);


                var result = elements.Select(x => new
                {
                    x.ID,
                    x.Name,
                    x.ForeignName,
                    ModifiedDate = x.ModifiedAt != null ? x.ModifiedAt.Value.ToString("dd/MM/yyyy HH:mm:ss") : null
                }).ToList();
                return result.FirstOrDefault(); ;
            }

            return null;

        }
        /// <summary>
        /// Totals evaluation amounts for one channel member, split by the kind of history attached
        /// to each evaluation's MasterDatum. An evaluation that carries more than one history type
        /// counts in each of the matching totals. Failures are not thrown: they set IsSuccess to
        /// false and copy the exception message.
        /// </summary>
        public async Task<RealTimeCalculationResult> RealTimeCalculation(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            var result = new RealTimeCalculationResult();
            try
            {
                // Moves dateto to the last tick of its calendar day, so a dateto of 10:30 covers
                // the whole day up to 23:59:59.9999999.
                dateto = dateto.Date.AddDays(1).AddTicks(-1);
                var evaluations = await unityOfWork.EvaluationResults.GetCommissionReport(dateform, dateto, channelMemberCode);
                result.OrderAchievedCommission = evaluations.Where(x => x.MasterDatum?.OrderHistory != null).Sum(x => x.Amount);
                result.PaymentAchievedCommission = evaluations.Where(x => x.MasterDatum?.PaymentHistory != null).Sum(x => x.Amount);
                result.UpgradeAchievedCommission = evaluations.Where(x => x.MasterDatum?.UpgradeHistory != null).Sum(x => x.Amount);
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Measures a channel member's achievement for the period. It first resolves the member
        /// through the lookups integration and requires a first criterion with a Target. It then
        /// counts and sums that member's evaluation results in the date range. Each early exit sets
        /// only Message; both timed sections are logged at Debug level.
        /// </summary>
        public async Task<ChannelMemberPerformanc> GetChannelMemberPerformanc(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            // Unlike RealTimeCalculation, this keeps the time of day. A dateto at 00:00 ends at
            // 23:59:59.9999999 the same day, while a dateto at 10:30 ends at 10:29:59.9999999 the
            // next day.
            dateto = dateto.AddDays(1).AddTicks(-1);
            ChannelMemberPerformanc result = new ChannelMemberPerformanc();

            var getChannelsStartData = DateTime.Now;
            var dealers = await LopkupsIntegration.GetChannelMembersByCode(channelMemberCode);

            var getChannelsTotalDate = DateTime.Now - getChannelsStartData;
            // The message holds the Seconds and Milliseconds components of the TimeSpan, not its
            // totals; a 65.2 s call logs S:5 MS: 200.
            await unityOfWork.Logs.LogToDb($"Debug Time performance GetChannelMemberByCode", LogType.Debug, $"Log Time Performance pluginEndDate S:{getChannelsTotalDate.Seconds} MS: {getChannelsTotalDate.Milliseconds}","");

            // The lookup may return several members, so only the one whose Code equals the
            // requested code exactly is used.
            var dealer = dealers.Find(x => x.Code == channelMemberCode);
            if (dealer == null)
            {
                result.Message = "Channel Member Code Not Exist";
                return result;
            }
            // The member must have at least one criterion, and the first criterion must have a
            // Target; the rest of the method reads only Criterias[0].
            if (dealer != null && (!dealer.Criterias.Any() || !dealer.Criterias[0].Target.HasValue))
            {
                result.Message = "Channel Member Code is not have range value";
                return result;
            }
            var dataQueryStartData = DateTime.Now;
            var dealerCommisisonResport = await unityOfWork.EvaluationResults.GetCommissionReport(dateform, dateto, channelMemberCode);

            if (dealerCommisisonResport.Any())
            {
                double totalCommision = dealerCommisisonResport.Sum(item => item.Amount);
                // Achievement is the number of evaluation results divided by the first criterion's
                // target, and a target of 0 gives 0. For example, 37 results against a target of
                // 40 gives 0.925.
                var achPerc = dealer.Criterias.First().Target.Value == 0 ? 0m : (decimal)dealerCommisisonResport.Count / (decimal)dealer.Criterias.First().Target.Value;
                // Truncates rather than rounds to three decimals, so 2 results against a target of
                // 3 gives 0.666, not 0.667.
                result.AchievedPercentage = (double)(Math.Truncate((achPerc) * 1000) / 1000);
                result.NumberAchievement = dealerCommisisonResport.Count;
                result.NumberTargets = dealer.Criterias.First().Target.Value;
                result.EarnedCommission = totalCommision;
            }
            else
            {
                result.Message = "No records for the provided Channel Member Code";
            }

            var dataQueryTotalDate = DateTime.Now - dataQueryStartData;
            await unityOfWork.Logs.LogToDb($"Debug Time performance QueryChannelMemberData", LogType.Debug, $"Log Time Performance pluginEndDate S:{dataQueryTotalDate.Seconds} MS: {dataQueryTotalDate.Milliseconds}", "");

            return result;
        }
        /// <summary>
        /// Counts calendar months inclusively, in either argument order. January to March of the
        /// same year gives |1 - 3| = 2, plus 1, so 3; two dates in the same month give 1.
        /// </summary>
        private int GetMonthDifference(DateTime startDate, DateTime endDate)
        {
            int monthsApart = Math.Abs((12 * (startDate.Year - endDate.Year)) + startDate.Month - endDate.Month);
            return Math.Abs(monthsApart) + 1;
        }
    }
}
