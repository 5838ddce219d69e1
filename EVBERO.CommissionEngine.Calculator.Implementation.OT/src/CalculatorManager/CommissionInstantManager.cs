/*
 * Runs on-demand commission cycles. It loads the cycles through the unit of work and converts them
 * to views. For each cycle it asks a handler factory for a handler keyed by frequency and cycle
 * type, and skips cycles that get none. GetCommissionCommissionCycle splits a cycle's achieved
 * events into periods and finds or creates a cycle transaction for each period; the batch path
 * processes every period, while the dealer path uses only the latest one. In the batch path,
 * processing is bracketed by ConfirmCommission and UnlockCommission calls to an extended-services
 * REST endpoint. Closing a transaction rewrites its per-schema totals from evaluation results and
 * marks it completed.
 */
using AutoMapper;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.Data;
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using EVBERO.Utilities.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.CalculatorManager
{
    /// <summary>
    /// The constructor passes the same unit of work to the converters and the handler, so they and
    /// this class work against one instance.
    /// </summary>
    public class CommissionInstantManager : ICommissionInstantManager
    {


        private readonly EVBERO.Utilities.ILogger logger;
        private readonly IUnitOfWork unitOfWork;
        public readonly CommissionHandler _CommissionHandler;
        public readonly Converters convert;
        /// <summary>
        /// Pairs one period of achieved events with the cycle transaction it is processed under.
        /// FromEventID and ToEventID bound the events. StartDate is the period start; it is the
        /// data start date in the batch path and the sort key in GetLastCycleTransaction.
        /// </summary>
        public class CycleEventTransaction
        {
            public long CycleTransactionID;
            public DateTime StartDate;
            public long FromEventID;
            public long ToEventID;
        }

        /// <summary>
        /// Has the three property names that GetCommissionCommissionCycle reads by reflection from
        /// each row returned by DivideAchievedEventsIntoPeriods; here all of them are nullable.
        /// </summary>
        public class DivideAchievedEventsIntoPeriods_Result
        {
            public System.Nullable<System.DateTime> PeriodStartDate { get; set; }
            public System.Nullable<long> FromEventID { get; set; }
            public System.Nullable<long> ToEventID { get; set; }
        }


        /// <summary>
        /// Converters is built first because the CommissionHandler takes it as a constructor
        /// argument.
        /// </summary>
        public CommissionInstantManager(EVBERO.Utilities.ILogger Logger, IUnitOfWork UnitOfWork, IMapper Mapper, IServiceProvider serviceProvider)
        {
            logger = Logger;
            unitOfWork = UnitOfWork;
            convert = new Converters(UnitOfWork, Mapper, serviceProvider);
            _CommissionHandler = new CommissionHandler(logger, unitOfWork, convert);

        }


        /// <summary>
        /// Dealer-specific run. Channel members are fetched once and, for each on-demand cycle,
        /// filtered to those whose HierarchyTypeId equals the cycle's ChannelMemberType or
        /// ChannelMemberSalesType. Each cycle that has eligible dealers and a handler adds one ID.
        /// That ID is 0 when the cycle has no event periods.
        /// </summary>
        public async Task<List<long>> Process(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID)
        {
            // Fetched once before the loop, so every cycle filters the same list rather than
            // calling the lookup again.
            List<DummyData.RequesterDto> dealers = await LopkupsIntegration.GetChannelMembers();


            // instantiate the commission handler factory
            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory =
                                new CommissionInstantHandlerFactory(_CommissionHandler);

            List<long> cycleTransactionIDs = new List<long>();

            List<Domain.OT.Cycle> DemandCycles = await unitOfWork.Cycles.GetOnDemandCycles();
            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(DemandCycles).ToList();
            for (int counter = 0; counter < commissionCyclesDC.Count; counter++)
            {
                CommissionCycleView commCycle = commissionCyclesDC[counter];


                // Find the elegible dealers who belongs to this cycle hierarichal Type
                List<DummyData.RequesterDto> elegibleDealers = dealers.FindAll(x => (x.HierarchyTypeId == commCycle.ChannelMemberType
                                                                            || x.HierarchyTypeId == commCycle.ChannelMemberSalesType)
                );

                // This check runs before the handler is created, so a cycle with no matching
                // dealer logs a warning even when no handler exists for it.
                if (!elegibleDealers.Any())
                {
                    await unitOfWork.Logs.LogToDb("CommissionInstantCycleManager",
                       LogType.Warning,
                       $"No dealer have the hiererchy Type:{commCycle.ChannelMemberType}, Cycle:{commCycle.Name} AND ID:{commCycle.ID} Will Skipped");
                    continue;
                }

                // get an instance of the commission handler from the factory
                ICommissionInstantHandler _CommissionInstantHandler =
                _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler == null)
                    // no commission handler implemented for this cycle.
                    continue;
                // The private overload returns only the latest period's transaction ID, or 0, so
                // the list holds at most one entry per cycle.
                cycleTransactionIDs.Add(
                    await Process(commCycle, _CommissionInstantHandler, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID
                    , dealerIsMonthlyCommission, instantCommissionRequestID, activationCommissionID, elegibleDealers)
                    );
            }


            return cycleTransactionIDs;
        }


        /// <summary>
        /// Evaluation-only run: no dealer filtering and no cycle transactions are looked up. It
        /// concatenates the EvaluationResult lists from every cycle that has a handler, in cycle
        /// order. An empty list means no cycle had a handler or no handler returned results.
        /// </summary>
        public async Task<List<EvaluationResult>> ProcessInstant(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data)
        {

            // instantiate the commission handler factory
            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory =
                                new CommissionInstantHandlerFactory(_CommissionHandler);

            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();

            List<Domain.OT.Cycle> DemandCycles = await unitOfWork.Cycles.GetOnDemandCycles();
            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(DemandCycles).ToList();

            foreach (CommissionCycleView commCycle in commissionCyclesDC)
            {
                // get an instance of the commission handler from the factory
                ICommissionInstantHandler _CommissionInstantHandler =
                _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler == null)
                    // no commission handler implemented for this cycle.
                    continue;
                evaluationResults.AddRange(await ProcessInstans(commCycle, _CommissionInstantHandler,
                    instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID
                    , dealerIsMonthlyCommission, instantCommissionRequestID, data));

            }


            return evaluationResults;
        }





        /// <summary>
        /// Batch run over all on-demand cycles. Unlike the dealer path, each cycle contributes the
        /// IDs of all its period transactions, not only the latest one.
        /// </summary>
        public async Task<List<long>> Process()
        {


            // instantiate the commission handler factory
            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory =
                                new CommissionInstantHandlerFactory(_CommissionHandler);

            List<long> cycleTransactionIDs = new List<long>();

            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(await unitOfWork.Cycles.GetOnDemandCycles());
            foreach (CommissionCycleView commCycle in commissionCyclesDC)
            {
                // get an instance of the commission handler from the factory
                ICommissionInstantHandler _CommissionInstantHandler =
                _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler == null)
                    // no commission handler implemented for this cycle.
                    continue;

                cycleTransactionIDs.AddRange(await Process(commCycle, _CommissionInstantHandler));
            }


            return cycleTransactionIDs;
        }


        /// <summary>
        /// Processes only the most recent period of the cycle. The cut-off is the period StartDate
        /// plus the cycle's CuttOffTime; for example, a start at midnight with a 23:00 cut-off
        /// gives 23:00 that day. The handler turns the cut-off into the data start date, and the
        /// end date is derived from that start. On success the transaction is closed and its ID
        /// returned.
        /// </summary>
        private async Task<long> Process(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler,
            InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, List<DummyData.RequesterDto> elegibleDealers)
        {

            CycleEventTransaction commCycleTransaction = await GetLastCycleTransaction(commCycle);

            // GetLastCycleTransaction returns null when DivideAchievedEventsIntoPeriods yields no
            // rows. This is logged and reported as 0 instead of throwing.
            if (commCycleTransaction == null)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Info, "Cycle Transaction is null");
                return 0;

            }
            try
            {
                DateTime operationalDate = commCycleTransaction.StartDate;

                DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
                DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;

                // get start and end dates of commission cycle

                DateTime commissionDataCycleStartDate =
                    await objCommissionHandler.GetCommissionDataCycleStartDate(commCycle, transactionCuttOffDateTime);


                // The end date depends on the start date the handler returned just before, so
                // these two calls must stay in this order.
                DateTime commissionDataCycleEndDate =
                    await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);

                await objCommissionHandler.Process(
                        commCycle.ID, commCycleTransaction.CycleTransactionID,
                        commissionDataCycleStartDate,
                        commissionDataCycleEndDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID
                    , isMonthlyCommission, instantCommissionRequestID, activationCommissionID, elegibleDealers);

                // Runs only after the handler finished without throwing. It rewrites the
                // per-schema totals and marks the transaction completed, but does not move the
                // cycle's last achieved event.
                await EndCommissionCycleForSingleRecord(commCycleTransaction.CycleTransactionID);
            }
            catch (Exception e)
            {
                // On failure, asks extended services to release the lock for this transaction and
                // logs the attempt. It then rethrows, so the public Process stops and the
                // remaining cycles are not processed.
                List<string> parameter = new List<string>();
                parameter.Add("cycleTransactionID=" + commCycleTransaction.CycleTransactionID);
                // Builds a query string such as "?cycleTransactionID=42" for the REST call.
                string ApiParam = $"?{string.Join("&", parameter)}";
                Dictionary<string, string> headerParams = GetHeaderParams();

                bool result = await RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", string.Empty, ApiParam, null, RESTAPIWrapper.RESTType.POST, headerParams);
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Info, "Unlock commission, an exception occured for CycleTransaction=" + commCycleTransaction.CycleTransactionID);
                throw;
            }
            return commCycleTransaction.CycleTransactionID;

        }

        /// <summary>
        /// Reads the ApiKey environment variable on every call and sends it as the "api-key"
        /// header; a missing variable gives a null value.
        /// </summary>
        private Dictionary<string, string> GetHeaderParams()
        {
            Dictionary<string, string> headerParams = new Dictionary<string, string>();
            string OTApiKey = System.Environment.GetEnvironmentVariable("ApiKey");
            headerParams.Add("api-key", OTApiKey);
            return headerParams;
        }

        /// <summary>
        /// Evaluation path with no cycle transaction: the cycle ID is passed both as the cycle ID
        /// and as the transaction ID. Because the operational date is default(DateTime), the
        /// cut-off handed to the handler is DateTime.MinValue plus CuttOffTime; for example, a
        /// two-hour cut-off gives two hours past MinValue.
        /// </summary>
        private async Task<List<EvaluationResult>> ProcessInstans(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler,
        InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, string data)
        {

            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            long commCycleTransaction = commCycle.ID;
            try
            {
                DateTime operationalDate = default(DateTime);
                DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
                DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;

                // get start and end dates of commission cycle

                DateTime commissionDataCycleStartDate =
                    await objCommissionHandler.GetCommissionDataCycleStartDate(commCycle, transactionCuttOffDateTime);


                DateTime commissionDataCycleEndDate =
                    await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);

                lstEvaluationResult = await objCommissionHandler.ProcessInstant(
                        commCycle.ID, commCycleTransaction,
                        commissionDataCycleStartDate,
                        commissionDataCycleEndDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID
                    , isMonthlyCommission, instantCommissionRequestID, data);
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so ProcessInstant stops on the first failing cycle and
                // returns no partial results.
                throw;
            }
            return lstEvaluationResult;

        }

        /// <summary>
        /// Builds one CycleEventTransaction per row from DivideAchievedEventsIntoPeriods. Values
        /// are read by reflection through dynamic, so a row whose FromEventID, ToEventID or
        /// PeriodStartDate is null fails when assigned to the non-nullable locals. For each period,
        /// the existing transaction for the cycle and period start is reused, or a new one is
        /// added. Calling this repeatedly for the same periods therefore reuses their transactions.
        /// </summary>
        public async Task<List<CycleEventTransaction>> GetCommissionCommissionCycle(
    CommissionCycleView commCycle)
        {
            List<CycleEventTransaction> cycleEventTransactions = new List<CycleEventTransaction>();
            List<object> divideAchievedEventsIntoPeriods_Result =
                await unitOfWork.Cycles.DivideAchievedEventsIntoPeriods(commCycle.ID);
            foreach (dynamic item in divideAchievedEventsIntoPeriods_Result)
            {
                long FromEventID = item.GetType().GetProperty("FromEventID").GetValue(item);
                long ToEventID = item.GetType().GetProperty("ToEventID").GetValue(item);
                DateTime PeriodStartDate = item.GetType().GetProperty("PeriodStartDate").GetValue(item);
                CycleEventTransaction cycleEventTransaction = new CycleEventTransaction();
                cycleEventTransaction.FromEventID = FromEventID;
                cycleEventTransaction.ToEventID = ToEventID;
                cycleEventTransaction.StartDate = PeriodStartDate;
                // GetLastCycleTransaction
                var cycleTransactionObj = unitOfWork.CycleTransactions.cycleTransactionObj(commCycle.ID, PeriodStartDate);
                if (cycleTransactionObj != null)
                    cycleEventTransaction.CycleTransactionID = cycleTransactionObj.ID;
                else
                {
                    // Quarterly cycles get the first day of the current month as their run date.
                    // Monthly and every other frequency get today's date; for example, a quarterly
                    // run on the 17th records the 1st of that month.
                    DateTime runDateTime = DateTime.Now.Date;
                    switch (commCycle.FrequencyID)
                    {
                        case (long)FrequencyEnum.Monthly:
                            runDateTime = DateTime.Now.Date;
                            break;
                        case (long)FrequencyEnum.Quarterly:
                            runDateTime = new DateTime(DateTime.Now.Date.Year, DateTime.Now.Date.Month, 1);
                            break;
                        default:
                            runDateTime = DateTime.Now.Date;
                            break;
                    }



                    // A new transaction starts unlocked and not completed. Its EndDate stays at
                    // DateUtils.MinDate until EndCommissionCycle or
                    // EndCommissionCycleForSingleRecord sets it to now.
                    cycleTransactionObj = new CycleTransaction
                    {
                        CycleID = commCycle.ID,
                        RunDateTime = runDateTime,
                        StartDate = DateTime.Now,
                        EndDate = DateUtils.MinDate,
                        IsCompleted = false,

                        CommissionLock = false,
                        PayoutLock = false
                    };

                    await unitOfWork.CycleTransactions.AddAsync(cycleTransactionObj);

                    cycleEventTransaction.CycleTransactionID = cycleTransactionObj.ID;

                }




                cycleEventTransactions.Add(cycleEventTransaction);

            }
            return cycleEventTransactions;
        }

        /// <summary>
        /// Through GetCommissionCommissionCycle this also creates transactions for every period
        /// that lacks one, then returns the period with the latest StartDate. OrderByDescending is
        /// stable, so among equal start dates the earliest row wins. Returns null when there are no
        /// periods.
        /// </summary>
        public async Task<CycleEventTransaction> GetLastCycleTransaction(
            CommissionCycleView commCycle)
        {
            var CommissionCommissionCycle =
                await GetCommissionCommissionCycle(commCycle);
            List<CycleEventTransaction> cycleEventTransaction =
                CommissionCommissionCycle.OrderByDescending(x => x.StartDate).ToList();

            if (cycleEventTransaction != null && cycleEventTransaction.Count > 0)
                return cycleEventTransaction.FirstOrDefault();

            return null;

        }

        /// <summary>
        /// For each period, the end date comes from the handler, and a ConfirmCommission call
        /// decides whether this run may proceed. When confirmed, the events from FromEventID to
        /// ToEventID are processed, the transaction is closed, and UnlockCommission is called. When
        /// not confirmed, the period is logged as locked and skipped. The returned list holds every
        /// period's ID, whether it was processed, skipped or failed.
        /// </summary>
        private async Task<List<long>> Process(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler)
        {
            var CommissionCommissionCycle =
                await GetCommissionCommissionCycle(commCycle);

            foreach (CycleEventTransaction cycleEventTransaction in CommissionCommissionCycle)
            {
                DateTime commissionDataCycleStartDate = cycleEventTransaction.StartDate;

                // get start and end dates of commission cycle


                DateTime commissionDataCycleEndDate =
                    await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);

                await unitOfWork.Logs.LogToDb("WindowsService-Process", LogType.Info, "Start processing the commission for CycleTransactionID = " + cycleEventTransaction.CycleTransactionID);
                List<string> parameter = new List<string>();
                parameter.Add("cycleTransactionID=" + cycleEventTransaction.CycleTransactionID);
                string ApiPara = $"?{string.Join("&", parameter)}";
                Dictionary<string, string> headerParams = GetHeaderParams();
                // Sends the same cycleTransactionID query and api-key header that the later unlock
                // calls reuse.
                bool ConfirmCommission = RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/ConfirmCommission", string.Empty, ApiPara, null, RESTAPIWrapper.RESTType.POST, headerParams).Result;
                // check if tehie is no locl set commission cycle
                // this function will be called once a day for all commission cycles, if for some reason thera was another call for that day commission 
                // agin, then after this check, this second call will not proceed
                if (ConfirmCommission)
                {
                    try
                    {
                        /* Lock the commission end */

                        /* Process the commission*/
                        await unitOfWork.Logs.LogToDb("WindowsService-ConfirmCommission", LogType.Info, "Lock commission for CycleTransaction=" + cycleEventTransaction.CycleTransactionID);
                        await objCommissionHandler.Process(
                            commCycle.ID, cycleEventTransaction.CycleTransactionID,
                            commissionDataCycleStartDate,
                            commissionDataCycleEndDate, cycleEventTransaction.FromEventID, cycleEventTransaction.ToEventID);

                        // Also records ToEventID as the cycle's last achieved commissionable
                        // event, so the next run can tell where this period stopped.
                        EndCommissionCycle(cycleEventTransaction.CycleTransactionID, cycleEventTransaction.ToEventID);


                        /* Process the commission end*/

                        await unitOfWork.Logs.LogToDb("WindowsService-Process", LogType.Info, "End processing the commission for CycleTransactionID = " + cycleEventTransaction.CycleTransactionID);
                        // Release the lock
                        bool unlock = RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", string.Empty, ApiPara, null, RESTAPIWrapper.RESTType.POST, headerParams).Result;
                        await unitOfWork.Logs.LogToDb("WindowsService-UnlockCommission", LogType.Info, "Unlock commission for CycleTransaction=" + cycleEventTransaction.CycleTransactionID);
                    }
                    catch (Exception e)
                    {
                        // Releases the lock and logs. The exception is not rethrown, so the loop
                        // continues with the next period and this period's ID is still returned.
                        bool unlock = await RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", string.Empty, ApiPara, null, RESTAPIWrapper.RESTType.POST, headerParams);
                        await unitOfWork.Logs.LogToDb("WindowsService-UnlockCommission", LogType.Info, "Unlock commission, an exception occured for CycleTransaction=" + cycleEventTransaction.CycleTransactionID);
                    }
                }
                else
                {

                    await unitOfWork.Logs.LogToDb("WindowsService-ConfirmCommission", LogType.Info, "CycleTransactionID " + cycleEventTransaction.CycleTransactionID + " is already locked");

                }



            }

            return CommissionCommissionCycle.Select(x => x.CycleTransactionID).ToList();

        }


        /// <summary>
        /// The out value is assigned before any return, so callers always receive the current
        /// maximum achieved event ID. Returns 0 when the cycle already recorded that maximum.
        /// Otherwise it returns the ID of the transaction whose run date is today, creating and
        /// committing one if none exists.
        /// </summary>
        public long StartCommissionCycle(CommissionCycleView commCycle,
    out long maxAchievedEventTypeID)
        {
            maxAchievedEventTypeID =
                unitOfWork.AchievedEvents.maxAchievedEventTypeID();

            if (commCycle.LastAchievedCommissionableEventID == maxAchievedEventTypeID)
                // already processed
                return 0;

            DateTime eventDate = DateTime.Now.Date;


            // This is a new cycle
            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.cycleRunDateTimeisToday(commCycle.ID);
            if (commCycleTransaction != null)
                return commCycleTransaction.ID;

            commCycleTransaction = new CycleTransaction
            {
                MasterDatumID = commCycle.ID,
                RunDateTime = DateTime.Now.Date,
                StartDate = DateTime.Now,
                EndDate = DateUtils.MinDate,
                IsCompleted = false,

                CommissionLock = false,
                PayoutLock = false
            };

            // Committed immediately, so the generated ID is read after CompleteAsync.
            unitOfWork.CycleTransactions.AddAsync(commCycleTransaction).GetAwaiter().GetResult();
            unitOfWork.CompleteAsync().GetAwaiter().GetResult();


            return commCycleTransaction.ID;




        }

        /// <summary>
        /// For each schema found in the transaction's evaluation results, the existing schema row
        /// is deleted and a fresh row is inserted with NumberOfElements and Total. It returns 1 if
        /// any existing row was replaced, and 0 if every row was new or there were no results. The
        /// transaction is then marked completed and the cycle's last achieved event is set before
        /// one commit.
        /// </summary>
        public int EndCommissionCycle(long commissionCycleTransactionID,
            long? lastAchievedEventTypeID)
        {
            int result = 0;

            // End the commission cycle transaction

            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.SingleCycle(commissionCycleTransactionID);

            Domain.OT.Cycle commCycle = unitOfWork.Cycles.GetById(commCycleTransaction.CycleID);


            // One entry per schema; an empty result leaves the schema rows untouched but still
            // completes the transaction.
            var evalResultsSchemas = unitOfWork.EvaluationResults.evalResultsSchemas(commissionCycleTransactionID);
            foreach (var result_Item in evalResultsSchemas)
            {
                CycleTransactionSchema schemaCycle = unitOfWork.CycleTransactionSchemas.cycleSchema(commissionCycleTransactionID, result_Item);
                if (schemaCycle != null)
                {
                    unitOfWork.CycleTransactionSchemas.DeleteAsync(schemaCycle).GetAwaiter().GetResult();
                    result = 1;
                }

                CycleTransactionSchema commCycleTransaction_Schema = new CycleTransactionSchema
                {
                    CycleTransactionID = commissionCycleTransactionID,
                    SchemaID = result_Item.SchemaID,
                    NumberOfElements = result_Item.NumberOfElements,
                    Total = result_Item.Total
                };
                unitOfWork.CycleTransactionSchemas.AddAsync(commCycleTransaction_Schema).GetAwaiter().GetResult();
            }

            commCycleTransaction.EndDate = DateTime.Now;
            commCycleTransaction.IsCompleted = true;
            // A null lastAchievedEventTypeID clears the value on the cycle.
            commCycle.LastAchievedCommissionableEventId = lastAchievedEventTypeID;

            // Update in the database           


            unitOfWork.CycleTransactions.UpdateAsync(commCycleTransaction).GetAwaiter().GetResult();
            unitOfWork.CompleteAsync().GetAwaiter().GetResult();


            return result;
        }
        /// <summary>
        /// Same delete-and-reinsert of per-schema totals and the same 0/1 result as
        /// EndCommissionCycle. This version does not change the cycle's last achieved event and
        /// makes no explicit UpdateAsync call before CompleteAsync.
        /// </summary>
        public async Task<int> EndCommissionCycleForSingleRecord(long commissionCycleTransactionID)
        {
            int result = 0;

            // End the commission cycle transaction

            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.SingleCycle(commissionCycleTransactionID);



            var evalResultsSchemas = unitOfWork.EvaluationResults.evalResultsSchemas(commissionCycleTransactionID);
            foreach (var result_Item in evalResultsSchemas)
            {
                // Matches on transaction ID and SchemaID. FirstOrDefault means at most one
                // existing row per schema is removed on each pass.
                CycleTransactionSchema schemaCycle =
                    unitOfWork.CycleTransactionSchemas.ListOfCycleTransactionSchema().Where(p => p.CycleTransactionID == commissionCycleTransactionID && p.SchemaID == result_Item.SchemaID).FirstOrDefault();


                if (schemaCycle != null)
                {
                    await unitOfWork.CycleTransactionSchemas.DeleteAsync(schemaCycle);
                    result = 1;
                }

                CycleTransactionSchema commCycleTransaction_Schema = new CycleTransactionSchema
                {
                    CycleTransactionID = commissionCycleTransactionID,
                    SchemaID = result_Item.SchemaID,
                    NumberOfElements = result_Item.NumberOfElements,
                    Total = result_Item.Total
                };
                await unitOfWork.CycleTransactionSchemas.AddAsync(commCycleTransaction_Schema);
            }

            commCycleTransaction.EndDate = DateTime.Now;
            commCycleTransaction.IsCompleted = true;
            // Update in the database     


            await unitOfWork.CompleteAsync();


            return result;
        }


    }
}
