/*
 * Covers two jobs. GetCommissionReport builds per-dealer commission reports with payout and target
 * series from the evaluation rows returned by GetListCommission. ProcessDealersCommissions and
 * ProcessInstantCommission walk the channel members from LopkupsIntegration and call
 * ProcessDealerCommissions for each one. That method pulls upgrade, payment and order history,
 * turns each record into a string dictionary, and passes the dictionaries through
 * processHistoryDataCalculation to ProcessDataCalculation and _instantCommissionService. Upgrade
 * and payment histories are cached in _upgradeHistories and _paymentHistories while those fields
 * are non-empty, so later dealers reuse the range loaded first. Order history is reloaded per
 * dealer.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.Utilities;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using CommissionReport = EVBERO.CommissionEngine.Common.DataContract.CommissionReport;
using ListCommissionReport = EVBERO.CommissionEngine.Common.DataContract.ListCommissionReport;
using PayOutListReport = EVBERO.CommissionEngine.Common.DataContract.PayOutListReport;
using TargetAchievementReport = EVBERO.CommissionEngine.Common.DataContract.TargetAchievementReport;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        #region 1. Override of Borker
        public async Task<List<CommissionReport>> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode, ActivityTypeEnums activityType)
        {
            // A to-date at midnight becomes the last tick of that same day. A to-date that has a
            // time part moves forward one full day minus one tick.
            dateform = dateform.Date;
            dateto = dateto.AddDays(1).AddTicks(-1); //End of day;
            List<CommissionReport> result = new List<CommissionReport>();
            var allCommissions = await GetListCommission(dateform, dateto, channelMemberCode);
            // Dealers are the distinct codes found in the results. A supplied channelMemberCode
            // replaces them with that single code, even when it has no rows.
            var dealers = allCommissions.Select(x => x.ChannelMemberCode).ToList().Distinct();
            if (!string.IsNullOrEmpty(channelMemberCode))
                dealers = new List<string>() { channelMemberCode };
            foreach (var dealer in dealers)
            {
                // Rows without a dealer code are skipped.
                if (dealer == null) continue;
                // This list covers every dealer inside the date range; it is narrowed to the
                // current dealer further down.
                var Commissions = allCommissions.Where(x => x.Date >= dateform && x.Date <= dateto).ToList();
                // A dealer with no rows at all gets a message-only report. The wording depends on
                // whether anyone else had rows.
                if (allCommissions.Count(x => x.ChannelMemberCode == dealer) == 0)
                {
                    string message = "";
                    if (allCommissions.Count() > 0)
                    {
                        message = "Channel Member don't have any commission reports";
                    }
                    else
                    {
                        message = "No Commission reports founds for the provided activity type";
                    }

                    result.Add(new CommissionReport()
                    {
                        ChannelMemberCode = dealer,
                        Message = message
                    });
                    continue;
                }
                else if (Commissions.Count(x => x.ChannelMemberCode == dealer) == 0)
                {
                    string message = "";
                    if (Commissions.Count() > 0)
                    {
                        message = "Channel Member Code is Not Exist in the Provided time range";
                    }
                    if (Commissions.Count() == 0)
                    {
                        message = "Channel Member Code is Not Having any commission reports";
                    }
                    result.Add(new CommissionReport()
                    {
                        ChannelMemberCode = dealer,
                        Message = message
                    });
                    continue;
                }
                Commissions = Commissions.Where(x => x.ChannelMemberCode == dealer).ToList();
                // An activityType of 0 keeps every activity; otherwise Activity must equal the
                // enum name. This filter runs after the existence checks, so a dealer with no rows
                // of that activity still gets a full report with zero totals.
                if (activityType != 0)
                    Commissions = Commissions.Where(x => x.Activity == activityType.ToString()).ToList();
                var numberMonth = GetMonthDifference(dateform, dateto);
                List<PayOutListReport> PayOutList = new List<PayOutListReport>();
                List<TargetAchievementReport> TargetAchievementList = new List<TargetAchievementReport>();
                // The target is never set, so every Target in the series is 0.
                int dealertarget = 0;
                // A month difference below 2, as computed by GetMonthDifference, gives a daily
                // series; anything else gives a monthly series.
                if (numberMonth < 2) //daily
                {
                    // Every calendar day in the range gets a payout entry and a target entry, even
                    // with zero amount. Amount sums BillAmount and Achievement counts the rows.
                    for (var day = dateform.Date; day.Date <= dateto.Date; day = day.AddDays(1))
                    {
                        var amount = 0.0;
                        var data = Commissions.Where(x => x.Date.Date == day).ToList();
                        if (data.Any())
                        {
                            amount = data.Sum(x => x.BillAmount);
                        }

                        PayOutList.Add(new PayOutListReport()
                        {
                            Date = day.ToString("dd/MM/yyyy"),
                            Amount = amount
                        });
                        TargetAchievementList.Add(new TargetAchievementReport()
                        {

                            Achievement = Commissions.Count(x => x.Date.Date == day),
                            Target = dealertarget,
                            Date = day.ToString("dd/MM/yyyy")
                        });
                    }
                }
                else
                {
                    // The loop steps one month at a time from the from-date. Comparing the first
                    // day of the stepped month with the to-date includes a partial last month.
                    // AddMonths clamps the day, so a start on day 31 moves to day 30 after a
                    // 30-day month and stays there, and that day is what the Date label shows.
                    for (var day = dateform.Date; new DateTime(day.Year, day.Month, 1) <= dateto.Date; day = day.AddMonths(1))
                    {

                        var data = Commissions.Where(x => x.Date.Year == day.Year && x.Date.Month == day.Month);

                        // Months with no rows get no entries. A payout entry also needs a positive
                        // amount, while the target entry needs only rows.
                        if (!data.Any()) continue;

                        var amount = data.Sum(x => x.BillAmount);
                        if (amount > 0)
                        {
                            PayOutList.Add(new PayOutListReport()
                            {
                                Date = day.ToString("dd/MM/yyyy"),
                                Amount = amount
                            });
                        }
                        TargetAchievementList.Add(new TargetAchievementReport()
                        {

                            Achievement = Commissions.Count(x => x.Date.Year == day.Year && x.Date.Month == day.Month),
                            Target = dealertarget,
                            Date = day.ToString("dd/MM/yyyy")
                        });

                    }
                }
                // Status codes 4, 2 and 3 are counted as connected, pending and rejected.
                // DueAmount and PayOutAmount are both the BillAmount total. GetListCommission
                // fills BillAmount and EarnedCommission from the same evaluation Amount, so
                // TotalCommission equals that total.
                var total = Commissions.Sum(x => x.BillAmount);
                var totalCommisison = Commissions.Sum(x => x.EarnedCommission);
                var connectedNumber = Commissions.Count(x => x.StatusCode == 4);
                var pendingNumber = Commissions.Count(x => x.StatusCode == 2);
                var rejectedNumber = Commissions.Count(x => x.StatusCode == 3);
                result.Add(new CommissionReport()
                {
                    ChannelMemberCode = dealer,
                    TotalCommission = totalCommisison,
                    Commissions = Commissions,
                    DueAmount = total,
                    NumberConnected = connectedNumber,
                    NumberPending = pendingNumber,
                    NumberReject = rejectedNumber,
                    PayOutAmount = total,
                    PayOutList = PayOutList,
                    TargetAchievement = TargetAchievementList
                });

            }
            return result;
        }

        #endregion
        #region Private
        /// <summary>
        /// Each evaluation from the repository report query becomes one row carrying its capture,
        /// or null when the capture was not loaded. BillAmount and EarnedCommission both take the
        /// evaluation Amount, and NumberActivity is 1.
        /// </summary>
        private async Task<List<ListCommissionReport>> GetListCommission(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            List<ListCommissionReport> Commissions = new List<ListCommissionReport>();
            var result = await unityOfWork.EvaluationResults.GetCommissionReport(dateform, dateto, channelMemberCode);
            var commisisonInfoIds = result.Select(x => x.CommissionInfOidRef).ToList();
            var commissionInfoData = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => commisisonInfoIds.Contains(x.ID));
            var comm = result.Select(x => new ListCommissionReport(commissionInfoData.FirstOrDefault(y => y.ID.Equals(x.CommissionInfOidRef))) { Id = x.ID, CycleId = x.CycleID ?? 0, Date = x.CreationDate, BillAmount = x.Amount, ChannelMemberCode = x.Dealer, EarnedCommission = x.Amount, NumberActivity = 1, StatusCode = x.StatusID }).ToList();

            return comm;
        }
        #endregion

        #region 4. Evaluate Commission
        /// <summary>
        /// Process Instant Commission for all channel members
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<List<DealerInstantCommissionDetails>> ProcessDealersCommissions(DateTime? fromDate, DateTime? toDate)
        {
            List<DealerInstantCommissionDetails> result = new List<DealerInstantCommissionDetails>();
            // Loading the channel member list sits outside the try, so a failure there reaches the
            // caller unchanged.
            var lstAllRequesters = await LopkupsIntegration.GetChannelMembers();
            try
            {
                foreach (var channelData in lstAllRequesters)
                {
                    DealerInstantCommissionDetails channelCommissionDetails = new DealerInstantCommissionDetails();
                    // ChannelCode is set before the call so that the entry still carries the code
                    // if the call throws and the pre-built object is kept.
                    try
                    {
                        channelCommissionDetails.ChannelCode = channelData.Code;
                        channelCommissionDetails = await ProcessDealerCommissions(channelData.Code, fromDate, toDate,false);
                        channelCommissionDetails.IsSuccess = true;
                    }
                    catch (Exception)
                    {

                        // A failing dealer is recorded as unsuccessful and the loop goes on to the
                        // next dealer.
                        channelCommissionDetails.IsSuccess = false;
                    }

                    result.Add(channelCommissionDetails);
                }
              
            }
            catch (Exception ex)
            {
                // Rethrows with the message text only; the exception type and original stack trace
                // are not kept.
                throw new Exception(ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Process Instant Commission for a specific channel
        /// </summary>
        /// <param name="ChannelCode"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<DealerInstantCommissionDetails> ProcessDealerCommissions(string ChannelCode, DateTime? fromDate, DateTime? toDate,bool isCommission=false)
        {
            DealerInstantCommissionDetails result = new DealerInstantCommissionDetails()
            {
                ChannelCode = ChannelCode
            };
            // The default range runs from the first of the current month to today at midnight.
            // Both dates must be supplied to override it; one date alone is ignored.
            DateTime filterToDate = DateTime.Today;
            DateTime filterFromDate = new DateTime(filterToDate.Year, filterToDate.Month, 1);
            if (fromDate.HasValue && toDate.HasValue)
            {
                filterToDate = toDate.Value;
                filterFromDate = fromDate.Value;
            }

            //upgrade plans
            try
            {
                // The cache is filled only when empty. The full range is loaded once and each
                // dealer's rows are filtered from it in memory, so the range of the first call
                // applies to later dealers.
                if (_upgradeHistories.IsNullOrEmpty()) _upgradeHistories = await UpgradeHistoryIntegration.GetUpgradeHistoriesByRangeDate(unityOfWork, filterFromDate, filterToDate);
                var channelMemberData = _upgradeHistories.FindAll(x => x.UpgradeBy == ChannelCode);
                List<Dictionary<string, string>> dataDictionary = UpgradeHistoryIntegration.ConvertObjectsToDictionaryList(unityOfWork, channelMemberData);
                result.Orders.UpgradeHistories = await processHistoryDataCalculation(dataDictionary, InstantCommissionTypeEnum.UpgradeHistory, isCommission);
            }
            catch (Exception ex)
            {
                // Each history section catches its own errors and reports them as a message entry,
                // so upgrade, payment and order processing run in turn even when an earlier one
                // fails.
                result.Orders.UpgradeHistories.Add(new CalculationDetails()
                {
                    Messages = new List<string>() { "Error While Processing Upgrade History : " + ex.Message }
                });
                // Wait blocks until the log write finishes before the next section starts.
                unityOfWork.Logs.LogToDb("Error While Processing Upgrade History", LogType.Error, "Error Mesasge : " + ex.Message + " Stack Trace : " + ex.StackTrace, "").Wait();
            }


            //payment
            try
            {
                if (_paymentHistories.IsNullOrEmpty()) _paymentHistories = await PaymentHistoryIntegration.GetPaymentHistories(unityOfWork, filterFromDate, filterToDate);
                var channelMemberData = _paymentHistories.FindAll(x => x.UserId == ChannelCode);
                List<Dictionary<string, string>> dataDictionary = PaymentHistoryIntegration.ConvertObjectsToDictionaryList(unityOfWork, channelMemberData);
                result.Orders.PaymentHistories = await processHistoryDataCalculation(dataDictionary, InstantCommissionTypeEnum.PaymentHistory, isCommission);
            }
            catch (Exception ex)
            {
                result.Orders.PaymentHistories.Add(new CalculationDetails()
                {
                    Messages = new List<string>() { "Error While Processing Payment History : " + ex.Message }
                });
                unityOfWork.Logs.LogToDb("Error While Processing Payment History", LogType.Error, "Error Mesasge : " + ex.Message + " Stack Trace : " + ex.StackTrace, "").Wait();
            }

            //order
            try
            {
                // Order history is fetched for this channel on every call, replacing the previous
                // field value, and is then filtered again by CreatedBy.
                _orderHistories = await OrderHistoryIntegration.GetOrderHistories(unityOfWork, filterFromDate, filterToDate, ChannelCode);
                var channelMemberData = _orderHistories.FindAll(x => x.CreatedBy == ChannelCode);
                List<Dictionary<string, string>> dataDictionary = OrderHistoryIntegration.ConvertObjectsToDictionaryList(unityOfWork, channelMemberData);
                result.Orders.OrderHistories = await processHistoryDataCalculation(dataDictionary, InstantCommissionTypeEnum.OrderHistory, isCommission);
            }
            catch (Exception ex)
            {
                result.Orders.OrderHistories.Add(new CalculationDetails()
                {
                    Messages = new List<string>() { "Error While Processing Order History : " + ex.Message }
                });
                unityOfWork.Logs.LogToDb("Error While Processing Order History", LogType.Error, "Error Mesasge : " + ex.Message + " Stack Trace : " + ex.StackTrace, "").Wait();
            }




            return result;
        }


        /// <summary>
        /// Calculate commission for the history data
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="instantCommissionType"></param>
        /// <param name="isCommission"></param>
        /// <returns></returns>
        private async Task<List<CalculationDetails>> processHistoryDataCalculation(List<Dictionary<string, string>> dataList, InstantCommissionTypeEnum instantCommissionType, bool isCommission = false)
        {
            List<CalculationDetails> result = new List<CalculationDetails>();
            List<CalculationDetails> calculationDetails = new List<CalculationDetails>();
            try
            {
                // If this call throws, no assignment happens and calculationDetails stays the
                // empty list created above, so the result becomes one entry holding the exception
                // message.
                calculationDetails = await ProcessDataCalculation(dataList, instantCommissionType, isCommission);
                result.AddRange(calculationDetails);
            }
            catch (Exception ex)
            {
                if (calculationDetails.Any())
                    calculationDetails.First().Messages.Add(ex.Message);
                else
                    result.Add(new CalculationDetails() { Messages = new List<string>() { ex.Message } });
            }
            return result;
        }


        /// <summary>
        /// StartProccess
        /// </summary>
        /// <param name="data"></param>
        /// <param name="instantCommissionType"></param>
        /// <param name="isCommission"></param>
        /// <returns></returns>
        private async Task<List<CalculationDetails>> ProcessDataCalculation(List<Dictionary<string, string>> data, InstantCommissionTypeEnum instantCommissionType, bool isCommission = false)
        {
            try
            {
                // Records are iterated over a copy of the caller's list.
                var listD = new List<Dictionary<string, string>>(data);
                string extendedServeceUrl = Environment.GetEnvironmentVariable("ExtendedServicesURL");

                // Processing requires the ExtendedServicesURL environment variable to be non-empty
                // and throws before any record is handled otherwise.
                if (string.IsNullOrEmpty(extendedServeceUrl))
                {
                    throw new Exception("ExtendedServicesURL Emvironment variable is NULL");
                }
                List<CalculationDetails> calculationDetails = new List<CalculationDetails>();
                if (isCommission)
                {
                    switch (instantCommissionType)
                    {

                        case InstantCommissionTypeEnum.OrderHistory:
                            break;
                        case InstantCommissionTypeEnum.UpgradeHistory:
                            break;
                        case InstantCommissionTypeEnum.PaymentHistory:
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Records are sent one at a time and each call is awaited in turn. Each result
                    // is stored next to the dictionary it was computed from.
                    foreach (var item in listD)
                    {
                        var objResult = await _instantCommissionService.CalculateOrderCommission(instantCommissionType, item);
                        calculationDetails.Add(new CalculationDetails { orderData = item, evaluationResult = objResult });
                    }
                }

                return calculationDetails;
            }
            catch (Exception ex)
            {
                // The message is prefixed with the history type; the original exception is not
                // attached.
                throw new Exception($"Error While calculate {instantCommissionType} data : " + ex.Message);
            }
        }
        public async Task<List<DealerInstantCommissionDetails>> ProcessInstantCommission(DateTime? fromDate, DateTime? toDate)
        {
            List<DealerInstantCommissionDetails> result = new List<DealerInstantCommissionDetails>();
            try
            {
                var lstAllRequesters = await LopkupsIntegration.GetChannelMembers();
                foreach (var channelData in lstAllRequesters)
                {
                    DealerInstantCommissionDetails channelCommissionDetails = new DealerInstantCommissionDetails();
                    try
                    {
                        channelCommissionDetails.ChannelCode = channelData.Code;
                        // Unlike ProcessDealersCommissions, this passes isCommission as true and
                        // sets ChannelCode again after the call so that the returned entry keeps
                        // the code.
                        channelCommissionDetails = await ProcessDealerCommissions(channelData.Code, fromDate, toDate,true);
                        channelCommissionDetails.ChannelCode = channelData.Code;
                        channelCommissionDetails.IsSuccess = true;
                    }
                    catch (Exception)
                    {

                        channelCommissionDetails.IsSuccess = false;
                    }

                    result.Add(channelCommissionDetails);
                }
            }
            catch (Exception ex)
            {
                // The channel list is fetched inside this try, so a failure there is also rethrown
                // with its message only.
                throw new Exception(ex.Message);
            }
            return result;
        }




        /// <summary>
        /// Evaluate Target Commission for a specific Dealer
        /// </summary>
        /// <param name="startDate">start date</param>
        /// <param name="endDate">end date</param>
        /// <param name="dealerCode">dealer Code</param>
        /// <returns></returns>
        public async Task<bool> ProcessDealerTargetOfRange(DateTime? startDate, DateTime? endDate, string dealerCode)
        {
            try
            {
                // The dealer is sent as a single dictionary with the key "DealerCode", with the
                // DealerTarget type and isCommission true.
                var data = new Dictionary<string, string>();
                data.Add("DealerCode", dealerCode);
                var result = await ProcessDataCalculation(new List<Dictionary<string, string>> { data }, InstantCommissionTypeEnum.DealerTarget,true);
                // Returns true whenever ProcessDataCalculation does not throw; its result is not
                // inspected.
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        #endregion

        /// <summary>
        /// Cuts the array into consecutive chunks of at most size items, so 5 items with size 2
        /// give chunks of 2, 2 and 1. A chunk is closed only when the next item arrives, and the
        /// last chunk is added after the loop. An empty array therefore yields one empty chunk, and
        /// a size of 0 yields an empty chunk followed by one chunk holding every item.
        /// </summary>
        private List<List<Dictionary<string, string>>> Split(Dictionary<string, string>[] array, int size)
        {
            var list = new List<List<Dictionary<string, string>>>();

            var chunk = new List<Dictionary<string, string>>();
            var take = 0;
            for (var i = 0; i < array.Length; i++)
            {
                if (take == size)
                {
                    take = 0;
                    list.Add(chunk);
                    chunk = new List<Dictionary<string, string>>();
                }
                chunk.Add(array[i]);
                take++;
            }

            list.Add(chunk);

            return list;
        }
    }
}
