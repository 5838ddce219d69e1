/*
 * Runs on-demand commission cycles: it loads the cycles, gets a handler for each cycle from
 * CommissionInstantHandlerFactory by frequency and cycle type, works out the data window, calls
 * the handler and then closes the cycle transaction by rewriting its per-schema summary rows. The
 * instant Process runs only the latest period of each cycle whose schemas match the request type.
 * ProcessInstant returns evaluation results with no cycle transaction, and the parameterless
 * Process runs every period of every on-demand cycle. On that scheduled path an external extension
 * API confirms (locks) each transaction before processing and unlocks it afterwards. Every step
 * shares one unit of work.
 */
using AutoMapper;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace EVBERO.CommissionEngine.BusinessLogic.CalculatorManager
{
    public class CommissionInstantManager : ICommissionInstantManager
    {
        private readonly ILogger logger;
        private readonly IUnitOfWork unitOfWork;
        /// <summary>
        /// Every factory created in this class wraps this one instance, so the handler of every
        /// cycle works through it.
        /// </summary>
        public readonly CommissionHandler _CommissionHandler;
        public readonly Converters convert;

        /// <summary>
        /// Mapper and serviceProvider are only passed on to Converters; the CommissionHandler is
        /// built from the same logger, unit of work and converter, so all of them share one unit of
        /// work.
        /// </summary>
        public CommissionInstantManager(ILogger Logger, IUnitOfWork UnitOfWork, IMapper Mapper, IServiceProvider serviceProvider)
        {
            logger = Logger;
            unitOfWork = UnitOfWork;
            convert = new Converters(UnitOfWork, Mapper, serviceProvider);

            _CommissionHandler = new CommissionHandler(logger, unitOfWork,convert);
        }

        #region InstantManager



        /// <summary>
        /// Instant path with request data. It returns one entry per cycle that had a handler: the
        /// processed cycle transaction ID, or 0 when the cycle had no period. For example, two
        /// matching cycles with one of them empty give [id, 0].
        /// </summary>
        public async Task<List<long>> Process(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType)
        {
            var commissionCyclePrepare = DateTime.Now;

            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory = new CommissionInstantHandlerFactory(_CommissionHandler);

            List<long> cycleTransactionIDs = new List<long>();
            // Cycles come with their schemas, fetched by the type's name; the loop below still
            // checks each schema's handler type.
            List<Cycle> DemandCycles = await unitOfWork.Cycles.GetOnDemandCyclesAndSchemas(instantCommissionType.ToString());

            List<Cycle> cyclesList = new List<Cycle>();

            foreach (var demandCycle in DemandCycles)
            {
                var cycleSchemas = demandCycle.Schemas;
                foreach (var schema in cycleSchemas)
                {
                    // InstantSchema stands for the InstantActivation / InstantDealer handler types (as CommissionHandler selects them)
                    string handlerType = schema.CalculationSpecification.SchemaHandlerType;
                    // Example: for InstantSchema, a schema whose handler type is InstantActivation
                    // or InstantDealer matches although the names differ; for any other type only
                    // an exact name match counts.
                    if (handlerType != instantCommissionType.ToString() && !(instantCommissionType == InstantCommissionTypeEnum.InstantSchema && (handlerType == "InstantActivation" || handlerType == "InstantDealer")))
                        continue;

                    cyclesList.Add(demandCycle);
                    // Stops at the first match, so a cycle with several matching schemas is added
                    // only once.
                    break;
                }
            }

            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(cyclesList).ToList();

            // TimeSpan.Seconds and Milliseconds are components, not totals: 65.2 seconds logs S:5
            // MS:200.
            var commissionCyclePrepareEnd = DateTime.Now - commissionCyclePrepare; 
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName??"", LogType.DEBUG, $"Log Time Performance commissionCyclePrepareEnd S:{commissionCyclePrepareEnd.Seconds} MS: {commissionCyclePrepareEnd.Milliseconds}");
            var commissionHandlerInstantStartDate = DateTime.Now;
            foreach (CommissionCycleView commCycle in commissionCyclesDC)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.INFORMATION, $"Process Cycle {commCycle.ID}");
                // Casting an id to the enum never fails, even for an unnamed value; a null handler
                // from the factory skips the cycle and adds no ID.
                ICommissionInstantHandler _CommissionInstantHandler = _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler != null)
                    cycleTransactionIDs.Add(await Process(commCycle, _CommissionInstantHandler, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, instantCommissionRequestID, activationCommissionID, dealerParentCode, dealerParentPercentage, dealerHierarchyType));
            }
            var commissionCycleInstantEndDate = DateTime.Now- commissionHandlerInstantStartDate;
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName ?? "", LogType.DEBUG, $"Log Time Performance commissionCycleInstantEndDate S:{commissionCycleInstantEndDate.Seconds} MS: {commissionCycleInstantEndDate.Milliseconds}");

            return cycleTransactionIDs;
        }

        /// <summary>
        /// Unlike Process, takes every on-demand cycle without filtering by the type's name, and
        /// collects each cycle's evaluation results into one list.
        /// </summary>
        public async Task<List<EvaluationResult>> ProcessInstant(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data)
        {
            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory = new CommissionInstantHandlerFactory(_CommissionHandler);
            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();
            List<Cycle> DemandCycles = await unitOfWork.Cycles.GetOnDemandCycles();

            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(DemandCycles).ToList();
            foreach (CommissionCycleView commCycle in commissionCyclesDC)
            {
                ICommissionInstantHandler _CommissionInstantHandler = _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler != null)
                    evaluationResults.AddRange(await ProcessInstans(commCycle, _CommissionInstantHandler, instantCommissionType,IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, instantCommissionRequestID,data));
            }

            return evaluationResults;
        }

        #region  Schedular

        /// <summary>
        /// Scheduler path: every on-demand cycle with a handler has each of its periods processed,
        /// and the IDs of all those periods are concatenated.
        /// </summary>
        public async Task<List<long>> Process()
        {
            ICommissionInstantHandlerFactory _CommissionInstantHandlerFactory = new CommissionInstantHandlerFactory(_CommissionHandler);

            List<long> cycleTransactionIDs = new List<long>();
            List<CommissionCycleView> commissionCyclesDC = convert.ConvertToCommissionCycles(
                    await unitOfWork.Cycles.GetOnDemandCycles()
                    );

            foreach (CommissionCycleView commCycle in commissionCyclesDC)
            {
                ICommissionInstantHandler _CommissionInstantHandler = _CommissionInstantHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID, (CycleTypeEnum)commCycle.CycleTypeID);
                if (_CommissionInstantHandler != null)
                    cycleTransactionIDs.AddRange(await Process(commCycle, _CommissionInstantHandler));
            }

            return cycleTransactionIDs;
        }


        /// <summary>
        /// Processes only the latest period of the cycle: it builds the data window from that
        /// period's start date and the cycle's times, runs the handler, then closes the cycle
        /// transaction.
        /// </summary>
        private async Task<long> Process(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler, InstantCommissionTypeEnum instantCommissionType,string  IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType)
        {
            // Builds all periods, creating any missing cycle transactions, then keeps only the
            // latest one.
            CycleEventTransaction commCycleTransaction = await GetLastCycleTransaction(commCycle);
            if (commCycleTransaction == null)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.INFORMATION, "Cycle Transaction is null");
                // 0 tells the caller that no transaction was processed; the caller still adds it
                // to its list.
                return 0;
            }
            try
            {
                var operationalDate = commCycleTransaction.StartDate;
 
                // The cut-off is the period's start date plus the cycle's CuttOffTime offset, e.g.
                // a start at midnight plus 18 hours gives 18:00 of that day; the handler derives
                // the window start from it and the window end from that start.
                DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
                DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;
                DateTime commissionDataCycleStartDate = await objCommissionHandler.GetCommissionDataCycleStartDate(commCycle, transactionCuttOffDateTime);
                DateTime commissionDataCycleEndDate = await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);
                var processInstantStartDate = DateTime.Now;
                await objCommissionHandler.Process(commCycle.ID,
                                                commCycleTransaction.CycleTransactionID,
                                                commissionDataCycleStartDate,
                                                commissionDataCycleEndDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission, instantCommissionRequestID, activationCommissionID, dealerParentCode, dealerParentPercentage, dealerHierarchyType);

                // Closes the transaction and rewrites its schema summaries only after the handler
                // finished without throwing.
                await EndCommissionCycleForSingleRecord(commCycleTransaction.CycleTransactionID);
                var processInstantDateResult = DateTime.Now - processInstantStartDate;
                await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName ?? "", LogType.DEBUG, $"Log Time Performance processInstantDateResult S:{processInstantDateResult.Seconds} MS: {processInstantDateResult.Milliseconds}");
            }
            catch (Exception)
            {
                // if commission is confirmed and exception occured in processing then unlock return.
                List<string> parameter = new List<string>();
                parameter.Add("cycleTransactionID=" + commCycleTransaction.CycleTransactionID.ToString());
                // Builds the query string, e.g. ID 42 gives ?cycleTransactionID=42.
                string ApiParam = "?" + string.Join("&", parameter);
                // Unlocks on failure; this path calls no ConfirmCommission first. The base URL and
                // the api-key header both come from environment variables, and the caught
                // exception is rethrown afterwards.
                await RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", "", ApiParam, null, RESTAPIWrapper.RESTType.GET, GetHeaderParams(), "Basic");
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.INFORMATION, "Unlock commission, an exception occured for CycleTransaction=" + commCycleTransaction.CycleTransactionID.ToString());
                throw;
            }

            return commCycleTransaction.CycleTransactionID;
        }

       

        /// <summary>
        /// Instant evaluation without a cycle transaction: the result list comes straight from the
        /// handler's ProcessInstant.
        /// </summary>
        private async Task<List<EvaluationResult>> ProcessInstans(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, string data)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            // The cycle's own ID fills the cycle-transaction argument below; no cycle transaction
            // is read or created here.
            var commCycleTransaction_ID = commCycle.ID; //get cyrcle id

            try
            {
                // new DateTime() equals DateTime.MinValue, so the cut-off below is the CuttOffTime
                // offset added to that first day rather than to a period date.
                var operationalDate = new DateTime();
                DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
                DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;
                DateTime commissionDataCycleStartDate = await objCommissionHandler.GetCommissionDataCycleStartDate(commCycle, transactionCuttOffDateTime);
                DateTime commissionDataCycleEndDate = await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);


                lstEvaluationResult = await objCommissionHandler.ProcessInstant(commCycle.ID,
                                                     commCycleTransaction_ID,
                                                     commissionDataCycleStartDate,
                                                     commissionDataCycleEndDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission, instantCommissionRequestID, data);

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception with only the message; the caught exception's
                // type, inner exception and stack trace are not carried over.
                throw new Exception(ex.Message);
            }



            return lstEvaluationResult;
        }

        #endregion


        /// <summary>
        /// Turns the achieved-event periods of a cycle into CycleEventTransaction items. For each
        /// period start date it attaches the existing cycle transaction, or creates one when none
        /// exists.
        /// </summary>
        public async Task<List<CycleEventTransaction>> GetCommissionCommissionCycle(CommissionCycleView commCycle)
        {
            List<CycleEventTransaction> cycleEventTransactions = new List<CycleEventTransaction>();
            List<dynamic> divideAchievedEventsIntoPeriods_Result = await unitOfWork.Cycles.DivideAchievedEventsIntoPeriods(commCycle.ID);

            foreach (dynamic achvdEvent in divideAchievedEventsIntoPeriods_Result)
            {
                // Read by reflection: GetProperty is case-sensitive, so MinEventId, MaxEventID and
                // Date must match the row exactly. A missing name yields null and the GetValue
                // call then throws, and the unboxing casts need values that are exactly long and
                // DateTime.
                long FromEventID = (long)achvdEvent.GetType().GetProperty("MinEventId").GetValue(achvdEvent, null);
                long ToEventID = (long)achvdEvent.GetType().GetProperty("MaxEventID").GetValue(achvdEvent, null);
                DateTime PeriodStartDate = (DateTime)achvdEvent.GetType().GetProperty("Date").GetValue(achvdEvent, null);

                CycleEventTransaction cycleEventTransaction = new CycleEventTransaction();
                cycleEventTransaction.FromEventID = FromEventID;
                cycleEventTransaction.ToEventID = ToEventID;
                cycleEventTransaction.StartDate = PeriodStartDate;


                CycleTransaction cycleTransactionObj = unitOfWork.CycleTransactions.cycleTransactionObj(commCycle.ID, PeriodStartDate);
                if (cycleTransactionObj != null)
                    cycleEventTransaction.CycleTransactionID = cycleTransactionObj.ID;
                else
                {
                    DateTime runDateTime;
                    // RunDateTime by frequency id: 3 gives the first day of the current month, so
                    // any day in a month gives day 1 of it; 1 and every other id give today's
                    // date.
                    switch (commCycle.FrequencyID)
                    {
                        case 1:
                            runDateTime = DateTime.Now.Date;
                            break;
                        case 3:
                            runDateTime = new DateTime(DateTime.Now.Date.Year, DateTime.Now.Date.Month, 1);
                            break;
                        default:
                            runDateTime = DateTime.Now.Date;
                            break;
                    }

                    // EndDate starts at DateUtils.MinDate and IsCompleted false; the end-of-cycle
                    // methods set both when the transaction closes.
                    cycleTransactionObj = new CycleTransaction()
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
        /// Picks the period with the latest StartDate, or null when the cycle has no periods.
        /// </summary>
        public async Task<CycleEventTransaction> GetLastCycleTransaction(CommissionCycleView commCycle)
        {
            List<CycleEventTransaction> CommissionCommissionCycle = await GetCommissionCommissionCycle(commCycle);

            List<CycleEventTransaction> cycleEventTransaction = CommissionCommissionCycle.OrderByDescending(x => x.StartDate).ToList();

            if (cycleEventTransaction != null && cycleEventTransaction.Count > 0)
                return cycleEventTransaction.FirstOrDefault();
            return null;
        }



        /// <summary>
        /// For each period, asks the extension API to confirm (lock) the transaction; when that
        /// returns true it processes and closes the transaction, then unlocks it. On false the
        /// period is logged as locked and skipped. The returned list still holds every period's ID,
        /// processed or skipped.
        /// </summary>
        private async Task<List<long>> Process(CommissionCycleView commCycle, ICommissionInstantHandler objCommissionHandler)
        {
            List<CycleEventTransaction> cycleEventTransactions = await GetCommissionCommissionCycle(commCycle);
            foreach (CycleEventTransaction cycleEventTransaction in cycleEventTransactions)
            {
                DateTime commissionDataCycleStartDate = cycleEventTransaction.StartDate;
                // Here the window starts at the period's own start date, not at a cut-off time as
                // in the instant path.
                DateTime commissionDataCycleEndDate = await objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, commissionDataCycleStartDate);

                await unitOfWork.Logs.LogToDb("WindowsService-Process", LogType.INFORMATION, "Start processing the commission for CycleTransactionID = " + cycleEventTransaction.CycleTransactionID.ToString());

                List<string> paramete = new List<string>();
                paramete.Add("cycleTransactionID=" + cycleEventTransaction.CycleTransactionID.ToString());
                string ApiPara = "?" + string.Join("&", paramete);
                // .Result blocks this thread until the confirm call finishes; the boolean is the
                // lock outcome.
                bool ConfirmCommission = RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/ConfirmCommission", "", ApiPara, null, RESTAPIWrapper.RESTType.GET, GetHeaderParams(), "Basic").Result;

                if (ConfirmCommission)
                {
                    try
                    {
                        await unitOfWork.Logs.LogToDb("WindowsService-ConfirmCommission", LogType.INFORMATION, "Lock commission for CycleTransaction=" + cycleEventTransaction.CycleTransactionID.ToString());

                        await objCommissionHandler.Process(commCycle.ID,
                                                    cycleEventTransaction.CycleTransactionID,
                                                    commissionDataCycleStartDate,
                                                    commissionDataCycleEndDate,
                                                    cycleEventTransaction.FromEventID,
                                                    cycleEventTransaction.ToEventID);
                        // Passing ToEventID stores it as the cycle's last achieved event, which
                        // StartCommissionCycle compares against the newest achieved event ID.
                        EndCommissionCycle(cycleEventTransaction.CycleTransactionID, cycleEventTransaction.ToEventID);


                        await unitOfWork.Logs.LogToDb("WindowsService-Process", LogType.INFORMATION, "End processing the commission for CycleTransactionID = " + cycleEventTransaction.CycleTransactionID.ToString());

                        // The unlock outcome is not checked; the log line follows regardless.
                        var unlock = RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", "", ApiPara, null, RESTAPIWrapper.RESTType.GET, GetHeaderParams(), "Basic").Result;
                        await unitOfWork.Logs.LogToDb("WindowsService-UnlockCommission", LogType.INFORMATION, "Unlock commission for CycleTransaction=" + cycleEventTransaction.CycleTransactionID.ToString());

                    }
                    catch (Exception)
                    {
                        // if commission is confirmed and exception occured in processing then unlock return.
                        await RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("ExtendedServicesURL"), "/Commission/UnlockCommission", "", ApiPara, null, RESTAPIWrapper.RESTType.GET, GetHeaderParams(), "Basic");
                        await unitOfWork.Logs.LogToDb("WindowsService-UnlockCommission", LogType.INFORMATION, "Unlock commission, an exception occured for CycleTransaction=" + cycleEventTransaction.CycleTransactionID.ToString());
                        // Rethrows after unlocking, so the remaining periods of this cycle are not
                        // processed.
                        throw;
                    }
                }
                else
                {
                    await unitOfWork.Logs.LogToDb("WindowsService-ConfirmCommission", LogType.INFORMATION, "CycleTransactionID " + cycleEventTransaction.CycleTransactionID.ToString() + " is already locked");
                }
            }

            return cycleEventTransactions.Select(x => x.CycleTransactionID).ToList();
        }

        // The extension API answers only with its api-key header.
        private Dictionary<string, string> GetHeaderParams()
        {
            Dictionary<string, string> headerParams = new Dictionary<string, string>();
            // If ApiKey is not set, GetEnvironmentVariable returns null and the header is added
            // with a null value.
            headerParams.Add("api-key", Environment.GetEnvironmentVariable("ApiKey"));
            return headerParams;
        }
        
        #region CommOperational

        /// <summary>
        /// Returns 0 and creates no transaction when the cycle has already seen the newest achieved
        /// event. Otherwise it reuses the transaction whose run date is today, or creates and saves
        /// one, and returns its ID. The out value is the newest achieved event ID either way.
        /// </summary>
        public long StartCommissionCycle(CommissionCycleView commCycle, out long maxAchievedEventTypeID)
        {

            maxAchievedEventTypeID = unitOfWork.AchievedEvents.maxAchievedEventTypeID();

            if (commCycle.LastAchievedCommissionableEventID == maxAchievedEventTypeID)
                return 0;

            CycleTransaction cycleRunDateTimeisToday = unitOfWork.CycleTransactions.cycleRunDateTimeisToday(commCycle.ID);

            if (cycleRunDateTimeisToday != null)
            {
                return cycleRunDateTimeisToday.ID;
            }

            CycleTransaction cycletransaction = new CycleTransaction()
            {
                CycleID = commCycle.ID,
                MasterDatumID = commCycle.ID,
                RunDateTime = DateTime.Now.Date,
                StartDate = DateTime.Now,
                EndDate = DateUtils.MinDate,
                IsCompleted = false,
                CommissionLock = false,
                PayoutLock = false

            };
            // Waits synchronously on both calls; CompleteAsync runs before the new transaction's
            // ID is read.
            unitOfWork.CycleTransactions.AddAsync(cycletransaction).GetAwaiter().GetResult();
            unitOfWork.CompleteAsync().GetAwaiter().GetResult();

            return cycletransaction.ID;

        }




        /// <summary>
        /// Replaces the transaction's per-schema summary rows with fresh totals from the evaluation
        /// results, marks the transaction completed and records the last achieved event on the
        /// cycle. Returns 1 when at least one old row was deleted, 0 otherwise.
        /// </summary>
        public int EndCommissionCycle(long commissionCycleTransactionID, long? lastAchievedEventTypeID)
        {
            int op = 0;
            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.SingleCycle(commissionCycleTransactionID);
            Cycle commCycle = unitOfWork.Cycles.GetById(commCycleTransaction.CycleID);
            List<CycleTransactionSchema> commCycleTransaction_SchemaResults = unitOfWork.EvaluationResults.evalResultsSchemas(commissionCycleTransactionID);
            foreach (CycleTransactionSchema result in commCycleTransaction_SchemaResults)
            {
                // At most one existing row per schema is found and deleted here before the new row
                // is added.
                CycleTransactionSchema commCycleTransaction_Schema = unitOfWork.CycleTransactionSchemas.cycleSchema(commissionCycleTransactionID, result);
                if (commCycleTransaction_Schema != null)
                {
                    unitOfWork.CycleTransactionSchemas.DeleteAsync(commCycleTransaction_Schema).GetAwaiter().GetResult();
                    op = 1;
                }


                commCycleTransaction_Schema = new CycleTransactionSchema()
                {
                    CycleTransactionID = commissionCycleTransactionID,
                    SchemaID = result.SchemaID,
                    NumberOfElements = result.NumberOfElements,
                    Total = result.Total
                };
                unitOfWork.CycleTransactionSchemas.AddAsync(commCycleTransaction_Schema).GetAwaiter().GetResult();
            }


            commCycleTransaction.EndDate = DateTime.Now;
            commCycleTransaction.IsCompleted = true;



            // A null argument stores null as the cycle's last achieved event.
            commCycle.LastAchievedCommissionableEventId = lastAchievedEventTypeID;

            // Only the transaction gets an explicit UpdateAsync; CompleteAsync then commits the
            // unit of work.
            unitOfWork.CycleTransactions.UpdateAsync(commCycleTransaction).GetAwaiter().GetResult();
            unitOfWork.CompleteAsync().GetAwaiter().GetResult();
            return op;
        }

        /// <summary>
        /// Async close for the instant path. Like EndCommissionCycle, it rebuilds the per-schema
        /// rows and marks the transaction completed. It differs in three ways: it removes every
        /// matching old row, leaves the cycle's last achieved event untouched, and names the
        /// results before committing.
        /// </summary>
        public async Task<int> EndCommissionCycleForSingleRecord(long commissionCycleTransactionID)
        {
            int op = 0;
            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.SingleCycle(commissionCycleTransactionID);
            List<CycleTransactionSchema> commCycleTransaction_SchemaResults = unitOfWork.EvaluationResults.evalResultsSchemas(commissionCycleTransactionID);
            var transactionSchemas = new List<CycleTransactionSchema>();

            foreach (CycleTransactionSchema result in commCycleTransaction_SchemaResults)
            {

                // Matches on both transaction and schema, so duplicate rows for one schema are all
                // deleted.
                var schemaCycles = unitOfWork.CycleTransactionSchemas.ListOfCycleTransactionSchema().Where(r => r.CycleTransactionID == commissionCycleTransactionID && r.SchemaID == result.SchemaID).ToList();
                foreach (var schmCycl in schemaCycles)
                {
                    if (schmCycl != null)
                    {
                        await unitOfWork.CycleTransactionSchemas.DeleteAsync(schmCycl);
                        op = 1;
                    }
                }

                CycleTransactionSchema commCycleTransaction_Schema = new CycleTransactionSchema()
                {
                    CycleTransactionID = commissionCycleTransactionID,
                    SchemaID = result.SchemaID,
                    NumberOfElements = result.NumberOfElements,
                    Total = result.Total
                };
                await unitOfWork.CycleTransactionSchemas.AddAsync(commCycleTransaction_Schema);
                transactionSchemas.Add(commCycleTransaction_Schema);
            }

            commCycleTransaction.EndDate = DateTime.Now;
            commCycleTransaction.IsCompleted = true;



            // Receives the new schema rows of this run, and runs before CompleteAsync commits.
            await CommissionCycleManager.NameResults(unitOfWork, commCycleTransaction, transactionSchemas);
            await unitOfWork.CompleteAsync();
            return op;
        }
        #endregion

        #endregion

        /// <summary>
        /// One period of achieved events: its cycle transaction, its start date, and the first and
        /// last event IDs that the scheduled handler call receives.
        /// </summary>
        public class CycleEventTransaction
        {
            public long CycleTransactionID;
            public DateTime StartDate;
            public long FromEventID;
            public long ToEventID;
        }

        /// <summary>
        /// Typed shape of one period, with each value nullable.
        /// </summary>
        public class DivideAchievedEventsIntoPeriods_Result
        {
            public DateTime? PeriodStartDate { get; set; }
            public long? FromEventID { get; set; }
            public long? ToEventID { get; set; }
        }

    }
}
