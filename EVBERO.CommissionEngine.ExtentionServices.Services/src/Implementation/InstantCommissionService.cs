/*
 * Runs instant commission orders and bill payments through validation, a saved request row and
 * remote plugin-host tasks, and keeps commission and payout lock flags on cycle transactions. The
 * order entry points serialize the caller's parameters to JSON and pick a data-manager process ID
 * and validator for each type. They save an InstantCommissionRequest, then post a task to the
 * plugin host's Task/Run endpoint through CallPluginAndCheckResults and read the stored data IDs
 * back with CheckPluginsResults. PayInstantCommission goes further: it passes the first data ID to
 * the commission manager and then runs a payout task under the same group GUID.
 * PayInstantCommission and ValidateAndAddCommissionData report failures through result flags and
 * messages instead of throwing, while ConfirmCommission and ConfirmPayout set database lock flags
 * under process-wide semaphores.
 */
using EVBERO.CommissionEngine.Calculator.Implementation.OT.CalculatorManager;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.ExtentionServices.Services.OT;
using EVBERO.CommissionEngine.ExtentionServices.Services.OT.Interface;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Core.DataContract;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.Utilities;
using Newtonsoft.Json;

namespace EVBERO.CommissionEngine.ExtentionServices.Services.Implementation
{
    /// <summary>
    /// Every instance shares the static switches and semaphores below, so lock confirmation is
    /// serialized across all instances in the process, while the unit of work and commission
    /// manager belong to each instance.
    /// </summary>
    public class InstantCommissionService : IInstantCommissionService
    {
        /// <summary>
        /// Static switches shared by every instance; when _EnableInstantCommissionRequestInsertion
        /// or _EnableDataRegistration is false, the entry points that read them stop early and
        /// report failure.
        /// </summary>
        private static bool _EnablePayInstantCommission = true;
        private static bool _EnableInstantCommissionRequestInsertion = true;
        private static bool _EnableDataRegistration = true;
        private static bool _EnableCalculator = true;
        private static bool _EnablePayOut = true;
        private static bool isDataFetched = true;
        private static object commLockObj = new object();
        private static object payoutLockObj = new object();
        /// <summary>
        /// Capacity-one semaphores shared by all instances: commSemaphore lets only one
        /// ConfirmCommission run its read-check-set at a time, and payoutSemaphore does the same
        /// for ConfirmPayout. Waiting callers await WaitAsync rather than holding a thread.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim commSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        private static readonly System.Threading.SemaphoreSlim payoutSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Supplies the repositories, the database logger and CompleteAsync, which saves the
        /// changes made through them.
        /// </summary>
        private readonly IUnitOfWork UnitOfWork;   
        private readonly ICommissionInstantManager CommissionInstantManager;

        public InstantCommissionService(IUnitOfWork unitOfWork, ICommissionInstantManager commissionInstantManager)
        {
            this.UnitOfWork = unitOfWork;
            this.CommissionInstantManager = commissionInstantManager;
        }


        #region "Helper Methods"
        /// <summary>
        /// Supplies the authorization argument for both Task/Run calls; it is empty, so the only
        /// credential those calls carry is the api-key header from GetHeaderParams.
        /// </summary>
        private string GetAuthorization()
        {
            return "";
        }

