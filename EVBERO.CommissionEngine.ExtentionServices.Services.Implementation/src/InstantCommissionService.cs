/*
 * Turns one dealer event (order, payment, upgrade, activation or dealer prepaid target) into an
 * instant commission. It validates the parameters, saves an InstantCommissionRequest, and asks the
 * plugin host over REST to run a data-manager task. It then reads the stored commission data id
 * back, runs the commission calculator and asks the plugin host to run a payout task under the
 * same group Guid. PayInstantCommission drives that path through the private helpers in order, and
 * ProcessDataList calls it once per parameter set with a shared dealer list.
 * ValidateAndAddAddCommissionData stops after the data-manager step, and CalculateOrderCommission
 * only validates and evaluates. Other methods set and clear commission and payout lock flags on a
 * cycle transaction, with static semaphores shared by all instances.
 */
using EVBERO.CommissionEngine.BusinessLogic.CalculatorManager;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Core.DataContract;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Task = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.CommissionEngine.ExtentionServices.Services.Implementation
{
    /// <summary>
    /// Keeps no per-call state besides the injected unit of work and calculator manager; the static
    /// switches and semaphores are shared by every instance in the process.
    /// </summary>
    public class InstantCommissionService : IInstantCommissionService
    {
        /// <summary>
        /// Gives access to the history, request and cycle transaction repositories and to the log
        /// store; the methods call CompleteAsync after changing an entity to save it.
        /// </summary>
        private readonly IUnitOfWork UnitOfWork;
        /// <summary>
        /// Runs the commission calculation: Process on the paying path, which returns cycle
        /// transaction ids, and ProcessInstant on the evaluation-only path.
        /// </summary>
        private readonly ICommissionInstantManager CommissionInstantManager;

        private static bool _EnablePayInstantCommission = true;
        /// <summary>
        /// When false, PayInstantCommission and ValidateAndAddAddCommissionData return a failed
        /// result before anything is stored, and CalculateOrderCommission throws.
        /// </summary>
        private static bool _EnableInstantCommissionRequestInsertion = true;
        /// <summary>
        /// When false, the paying and validating paths stop right after the request row is saved
        /// and reclaim its logs; CalculateOrderCommission throws instead.
        /// </summary>
        private static bool _EnableDataRegistration = true;
        private static bool _EnableCalculator = true;
        private static bool _EnablePayOut = true;
        private static bool isDataFetched = true;
        private static object commLockObj = new object();
        private static object payoutLockObj = new object();
        /// <summary>
        /// Static with a count of one, so at most one ConfirmCommission across all instances in
        /// this process reads and sets a commission lock at a time; it does not reach other
        /// processes.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim commSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Plays the same role for ConfirmPayout and the payout lock, independent of the commission
        /// semaphore.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim payoutSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        public InstantCommissionService(IUnitOfWork unitOfWork, ICommissionInstantManager commissionInstantManager)
        {
            this.UnitOfWork = unitOfWork;
            this.CommissionInstantManager = commissionInstantManager;
        }

        /// <summary>
        /// Supplies the authorization argument for both plugin host REST calls; it returns an empty
        /// string.
        /// </summary>
        private string GetAuthorization()
        {
            return "";
        }

        /// <summary>
        /// Runs the full instant commission path for one parameter set and reports the outcome in
        /// the returned result instead of throwing. GroupId is set first, so even a failed result
        /// carries the Guid used in logs and plugin host tasks. Exceptions raised after the request
        /// is saved are logged and keep any ErrorMessage already set; earlier ones overwrite it.
        /// </summary>
        public async Task<PayInstantCommissionResult> PayInstantCommission(InstantCommissionTypeEnum instantCommissionType,
            Dictionary<string, string> parameters, List<RequesterDto> dealers)
        {
            PayInstantCommissionResult result = new PayInstantCommissionResult();

            try
            {
                // This Guid is the GroupId of both the data-manager task and the payout task, and
                // it appears in the start log entry.
                Guid guid = Guid.NewGuid();
                result.GroupId = guid;

                var start = DateTime.Now;
                // startLogID is handed to ReclaimInstantCommissionRequestLogs on the early-return
                // paths below.
                var startLogID = UnitOfWork.Logs.LogToDb("Start PayInstantCommission",
                            LogType.Informational, 0,
                            0, "handling " + instantCommissionType.ToString() + " , Guid:" + guid.ToString());

                // Returns before anything is stored, with IsSuccess false and no ErrorMessage.
                if (!_EnableInstantCommissionRequestInsertion)
                {
                    result.IsSuccess = false;
                    return result;
                }

                // Each key and value is copied through ToString into a new dictionary, so a null
                // value throws here and lands in the outer catch. The JSON becomes the stored
                // RequestDetails, the data-manager task parameter and the input of
                // InstantCommissionProcessRequest.
                var requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(),
                                       item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, string> validationResult = Tuple.Create(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";

                // Each case picks the process id for the data-manager task, the parameter holding
                // the notify date and the history repository that validates the bag; a missing key
                // throws KeyNotFoundException into the outer catch. Activation has no case, so it
                // keeps process id 0, an empty notify date and a passing validation.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.Order:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["StartDate"];
                        validationResult = UnitOfWork.OrderHistories.ValidatOrderHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Payment:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["Date"];
                        validationResult = UnitOfWork.PaymentHistories.ValidatPaymentHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Upgrade:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["UpgradeDate"];
                        validationResult = UnitOfWork.UpgradeHistories.ValidatUpgradeHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    // The target type skips validation, uses today's date and sets the log source
                    // name, which the later LogToDb calls of this request read.
                    case InstantCommissionTypeEnum.Dealer_Prepaid_Target:
                        DataManagerProcessesId = 2010;
                        UnitOfWork.Logs.SourceName = "ProcessDealerTargetRngeSchema";
                        NotifyDate = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        validationResult = Tuple.Create(true, string.Empty);
                        break;
                }

                // A failed validation records the validator's log id on the request, e.g. logID 57
                // gives LogId 57; a pass leaves LogId null.
                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
                // Only Activation copies IMSI and MSISDN from the parameters, and missing keys
                // throw; other types store empty strings. All requests start with Evaluated,
                // IsPaymentTransferred and EventRegistered false.
                if (instantCommissionType == InstantCommissionTypeEnum.Activation)
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = parameters["IMSI"],
                        MSISDN = parameters["MSISDN"],
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };
                else
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = "",
                        MSISDN = "",
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };

                // The row is saved before the registration switch and the validation outcome are
                // acted on, so rejected requests are stored too; its ID is the one later passed to
                // the calculator.
                UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                await UnitOfWork.CompleteAsync();

                // ReclaimInstantCommissionRequestLogs gets the saved request id, its
                // CommissionDataId or 0 when that is null, and the start log id.
                if (!_EnableDataRegistration)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                // A non-null LogId means validation failed, so this path returns failure without
                // an ErrorMessage.
                if (instantCommissionRequest.LogId != null)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                if (!validationResult.Item1)
                {
                    result.IsSuccess = false;
                    result.ErrorMessage = validationResult.Item2;
                    return result;
                }

                // Stays -1 for Dealer_Prepaid_Target; the other types replace it with the id read
                // back from the data-manager result.
                long activationCommissionDataID = -1;

                List<string> requestDetailsList = new List<string>();
                requestDetailsList.Add(requestDetails);

                // The return value is ignored, so a string in any other layout, or the empty
                // Activation date, leaves NotifyDateTime at DateTime.MinValue.
                DateTime.TryParseExact(NotifyDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime NotifyDateTime);
                result.NotifyDate = NotifyDateTime;

                // A single data-manager task whose Param is a JSON array holding the request JSON
                // as one string, so the details are serialized twice, e.g.
                // ["{\"DealerCode\":\"D1\"}"].
                List<Task> tasks1 = new List<Task>()
                {
                    new Task()
                    {
                        ProcessId = DataManagerProcessesId,
                        GroupId = guid,
                        Param = JsonConvert.SerializeObject(requestDetailsList)
                    }
                };

                // Its DealerCode, DealerPrepaidTarget, DealerSegmentID and IsMonthlyCommission
                // feed the calculator calls below.
                InstantCommissionProcessRequest instantCommissionProcessRequest = new InstantCommissionProcessRequest(instantCommissionRequest.RequestDetails);

                // Matches the dealer by exact, case-sensitive code. When none matches, the parent
                // code and hierarchy type are empty and the parent percentage is 0. The percentage
                // comes from the first criterion only, e.g. criteria with 0.1 and 0.2 give 0.1,
                // and ProcessDataList may already have zeroed it.
                RequesterDto dealer = dealers.Find(x => x.Code.Equals(instantCommissionProcessRequest.DealerCode));
                var dealerParentCode = dealer != null && dealer.Parent != null ? dealer.Parent.Code : string.Empty;
                var dealerParentPercent = dealer != null && dealer.Criterias.Any() ? dealer.Criterias[0].CommissionParentPercentage : 0;
                var dealerHierarchyType = dealer != null ? dealer.HierarchyType : string.Empty;

                // Failures from here on are logged through LogToDbNONAsync and reported in the
                // result instead of being rethrown.
                try
                {
                    // The target path calls the calculator straight away with the DealerCode
                    // parameter, where a missing key throws into the catch below, and activation
                    // data id -1. It then requires at least one positive cycle transaction id,
                    // e.g. [0, -1] fails and [0, 12] passes.
                    if (instantCommissionType == InstantCommissionTypeEnum.Dealer_Prepaid_Target)
                    {
                        List<long> cycleTransactionIDs = await CommissionInstantManager.Process(instantCommissionType,
                                                    instantCommissionRequest.IMSI, parameters["DealerCode"], instantCommissionProcessRequest.DealerPrepaidTarget, instantCommissionProcessRequest.DealerSegmentID,
                                                   instantCommissionProcessRequest.IsMonthlyCommission, instantCommissionRequest.ID, activationCommissionDataID, dealerParentCode, dealerParentPercent, dealerHierarchyType);

                        if (cycleTransactionIDs == null || !(cycleTransactionIDs.Count(x => x > 0) > 0))
                        {
                            throw new Exception("Cycle Transaction ID is null or empty");
                        }

                        // Set before payout, so a payout failure still shows the calculator as
                        // finished.
                        result.IsCalculatorManagerCompleted = true;
                        await CallPaymentCalculationProcess(cycleTransactionIDs, result, guid);
                    }
                    else
                    {

                        // The other types run the data-manager task on the plugin host and take
                        // the stored commission data JSON from its store plugin. They read the
                        // first id from that JSON and pass it to the calculator. Each helper
                        // throws on a bad result, which skips every later step.
                        DateTime pluginStartDate = DateTime.Now;
                        var resultTaskDataManager = await CallPluginAndCheckResults(tasks1, result);
                        TimeSpan pluginEndDate = DateTime.Now - pluginStartDate;
                        DateTime pluginCheckStartDate = DateTime.Now;
                        string commissionDataStoreString = CheckPluginsResults(resultTaskDataManager, result);
                        TimeSpan pluginCheckEndDate = DateTime.Now - pluginCheckStartDate;

                        DateTime activationCheckStartDate = DateTime.Now;
                        activationCommissionDataID = GetActivationDataID(commissionDataStoreString);
                        TimeSpan activationCheckEndDate = DateTime.Now - activationCheckStartDate;

                        DateTime processStartDate = DateTime.Now;
                        List<long> cycleTransactionIDs = await CommissionInstantManager.Process(instantCommissionType,
                                                    instantCommissionRequest.IMSI, instantCommissionProcessRequest.DealerCode, instantCommissionProcessRequest.DealerPrepaidTarget, instantCommissionProcessRequest.DealerSegmentID,
                                                   instantCommissionProcessRequest.IsMonthlyCommission, instantCommissionRequest.ID, activationCommissionDataID, dealerParentCode, dealerParentPercent, dealerHierarchyType);
                        TimeSpan processEndDate = DateTime.Now - processStartDate;

                        // Seconds and Milliseconds are components of each span, not totals, so a
                        // span of 65.25 s logs S:5 MS:250.
                        await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance pluginEndDate S:{pluginEndDate.Seconds} MS: {pluginEndDate.Milliseconds}", "");
                        await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance pluginCheckEndDate S:{pluginCheckEndDate.Seconds} MS: {pluginCheckEndDate.Milliseconds}", "");
                        await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance activationCheckEndDate S:{activationCheckEndDate.Seconds} MS: {activationCheckEndDate.Milliseconds}", "");
                        await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance processEndDate S:{processEndDate.Seconds} MS: {processEndDate.Milliseconds}", "");

                        // Unlike the target path, the cycle transaction ids are checked only
                        // inside CallPaymentCalculationProcess.
                        await CallPaymentCalculationProcess(cycleTransactionIDs, result, guid);
                    }
                }
                catch (Exception ex)
                {
                    // ErrorMessage keeps any text CallPluginAndCheckResults already stored, such
                    // as the failing plugins, and takes the exception message only when none was
                    // set.
                    UnitOfWork.Logs.LogToDbNONAsync(null, UnitOfWork.Logs.SourceName, LogType.Error, ex.Message, "");
                    result.IsSuccess = false;
                    result.ErrorMessage = result.ErrorMessage ?? ex.Message;
                }
                return result;
            }

            catch (Exception ex)
            {
                // Reached for failures before the inner try, such as missing parameter keys or a
                // failed save; the exception message replaces any earlier ErrorMessage.
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }


        /// <summary>
        /// Requires at least one positive cycle transaction id, then posts a payout task to the
        /// plugin host and marks the result successful only when the first returned task completed.
        /// It returns true or throws. The ids are checked but not sent: the payout task carries
        /// only its process id and the GroupId shared with the data-manager task.
        /// </summary>
        private async Task<bool> CallPaymentCalculationProcess(List<long> cycleTransactionIDs, PayInstantCommissionResult result, Guid guid)
        {
            if (cycleTransactionIDs == null || !(cycleTransactionIDs.Count(x => x > 0) > 0))
            {
                throw new Exception("Cycle transactionIds is null or empty");
            }

            // Set before the REST call, so a failed payout still reports the calculator as
            // completed.
            result.IsCalculatorManagerCompleted = true;

            // call Payout
            List<Task> tasks3 = new List<Task>() {
                    new Task()
                    {
                        ProcessId = 2006,
                        GroupId = guid
                    }
                };

            // The host address is read from the PluginHostURL environment variable on each call;
            // the request is a POST to Task/Run with no timeout header.
            var resultPayoutManager = await RESTAPIWrapper.Call<TaskProcessResponse>(Environment.GetEnvironmentVariable("PluginHostURL"), "Task/Run", GetAuthorization(), null, tasks3, RESTAPIWrapper.RESTType.Post, timeoutHeader: null);

            // Success needs a non-null, successful response whose first task exists and has the
            // completed status; tasks after the first are not inspected.
            if (!(resultPayoutManager != null && resultPayoutManager.IsSuccess && resultPayoutManager.Tasks != null && resultPayoutManager.Tasks.FirstOrDefault() != null
                && resultPayoutManager.Tasks.FirstOrDefault().StatusId == Constant.Task_Process_Status_Completed))
            {
                throw new Exception("Result payout manager is not completed successfully");
            }

            // Both flags are set together, so IsPayoutManagerCompleted true means the payout task
            // came back completed.
            result.IsSuccess = true;
            result.IsPayoutManagerCompleted = true;

            return true;
        }

        /// <summary>
        /// Parses the store plugin output as a JSON array of longs and returns its first element,
        /// e.g. "[42, 43]" gives 42. "[]" and "null" throw here, and text that is not such an array
        /// throws from JsonConvert.
        /// </summary>
        private long GetActivationDataID(string commissionDataStoreString)
        {
            var actDataIdList = JsonConvert.DeserializeObject<List<long>>(commissionDataStoreString);
            if (actDataIdList == null || !(actDataIdList.Count > 0))
            {
                throw new Exception("Activation Commission Data IDs is null or empty");
            }

            return actDataIdList.FirstOrDefault();
        }

        /// <summary>
        /// Picks the first task plugin, in the task's plugin order, whose PluginId is 5, 2005, 2010
        /// or 2015, and returns the value stored under the commission data store key.
        /// IsDataManagerCompleted and IsSuccess are set true before the checks, so when one throws,
        /// the caller's catch resets IsSuccess but IsDataManagerCompleted stays true. The return
        /// type is dynamic, and the callers' string assignment converts the value at run time.
        /// </summary>
        private dynamic CheckPluginsResults(TaskResponse resultTaskDataManager, PayInstantCommissionResult result)
        {
            result.IsDataManagerCompleted = true;
            result.IsSuccess = true;

            // A null TaskPlugins list makes FirstOrDefault throw ArgumentNullException, which the
            // caller's catch turns into a failed result.
            var storePlugin = resultTaskDataManager.TaskPlugins.FirstOrDefault(x =>
                  x.PluginId == 5
               || x.PluginId == 2005
               || x.PluginId == 2010
               || x.PluginId == 2015
                );

            if (storePlugin == null || storePlugin.ResultData == null)
            {
                throw new Exception("StorePlugin is NULL");
            }

            // Only key presence and a non-null value are checked here; the content is checked
            // later by GetActivationDataID.
            if (!storePlugin.ResultData.ContainsKey(Constant.Plugin_Process_Key_CommissionDataStore))
            {
                throw new Exception("StorePlugin is not contains success Key");
            }

            var commissionDataStore = storePlugin.ResultData[Constant.Plugin_Process_Key_CommissionDataStore];

            if (commissionDataStore == null)
            {
                throw new Exception("Commission DataStore is null");
            }

            return commissionDataStore;
        }

        /// <summary>
        /// Posts the task list to the plugin host Task/Run endpoint and returns the first task's
        /// response when it completed. A null, unsuccessful or empty response throws with a fixed
        /// message and leaves the result untouched. A first task that did not complete first copies
        /// its ErrorPlugins and IsDuplicate into the result, so the caller's catch reports those
        /// instead of the exception text.
        /// </summary>
        private async Task<TaskResponse> CallPluginAndCheckResults(List<Task> tasks1, PayInstantCommissionResult result)
        {
            var resultDataManager = await RESTAPIWrapper.Call<TaskProcessResponse>(Environment.GetEnvironmentVariable("PluginHostURL"),
                            "Task/Run", GetAuthorization(), null, tasks1, RESTAPIWrapper.RESTType.Post, timeoutHeader: null);
            if (!(resultDataManager != null && resultDataManager.IsSuccess && resultDataManager.Tasks != null) || !(resultDataManager.Tasks.Count > 0))
            {
                throw new Exception("Result Manager Data is incorrect");
            }

            var resultTaskDataManager = resultDataManager.Tasks.FirstOrDefault();
            if (!(resultTaskDataManager != null && resultTaskDataManager.StatusId == Constant.Task_Process_Status_Completed))
            {
                result.IsSuccess = false;
                result.ErrorMessage = resultTaskDataManager != null ? resultTaskDataManager.ErrorPlugins : "General Error";
                result.IsDuplicate = resultTaskDataManager != null ? resultTaskDataManager.IsDuplicate : false;
                throw new Exception("Result task Manager is not succeded");
            }
            return resultTaskDataManager;
        }



        /// <summary>
        /// Validates an order, payment or upgrade parameter set as PayInstantCommission does and
        /// returns the calculator's evaluation results, without saving a request, calling the
        /// plugin host or paying out. Every failure is rethrown as a new Exception whose message is
        /// a fixed prefix plus the original message, and the original exception is not attached as
        /// InnerException. Types without a case pass validation unchanged.
        /// </summary>
        public async Task<List<EVBERO.CommissionEngine.Core.Domain.EvaluationResult>> CalculateOrderCommission(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            List<EVBERO.CommissionEngine.Core.Domain.EvaluationResult> lstEvaluationResult = new List<CommissionEngine.Core.Domain.EvaluationResult>();

            try
            {
                Guid guid = Guid.NewGuid();

                var start = DateTime.Now;

                if (!_EnableInstantCommissionRequestInsertion)
                {
                    throw new Exception("Instant Commission Service is null");
                }

                var requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(),
                                       item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, string> validationResult = Tuple.Create(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";

                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.Order:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["StartDate"];
                        validationResult = UnitOfWork.OrderHistories.ValidatOrderHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Payment:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["Date"];
                        validationResult = UnitOfWork.PaymentHistories.ValidatPaymentHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Upgrade:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["UpgradeDate"];
                        validationResult = UnitOfWork.UpgradeHistories.ValidatUpgradeHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                }

                // A failed validation throws here, and the validator's own message is not
                // included.
                if (!validationResult.Item1)
                {
                    throw new Exception("Result is not valid");
                }

                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                // The request is built but never added to the unit of work, so nothing is stored;
                // Activation still reads IMSI and MSISDN, so missing keys throw.
                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
                if (instantCommissionType == InstantCommissionTypeEnum.Activation)
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = parameters["IMSI"],
                        MSISDN = parameters["MSISDN"],
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };
                else
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = "",
                        MSISDN = "",
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };

                if (!_EnableDataRegistration)
                {
                    throw new Exception("Data registrasion is not enabled");
                }

                if (instantCommissionRequest.LogId != null)
                {
                    throw new Exception("instantCommissionRequest don't have value");
                }

                // ProcessInstant gets the type, empty IMSI and dealer code, zeros for the numeric
                // arguments, false for the monthly flag and the raw request JSON.
                lstEvaluationResult = await CommissionInstantManager.ProcessInstant(instantCommissionType,
                                                "", "",
                                                0, 0, false, 0, requestDetails);

                return lstEvaluationResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Calculating Instant Commission Commission : " + ex.Message);
            }
        }

        /// <summary>
        /// Tries to take the commission lock on a cycle transaction. It returns false when the row
        /// is missing or stays locked; otherwise it sets CommissionLock, saves and returns true,
        /// and a null CommissionLock counts as unlocked. A locked row gets one more read after a
        /// 2-second wait while the semaphore is still held, so other ConfirmCommission calls in the
        /// process wait that long too.
        /// </summary>
        public async Task<bool> ConfirmCommission(long cycleTransactionID)
        {
            // Taken before the read so the check and set cannot interleave with another
            // ConfirmCommission in this process; the finally releases it even when a read or save
            // throws.
            await commSemaphore.WaitAsync();
            try
            {
                var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                if (cycleTransaction == null)
                {
                    return false;
                }

                bool isLocked = cycleTransaction.CommissionLock.GetValueOrDefault();
                if (isLocked)
                {
                    await System.Threading.Tasks.Task.Delay(2000);
                    cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                    isLocked = cycleTransaction.CommissionLock.GetValueOrDefault();
                }

                if (isLocked)
                    return false;

                cycleTransaction.CommissionLock = true;
                await UnitOfWork.CompleteAsync();

                return true;
            }
            finally
            {
                commSemaphore.Release();
            }
        }

        /// <summary>
        /// Clears CommissionLock without taking the semaphore and without checking who set it; it
        /// returns false only when the row is missing, and true even if the row was already
        /// unlocked.
        /// </summary>
        public async Task<bool> UnlockCommission(long cycleTransactionID)
        {
            var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
            if (cycleTransaction == null)
            {
                return false;
            }

            cycleTransaction.CommissionLock = false;
            await UnitOfWork.CompleteAsync();

            return true;
        }

        /// <summary>
        /// Same check-and-set as ConfirmCommission but for PayoutLock, and a locked row fails at
        /// once with no wait. The lock is logged after the save with LogType.Error.
        /// </summary>
        public async Task<bool> ConfirmPayout(long cycleTransactionID)
        {
            await payoutSemaphore.WaitAsync();
            try
            {
                var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                if (cycleTransaction == null)
                {
                    return false;
                }

                bool isLocked = cycleTransaction.PayoutLock.GetValueOrDefault();
                if (isLocked)
                    return false;

                cycleTransaction.PayoutLock = true;
                await UnitOfWork.CompleteAsync();
                await UnitOfWork.Logs.LogToDb("ConfirmPayout", LogType.Error, "Lock payout for CycleTransaction=" + cycleTransactionID.ToString(), "");
                return true;
            }
            finally
            {
                payoutSemaphore.Release();
            }
        }

        /// <summary>
        /// Mirror of UnlockCommission for PayoutLock, with a log entry after the save; no semaphore
        /// is taken.
        /// </summary>
        public async Task<bool> UnlockPayout(long cycleTransactionID)
        {
            var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
            if (cycleTransaction == null)
            {
                return false;
            }

            cycleTransaction.PayoutLock = false;
            await UnitOfWork.CompleteAsync();
            await UnitOfWork.Logs.LogToDb("UnlockPayout", LogType.Error, "UnLock payout for CycleTransaction=" + cycleTransactionID.ToString(), "");
            return true;
        }

        /// <summary>
        /// Returns true when password equals, by ordinal string comparison, the Hash from
        /// SecurityHelper.GenerateSaltedHash applied to the user name.
        /// </summary>
        public bool VerfiyToken(string user, string password)
        {
            var hashVal = SecurityHelper.GenerateSaltedHash(user);
            return hashVal.Hash == password;
        }

        /// <summary>
        /// Runs PayInstantCommission once per parameter set, one after another, with a dealer list
        /// fetched once for the whole batch. It returns the results in input order, each with its
        /// input attached as DataInput. A failed item does not stop the batch, since
        /// PayInstantCommission reports failures inside its result.
        /// </summary>
        public async Task<List<PayInstantCommissionResult>> ProcessDataList(InstantCommissionTypeEnum instantCommissionType, List<Dictionary<string, string>> listParameters)
        {
            List<PayInstantCommissionResult> result = new List<PayInstantCommissionResult>();
            List<RequesterDto> dealers = await LopkupsIntegration.GetChannelMembers();
            // A dealer whose parent code is set but whose parent is missing from the fetched list
            // gets its first criterion's CommissionParentPercentage set to 0, e.g. a dealer with
            // parent P1 absent from the list then passes 0 as its parent percentage. Dealers with
            // no parent, a present parent or no criteria are left alone.
            foreach (var dealer in dealers)
            {
                if (dealer.Parent == null
                    || string.IsNullOrEmpty(dealer.Parent.Code))
                {
                    continue;
                }

                var dealerParent = dealers.Find(x => x.Code == dealer.Parent.Code);
                if (dealerParent != null)
                {
                    continue;
                }

                if (!dealer.Criterias.Any())
                {
                    continue;
                }

                dealer.Criterias[0].CommissionParentPercentage = 0;
            }

            var startDate = DateTime.Now;
            foreach (var param in listParameters)
            {
                var elmStartDate = DateTime.Now;
                PayInstantCommissionResult objResult = await PayInstantCommission(instantCommissionType, param, dealers);
                TimeSpan elmTotalDate = (DateTime.Now - elmStartDate);
                // Per-item and batch timings share the label RDate0 and, like the other timing
                // logs, hold only the seconds and milliseconds components.
                await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance RDate0 S:{elmTotalDate.Seconds} MS: {elmTotalDate.Milliseconds}", "");
                objResult.DataInput = param;
                result.Add(objResult);
            }
            TimeSpan totalDate = (DateTime.Now - startDate);
            await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance RDate0 S:{totalDate.Seconds} MS: {totalDate.Milliseconds}", "");
            return result;
        }

        /// <summary>
        /// this function was used to process add validation to commision data 
        /// </summary>
        /// <returns></returns>
        public async Task<PayInstantCommissionResult> ValidateAndAddAddCommissionData(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            // Runs the same steps as PayInstantCommission up to reading the activation data id:
            // validate, save the request, run the data-manager task and check the store plugin's
            // output. It makes no calculator or payout call. Success is the IsSuccess that
            // CheckPluginsResults sets, and the id read by GetActivationDataID is only checked,
            // not returned.
            PayInstantCommissionResult result = new PayInstantCommissionResult();

            try
            {


                Guid guid = Guid.NewGuid();
                result.GroupId = guid;

                var start = DateTime.Now;
                var startLogID = UnitOfWork.Logs.LogToDb("Start ValidateAndAddAddCommissionData",
                            LogType.Informational, 0,
                            0, "handling " + instantCommissionType.ToString() + " , Guid:" + guid.ToString());

                if (!_EnableInstantCommissionRequestInsertion)
                {
                    result.IsSuccess = false;
                    return result;
                }

                var requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(),
                                       item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, string> validationResult = Tuple.Create(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";

                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.Order:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["StartDate"];
                        validationResult = UnitOfWork.OrderHistories.ValidatOrderHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Payment:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["Date"];
                        validationResult = UnitOfWork.PaymentHistories.ValidatPaymentHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Upgrade:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["UpgradeDate"];
                        validationResult = UnitOfWork.UpgradeHistories.ValidatUpgradeHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID);
                        break;
                    case InstantCommissionTypeEnum.Dealer_Prepaid_Target:
                        DataManagerProcessesId = 2010;
                        UnitOfWork.Logs.SourceName = "ProcessDealerTargetRngeSchema";
                        NotifyDate = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        validationResult = Tuple.Create(true, string.Empty);
                        break;
                }

                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
                if (instantCommissionType == InstantCommissionTypeEnum.Activation)
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = parameters["IMSI"],
                        MSISDN = parameters["MSISDN"],
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };
                else
                    instantCommissionRequest = new InstantCommissionRequest()
                    {
                        IMSI = "",
                        MSISDN = "",
                        InstantCommissionType = instantCommissionType.ToString(),
                        RequestDetails = requestDetails,
                        Evaluated = false,
                        IsPaymentTransferred = false,
                        EventRegistered = false,
                        LogId = errorLogID,
                        CreationDate = DateTime.Now
                    };

                UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                await UnitOfWork.CompleteAsync();

                // Registration switched off, or a failed validation, returns failure after the
                // request row is already saved, as in PayInstantCommission.
                if (!_EnableDataRegistration)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                if (instantCommissionRequest.LogId != null)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                if (!validationResult.Item1)
                {
                    result.IsSuccess = false;
                    result.ErrorMessage = validationResult.Item2;
                    return result;
                }

                long activationCommissionDataID = -1;

                List<string> requestDetailsList = new List<string>();
                requestDetailsList.Add(requestDetails);

                // Parsed and returned as in PayInstantCommission; for Dealer_Prepaid_Target it is
                // today's date.
                DateTime.TryParseExact(NotifyDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime NotifyDateTime);
                result.NotifyDate = NotifyDateTime;

                List<Task> tasks1 = new List<Task>()
                {
                    new Task()
                    {
                        ProcessId = DataManagerProcessesId,
                        GroupId = guid,
                        Param = JsonConvert.SerializeObject(requestDetailsList)
                    }
                };

                InstantCommissionProcessRequest instantCommissionProcessRequest = new InstantCommissionProcessRequest(instantCommissionRequest.RequestDetails);


                // Dealer_Prepaid_Target runs the data-manager task here too, with process id 2010,
                // whereas PayInstantCommission skips that task for this type.
                try
                {

                    DateTime pluginStartDate = DateTime.Now;
                    var resultTaskDataManager = await CallPluginAndCheckResults(tasks1, result);
                    TimeSpan pluginEndDate = DateTime.Now - pluginStartDate;
                    DateTime pluginCheckStartDate = DateTime.Now;
                    string commissionDataStoreString = CheckPluginsResults(resultTaskDataManager, result);
                    TimeSpan pluginCheckEndDate = DateTime.Now - pluginCheckStartDate;

                    DateTime activationCheckStartDate = DateTime.Now;
                    // Throws when the store output holds no ids, and the catch below then turns
                    // the result into a failure even though CheckPluginsResults had set IsSuccess.
                    activationCommissionDataID = GetActivationDataID(commissionDataStoreString);
                    TimeSpan activationCheckEndDate = DateTime.Now - activationCheckStartDate;

                    await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance pluginEndDate S:{pluginEndDate.Seconds} MS: {pluginEndDate.Milliseconds}", "");
                    await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance pluginCheckEndDate S:{pluginCheckEndDate.Seconds} MS: {pluginCheckEndDate.Milliseconds}", "");
                    await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName ?? "", LogType.Debugging, $"Log Time Performance activationCheckEndDate S:{activationCheckEndDate.Seconds} MS: {activationCheckEndDate.Milliseconds}", "");

                }
                catch (Exception ex)
                {
                    // As in PayInstantCommission, an ErrorMessage already set by
                    // CallPluginAndCheckResults is kept over the exception text.
                    UnitOfWork.Logs.LogToDbNONAsync(null, UnitOfWork.Logs.SourceName, LogType.Error, ex.Message, "");
                    result.IsSuccess = false;
                    result.ErrorMessage = result.ErrorMessage ?? ex.Message;
                }
                return result;
            }

            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }
    }
}