        /// <summary>
        /// Validates one order, saves it as an InstantCommissionRequest, runs the data-manager
        /// task, feeds the first stored data ID to CommissionInstantManager.Process and then runs
        /// the payout task. Every failure comes back in the result: early switch or validation
        /// exits return IsSuccess false, errors in the remote stages are caught by the inner
        /// handler, and anything else is caught by the outer one.
        /// </summary>
        public async Task<PayInstantCommissionResult> PayInstantCommission(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            PayInstantCommissionResult result = new PayInstantCommissionResult();

            try
            {
                // This GUID is both the result's GroupId and the GroupId of the data-manager and
                // payout tasks, which ties the two plugin-host runs of one request together.
                Guid guid = Guid.NewGuid();
                result.GroupId = guid;

                DateTime start = DateTime.Now;
                // The returned log ID is later handed to ReclaimInstantCommissionRequestLogs when
                // the request stops early, along with the saved request ID.
                long startLogID = UnitOfWork.Logs.LogToDb("Start PayInstantCommission", LogType.Info, 0, 0, "handling " + instantCommissionType.ToString() + " , Guid:" + guid.ToString());

                // Returns before anything is saved, so with this switch off no request row is
                // written.
                if (!_EnableInstantCommissionRequestInsertion)
                {
                    result.IsSuccess = false;
                    return result;
                }

                // Copies the parameters into a new dictionary and serializes it to a JSON object;
                // this string is what gets stored and sent to the plugin host. A null parameters
                // dictionary or a null value throws here, and the outer catch turns that into a
                // failed result.
                string requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(), item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, String> validationResult = new Tuple<bool, string>(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";
                // Each order type gets its own data-manager process ID and its own validator,
                // which reports a bool, a message and, through logID, a log entry. Reading
                // parameters["DateTime"] throws KeyNotFoundException if the key is absent. A type
                // with no case keeps process ID 0, an empty notify date and a passing validation.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.HbbOrder:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.HbbOrderStatuses.ValidatOrderHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PostpaidOrder:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.PostpaidStatuses.ValidatPostpaidHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.UpgradeOrder:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.UpgradeStatuses.ValidatUpgradeHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PrepaidOrder:
                        DataManagerProcessesId = 2004;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.PrepaidStatuses.ValidatOrderHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    // LineActivation is not validated: it is marked invalid with an empty message
                    // and today's date. Because logID stays 0, errorLogID becomes 0 rather than
                    // null, so the saved request has LogId 0 and the LogId check below returns a
                    // failed result.
                    case InstantCommissionTypeEnum.LineActivation:
                        DataManagerProcessesId = 2005;
                        NotifyDate = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                        validationResult = new Tuple<bool, string>(false, string.Empty);
                        break;
                }

                // LogId on the saved request stays null only when validation passed; a failed
                // validation stores the validator's log ID, which marks the row as rejected.
                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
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
                // The request is saved before the switch and LogId checks, so a rejected or
                // disabled request still leaves a row; the ID and CommissionDataId used below are
                // read after CompleteAsync.
                this.UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                await this.UnitOfWork.CompleteAsync();

                // Both early exits call ReclaimInstantCommissionRequestLogs with the saved request
                // ID, its CommissionDataId (0 when null) and the start log ID before returning
                // failure.
                if (!_EnableDataRegistration)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                // A non-null LogId means validation failed, so the request stops here without any
                // plugin-host call.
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

                List<String> requestDetailsList = new List<string>();
                requestDetailsList.Add(requestDetails);

                DateTime NotifyDateTime;
                // Only an exact yyyy-MM-dd value parses. A value with a time part or in another
                // format makes TryParseExact fail, which leaves NotifyDateTime at
                // DateTime.MinValue, and that value is reported without any error.
                DateTime.TryParseExact(NotifyDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out NotifyDateTime);
                result.NotifyDate = NotifyDateTime;

                // One data-manager task whose Param is a JSON array holding the request JSON as a
                // single string element, so the order JSON is encoded twice.
                List<EVBERO.PluginHost.Core.Domain.Models.Task> tasks1 = new List<EVBERO.PluginHost.Core.Domain.Models.Task>() 
                    { 
                        new EVBERO.PluginHost.Core.Domain.Models.Task 
                        { 
                            ProcessId = DataManagerProcessesId, 
                            GroupId = guid, 
                            Param= JsonConvert.SerializeObject(requestDetailsList) 
                        } 
                    };

                // Dealer code, prepaid target, segment ID and the monthly flag passed to Process
                // are taken from the stored request JSON through this object.
                InstantCommissionProcessRequest instantCommissionProcessRequest = new InstantCommissionProcessRequest(instantCommissionRequest.RequestDetails);


                // Errors from the plugin host, the data store or the commission manager land in
                // the catch below, which marks the result as failed but keeps any message that the
                // helpers set earlier.
                try
                {
                    // Throws if the host call fails or the task is not completed; in that second
                    // case it first copies ErrorPlugins and IsDuplicate into result.
                    TaskResponse resultTaskDataManager = await CallPluginAndCheckResults(tasks1, result);
                    // CheckPluginsResults returns dynamic, so the conversion to string happens at
                    // run time; a stored value that is not a string throws here and is caught
                    // below.
                    string commissionDataStoreString = CheckPluginsResults(resultTaskDataManager, result);
                    // Only the first ID of the stored list is used; for a stored value of [12, 34]
                    // the activation data ID is 12.
                    activationCommissionDataID = GetActivationDataID(commissionDataStoreString);


                    // IMSI is always the empty string here, because the request row above is built
                    // with IMSI set to "".
                    List<long> cycleTransactionIDs = await CommissionInstantManager.Process(instantCommissionType,
                                                                instantCommissionRequest.IMSI,
                                                                instantCommissionProcessRequest.DealerCode,
                                                                instantCommissionProcessRequest.DealerPrepaidTarget,
                                                                instantCommissionProcessRequest.DealerSegmentID,
                                                                instantCommissionProcessRequest.IsMonthlyCommission,
                                                                instantCommissionRequest.ID,
                                                                activationCommissionDataID);
                    // Throws unless Process returned at least one positive ID and the payout task
                    // completed; on success it sets IsSuccess and IsPayoutManagerCompleted.
                    await CallPaymentCalculationProcess(cycleTransactionIDs, result, guid);

                }
                catch (Exception ex)
                {
                    // CheckPluginsResults has already set IsSuccess and IsDataManagerCompleted to
                    // true by this point, so IsSuccess is reset here. The ??= keeps a message the
                    // helpers wrote, such as the plugin error text, and falls back to the
                    // exception message only when none was set.
                    result.IsSuccess = false;
                    result.ErrorMessage ??= ex.Message;
                    UnitOfWork.Logs.LogToDbNONAsync(null, UnitOfWork.Logs.SourceName, LogType.Error, "Message : " + ex.Message + " , stack Trace : " + ex.StackTrace, "");
                }

                return result;
            }
            catch (Exception ex)
            {
                // Covers errors before the inner try, for example a missing DateTime key, a null
                // parameter value or a database error during the save.
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Runs the payout process (ID 2006) on the plugin host under the request's group GUID. The
        /// cycle transaction IDs are only checked here and are not sent: the task carries just the
        /// process ID and the GroupId.
        /// </summary>
        private async Task<bool> CallPaymentCalculationProcess(List<long> cycleTransactionIDs
                                                                , PayInstantCommissionResult? result
                                                                , Guid guid)
        {
            // At least one positive ID is required: [0, -1] has no positive entry and throws,
            // while [0, 7] passes.
            if (cycleTransactionIDs == null || cycleTransactionIDs.Count(x => x > 0) <= 0)
            {
                throw new Exception("Cycle transactionIds is null or empty");
            }
            // Set before the payout call, so a payout failure still reports the calculator stage
            // as completed.
            result.IsCalculatorManagerCompleted = true;

            List<EVBERO.PluginHost.Core.Domain.Models.Task> tasks3 = new List<EVBERO.PluginHost.Core.Domain.Models.Task>() 
                                            { 
                                                new EVBERO.PluginHost.Core.Domain.Models.Task 
                                                { 
                                                    ProcessId = 2006, 
                                                    GroupId = guid 
                                                } 
                                            };

            var headerParams = GetHeaderParams();
            var resultPayoutManager =
                    await RESTAPIWrapper.Call<EVBERO.PluginHost.Core.DataContract.TaskProcessResponse>(Environment.GetEnvironmentVariable("PluginHostURL"),
                    "Task/Run", this.GetAuthorization(), null,
                    tasks3, RESTAPIWrapper.RESTType.Post, headerParams);

            // The payout counts as done only when the response reports success and its first task
            // has the completed status; any other shape throws, and PayInstantCommission's inner
            // catch records it.
            if (resultPayoutManager == null
                            || !resultPayoutManager.IsSuccess
                            || resultPayoutManager.Tasks == null
                            || resultPayoutManager.Tasks.FirstOrDefault() == null
                            || resultPayoutManager.Tasks.FirstOrDefault().StatusId !=
                            Constant.Task_Process_Status_Completed)
            {
                throw new Exception("Result payout manager is not completed successfully");
            }

            result.IsSuccess = true;
            result.IsPayoutManagerCompleted = true;
            return true;
        }

        /// <summary>
        /// Reads the ApiKey environment variable on every call and throws when it is missing or
        /// empty, so both Task/Run calls fail before any request is sent if it is not set.
        /// </summary>
        private Dictionary<string, string> GetHeaderParams()
        {
            var headerParams = new Dictionary<string, string>();
            var apiKey = Environment.GetEnvironmentVariable("ApiKey");
            if (String.IsNullOrEmpty(apiKey))
            {
                throw new Exception("API key environment variable is not configured");
            }
            headerParams.Add("api-key", apiKey);
            return headerParams;
        }

        /// <summary>
        /// Expects the data store value to be a JSON array of longs; "[]" and "null" both throw,
        /// and JSON that is not an array makes the Newtonsoft deserializer throw.
        /// </summary>
        private long GetActivationDataID(string commissionDataStoreString)
        {
            List<long> lstCommissionDataID = JsonConvert.DeserializeObject<List<long>>(commissionDataStoreString);
            if (lstCommissionDataID == null || lstCommissionDataID.Count <= 0)
            {
                throw new Exception("Activation Commission Data IDs is null or empty");
            }
            long activationCommissionDataID = lstCommissionDataID.FirstOrDefault();
            return activationCommissionDataID;

        }

        /// <summary>
        /// Sets IsDataManagerCompleted and IsSuccess before it checks anything, so callers that
        /// catch its exceptions must reset IsSuccess themselves. When result is null the flags go
        /// to a local object and are lost.
        /// </summary>
        private dynamic CheckPluginsResults(TaskResponse resultTaskDataManager
                                            ,PayInstantCommissionResult? result = null)
        {
            if (result == null)
            {
                result = new PayInstantCommissionResult();
            }
            result.IsDataManagerCompleted = true;
            result.IsSuccess = true;
            // The first task plugin whose ID matches one of the eight listed values is taken as
            // the store plugin; only that plugin's result data is examined.
            var storePlugin = resultTaskDataManager.TaskPlugins.FirstOrDefault(x => x.PluginId == 5
                                                                                    || x.PluginId == 2040
                                                                                    || x.PluginId == 2050
                                                                                    || x.PluginId == 2045
                                                                                    || x.PluginId == 2020
                                                                                    || x.PluginId == 2025
                                                                                    || x.PluginId == 2035
                                                                                    || x.PluginId == 2030);
            if (storePlugin == null || storePlugin.ResultData == null)
            {
                throw new Exception("StorePlugin is NULL");
            }
            var storePluginResult = storePlugin.ResultData;
            // ResultData must contain the CommissionDataStore key with a non-null value; the value
            // is returned as dynamic, and callers convert it to string.
            if (!storePluginResult.ContainsKey(Constant.Plugin_Process_Key_CommissionDataStore.ToString()))
            {
                throw new Exception("StorePlugin is not contains success Key");
            }
            var commissionDataStore = storePluginResult[Constant.Plugin_Process_Key_CommissionDataStore.ToString()];
            if (commissionDataStore == null)
            {
                throw new Exception("Commission DataStore is null");
            }
            return commissionDataStore;
        }

        /// <summary>
        /// Posts the tasks to PluginHostURL + Task/Run with the api-key header and returns the
        /// first task of the response once it has the completed status. Otherwise it throws; for a
        /// task that did not complete, it first writes ErrorMessage and IsDuplicate into result,
        /// which is lost when result was passed as null.
        /// </summary>
        private async Task<EVBERO.PluginHost.Core.DataContract.TaskResponse> CallPluginAndCheckResults(List<EVBERO.PluginHost.Core.Domain.Models.Task> tasks1
                                                                                                , PayInstantCommissionResult? result = null)
        {
            if (result == null)
            {
                result = new PayInstantCommissionResult();
            }

            var headerParams = GetHeaderParams();
            var resultDataManager = 
                    await RESTAPIWrapper.Call<EVBERO.PluginHost.Core.DataContract.TaskProcessResponse>(Environment.GetEnvironmentVariable("PluginHostURL"),
                    "Task/Run", this.GetAuthorization(), null,
                    tasks1, RESTAPIWrapper.RESTType.Post, headerParams);

            // A null response, a reported failure, or a missing or empty task list all throw; the
            // message carries the host's Error text, or "DataManager is null" when there is no
            // response.
            if (resultDataManager == null || !resultDataManager.IsSuccess || resultDataManager.Tasks == null ||
                !resultDataManager.Tasks.Any())
            {
                var message = resultDataManager == null ? "DataManager is null" : resultDataManager.Error;
                throw new Exception("Result Manager Data is incorrect : " + message);
            }

            var resultTaskDataManager =
                resultDataManager.Tasks.FirstOrDefault();
            // Only the first task is checked, because each caller sends a single task.
            if (resultTaskDataManager == null ||
                resultTaskDataManager.StatusId != Constant.Task_Process_Status_Completed)
            {
                result.IsSuccess = false;
                result.ErrorMessage = resultTaskDataManager == null ? "General Error" : resultTaskDataManager.ErrorPlugins;
                result.IsDuplicate = resultTaskDataManager == null ? false : resultTaskDataManager.IsDuplicate;
                throw new Exception("Result task Manager is not succeded");
            }
            return resultTaskDataManager;
        }

        /// <summary>
        /// Runs the instant calculation without saving anything or calling the plugin host: the
        /// request object built below is never added to UnitOfWork. ProcessInstant receives blank
        /// strings, zeros, false and the raw request JSON. Every failure is rethrown as a new
        /// Exception that carries only the original message behind a fixed prefix.
        /// </summary>
        public async Task<List<EvaluationResult>> CalculateOrderCommission(InstantCommissionTypeEnum instantCommissionType,Dictionary<string, string> parameters)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            try
            {
                Guid guid = Guid.NewGuid();

                DateTime start = DateTime.Now;

                // Unlike PayInstantCommission, a disabled switch throws here, and the catch below
                // wraps the exception.
                if (!_EnableInstantCommissionRequestInsertion)
                {
                    throw new Exception("Instant Commission Service is null");
                }

                string requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(), item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, String> validationResult = new Tuple<bool, string>(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";
                // The process IDs match PayInstantCommission except for PrepaidOrder, which gets
                // 2010 here and skips validation. LineActivation has no case, so it passes
                // validation.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.HbbOrder:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.HbbOrderStatuses.ValidatOrderHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PostpaidOrder:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.PostpaidStatuses.ValidatPostpaidHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.UpgradeOrder:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.UpgradeStatuses.ValidatUpgradeHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PrepaidOrder:
                        DataManagerProcessesId = 2010;
                        NotifyDate = parameters["DateTime"];
                        validationResult = new Tuple<bool, string>(true, string.Empty);
                        break;
                }

                // A failed validation throws at once, so nothing below runs for an invalid order.
                if (!validationResult.Item1)
                {
                    throw new Exception("Result is not valid");
                }
                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
                // For Activation, IMSI and MSISDN are read from the parameters, and a missing key
                // throws KeyNotFoundException; all other types use empty strings.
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


                lstEvaluationResult = await CommissionInstantManager.ProcessInstant(instantCommissionType,
                                                            "",
                                                            "",
                                                            0,
                                                            0,
                                                            false,
                                                            0,
                                                            requestDetails);

                return lstEvaluationResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Calculating Instant Commission Commission : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets CommissionLock on a cycle transaction only if it is free, and returns true exactly
        /// when this call took it. A missing transaction returns false.
        /// </summary>
        public async Task<bool> ConfirmCommission(long cycleTransactionID)
        {
            // one confirmation at a time reads and sets the lock, so two callers can't both take it
            await commSemaphore.WaitAsync();
            try
            {
                var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                if (cycleTransaction == null) {
                    return false;
                }
                var isLocked = cycleTransaction.CommissionLock.GetValueOrDefault();

                // A held lock gets one second chance: the thread sleeps two seconds while holding
                // the semaphore and the row is read again. If UnlockCommission cleared the flag in
                // that window, this call takes the lock; otherwise it returns false.
                if (isLocked)
                {
                    Thread.Sleep(2 * 1000);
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
                // Released in finally so that an exception or an early return cannot leave later
                // ConfirmCommission callers waiting forever.
                commSemaphore.Release();
            }
        }

        /// <summary>
        /// Clears CommissionLock without taking commSemaphore and without checking who set it; it
        /// returns false only when the transaction does not exist.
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
        /// Same read-check-set as ConfirmCommission but for PayoutLock, and without the
        /// wait-and-retry: a held lock returns false at once.
        /// </summary>
        public async Task<bool> ConfirmPayout(long cycleTransactionID)
        {
            // one confirmation at a time reads and sets the lock, so two callers can't both take it
            await payoutSemaphore.WaitAsync();
            try
            {
                var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                if (cycleTransaction == null)
                {
                    return false;
                }
                var isLocked = cycleTransaction.PayoutLock.GetValueOrDefault();

                if (isLocked)
                    return false;

                cycleTransaction.PayoutLock = true;
                await UnitOfWork.CompleteAsync();
                // The debug log is written only after the lock has been saved, so a logged entry
                // means the lock is stored.
                UnitOfWork.Logs.LogToDb("ConfirmPayout", LogType.Debug, "Lock payout for CycleTransaction=" + cycleTransactionID.ToString(), "");
                return true;
            }
            finally
            {
                payoutSemaphore.Release();
            }
        }
        /// <summary>
        /// Clears PayoutLock without taking payoutSemaphore and writes a debug log entry after
        /// saving.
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
            await UnitOfWork.Logs.LogToDb("UnlockPayout", LogType.Debug, "UnLock payout for CycleTransaction=" + cycleTransactionID.ToString(), "");
            return true;
        }

        /// <summary>
        /// Builds a salted hash from the user value with SecurityHelper and compares its Hash
        /// string to the password argument with ordinal string equality.
        /// </summary>
        public bool VerfiyToken(String user, String password)
        {
            SecurityHelper.HashSalt generatedPassword = SecurityHelper.GenerateSaltedHash(user);

            return generatedPassword.Hash == password;
        }
        #endregion


        /// <summary>
        /// Validates each payment record, then sends every valid one in a single data-manager task
        /// and returns true only if that task completed and stored data. Any exception is logged
        /// along with the records collected so far and turns into false.
        /// </summary>
        public async Task<bool> AddBillPayment(BillPaymentTypeEnum billPaymentType, List<Dictionary<string, string>> parametersList)
        {
            List<String> messages = new List<string>();
            List<String> requestDetailsList = new List<string>();
            try
            {
                // One GUID covers the whole batch, because all records go out in a single task.
                Guid guid = Guid.NewGuid();
                int DataManagerProcessesId = 0;
                foreach (Dictionary<string, string> parameters in parametersList)
                {
                    string requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(), item => item.Value.ToString()));

                    long logID = 0;
                    Tuple<bool, String> validationResult = new Tuple<bool, string>(true, string.Empty);
                    string NotifyDate = "";
                    // Since the payment type is the same on every pass, each record sets the same
                    // process ID. Reading SysCreationDate or EventDate throws KeyNotFoundException
                    // for a record that lacks it, and that aborts the whole batch.
                    switch (billPaymentType)
                    {
                        case BillPaymentTypeEnum.HbbPayment:
                            DataManagerProcessesId = 2007;
                            NotifyDate = parameters["SysCreationDate"];
                            validationResult = UnitOfWork.HbbOrderPaymentHistories.ValidatOrderPaymentHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                            break;

                        case BillPaymentTypeEnum.PostpaidPayment:
                            DataManagerProcessesId = 2008;
                            NotifyDate = parameters["SysCreationDate"];
                            validationResult = UnitOfWork.PostpaidPaymentHistories.ValidatPostpaidPaymentHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                            break;

                        case BillPaymentTypeEnum.PrepaidPayment:
                            DataManagerProcessesId = 2009;
                            NotifyDate = parameters["EventDate"];
                            validationResult = UnitOfWork.PrepaidPaymentHistories.ValidatPrepaidPaymentHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                            break;
                    }

                    // Invalid records are left out of the task, and their messages are kept in
                    // messages. Valid records still go out even if others failed.
                    if (!validationResult.Item1)
                        messages.Add(validationResult.Item2);
                    else
                        requestDetailsList.Add(requestDetails);
                }

                // Param is a JSON array of record JSON strings. With an empty input list the
                // process ID stays 0 and Param is "[]", and the task is still posted.
                List<EVBERO.PluginHost.Core.Domain.Models.Task> tasks1 = new List<EVBERO.PluginHost.Core.Domain.Models.Task>() 
                    { 
                        new EVBERO.PluginHost.Core.Domain.Models.Task 
                        { 
                            ProcessId = DataManagerProcessesId, 
                            GroupId = guid, 
                            Param= JsonConvert.SerializeObject(requestDetailsList) 
                        } 
                    };

                // Passing null means the status flags that the helpers set go to a local object
                // that is thrown away; only the thrown exceptions matter here.
                var resultTaskDataManager = await CallPluginAndCheckResults(tasks1, null);

                // The conversion to string fails at run time if the stored value is not a string,
                // and the catch below turns that into false.
                string commissionDataStoreString = CheckPluginsResults(resultTaskDataManager, null);

                return true;
            }
            catch (Exception ex)
            {
                await UnitOfWork.Logs.LogToDb(UnitOfWork.Logs.SourceName, LogType.Error, $"Message : {ex.Message} , stack Trace : {ex.StackTrace} , While process Records : {JsonConvert.SerializeObject(requestDetailsList)}", "");
                return false;
            }
        }

        /// <summary>
        /// Runs the first half of PayInstantCommission: validate, save the request and run the
        /// data-manager task, but without calling the commission manager or the payout task. On
        /// success IsSuccess and IsDataManagerCompleted come from CheckPluginsResults. The start
        /// log entry uses the same message as PayInstantCommission.
        /// </summary>
        public async Task<PayInstantCommissionResult> ValidateAndAddCommissionData(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            PayInstantCommissionResult result = new PayInstantCommissionResult();

            try
            {
                Guid guid = Guid.NewGuid();
                result.GroupId = guid;

                DateTime start = DateTime.Now;
                long startLogID = UnitOfWork.Logs.LogToDb("Start PayInstantCommission", LogType.Info, 0, 0, "handling " + instantCommissionType.ToString() + " , Guid:" + guid.ToString());

                if (!_EnableInstantCommissionRequestInsertion)
                {
                    result.IsSuccess = false;
                    return result;
                }

                string requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(), item => item.Value.ToString()));
                long logID = 0;
                Tuple<bool, String> validationResult = new Tuple<bool, string>(true, string.Empty);
                int DataManagerProcessesId = 0;
                string NotifyDate = "";
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.HbbOrder:
                        DataManagerProcessesId = 2001;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.HbbOrderStatuses.ValidatOrderHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PostpaidOrder:
                        DataManagerProcessesId = 2002;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.PostpaidStatuses.ValidatPostpaidHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.UpgradeOrder:
                        DataManagerProcessesId = 2003;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.UpgradeStatuses.ValidatUpgradeHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    case InstantCommissionTypeEnum.PrepaidOrder:
                        DataManagerProcessesId = 2004;
                        NotifyDate = parameters["DateTime"];
                        validationResult = UnitOfWork.PrepaidStatuses.ValidatOrderHistoryDictionaryBag(this.UnitOfWork.Logs, parameters, out logID);
                        break;

                    // As in PayInstantCommission, LineActivation is marked invalid with logID 0,
                    // so the LogId check below returns a failed result before the plugin host is
                    // called.
                    case InstantCommissionTypeEnum.LineActivation:
                        DataManagerProcessesId = 2005;
                        NotifyDate = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                        validationResult = new Tuple<bool, string>(false, string.Empty);
                        break;
                }

                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest();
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
                // The row is saved before the checks below, so rejected requests are stored too.
                this.UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                await this.UnitOfWork.CompleteAsync();

                if (!_EnableDataRegistration)
                {
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    return result;
                }

                // A failed validation gives the row a non-null LogId, so the logs are reclaimed
                // and failure is returned here.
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

                List<String> requestDetailsList = new List<string>();
                requestDetailsList.Add(requestDetails);

                DateTime NotifyDateTime;
                // A value that does not parse as yyyy-MM-dd leaves NotifyDate at
                // DateTime.MinValue.
                DateTime.TryParseExact(NotifyDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out NotifyDateTime);
                result.NotifyDate = NotifyDateTime;

                List<EVBERO.PluginHost.Core.Domain.Models.Task> tasks1 = new List<EVBERO.PluginHost.Core.Domain.Models.Task>() 
                    { 
                        new EVBERO.PluginHost.Core.Domain.Models.Task 
                        { 
                            ProcessId = DataManagerProcessesId, 
                            GroupId = guid, 
                            Param= JsonConvert.SerializeObject(requestDetailsList) 
                        } 
                    };

                InstantCommissionProcessRequest instantCommissionProcessRequest = new InstantCommissionProcessRequest(instantCommissionRequest.RequestDetails);


                // Only the plugin-host call and the data store check run here; the stored data IDs
                // are not parsed or used.
                try
                {
                    TaskResponse resultTaskDataManager = await CallPluginAndCheckResults(tasks1, result);
                    string commissionDataStoreString = CheckPluginsResults(resultTaskDataManager, result);
                }
                catch (Exception ex)
                {
                    // Resets the IsSuccess that CheckPluginsResults may already have set, and
                    // keeps any message the helpers wrote.
                    result.IsSuccess = false;
                    result.ErrorMessage ??= ex.Message;
                    UnitOfWork.Logs.LogToDbNONAsync(null, UnitOfWork.Logs.SourceName, LogType.Error, "Message : " + ex.Message + " , stack Trace : " + ex.StackTrace, "");
                }

                return result;
            }
            catch (Exception ex)
            {
                // Covers failures before the plugin-host stage, such as a missing DateTime key or
                // a failed save.
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }
    }
}
