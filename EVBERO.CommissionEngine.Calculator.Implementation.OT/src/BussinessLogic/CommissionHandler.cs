/*
 * Runs commission calculation for the schemas of a commission cycle. It turns applicable Schema
 * records into schema handlers through Converters and then invokes each handler. ProcessCommission
 * handles scheduled schemas: it keeps only the requesters whose criteria reference each schema and
 * splits each child's results with an eligible parent through GenerateParentEvaluationResults. The
 * ProcessInstantCommission overloads select schemas by handler type or achieved-event range, add
 * the handlers' EvaluationResult rows to the unit of work and save them with CompleteAsync. The
 * trial variant only returns the rows. Progress and errors go through unitOfWork.Logs, and
 * failures are rethrown after logging.
 */
using System.Diagnostics;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler;
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic
{
    /// <summary>
    /// Handles the logic for Processing the commissions for all schemas in the cycle
    /// </summary>
    public class CommissionHandler : ICommissionHandler
    {
        /// <summary>
        /// The same unit of work is used for loading schemas, logging and saving. It is also handed
        /// to every schema handler, so all of them share one instance.
        /// </summary>
        IUnitOfWork unitOfWork { get; }
        private readonly ILogger logger;

        /// <summary>
        /// Builds CommissionSchemaHandler objects from Schema records. Every entry point filters
        /// its schemas to IsApplicable == true before calling it.
        /// </summary>
        private readonly Converters converters;


        public CommissionHandler(ILogger logger, IUnitOfWork unitOfWork, Converters Converters)
        {
            this.logger = logger;
            this.unitOfWork = unitOfWork;
            converters = Converters;
        }

        /// <summary>
        /// Process the commission for ALL schemas running in the commission cycle
        /// </summary>
        /// <param name="commissionCycleID">the id of the commission cycle to process</param>
        /// <param name="commCycleTransactionID">an ID to be passed to commission handler</param>
        /// <param name="startDate">the period start date </param>
        /// <param name="endDate">the period end date</param>
        public async Task ProcessCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate,
            DateTime endDate, List<RequesterDto> validChannels)
        {
            Cycle cycle = unitOfWork.Cycles.GetById(commissionCycleID);

            // Only the cycle's scheduled schemas are considered here. Each one becomes a handler
            // below, and only ScheduledSchemaHandler instances are calculated.
            List<Schema> schemas = unitOfWork.Schemas.GetScheduledSchemas(commissionCycleID);



            var commissionSchemaHandlers =
                 await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable == true).ToList());
            // lstEvaluationResult holds the current schema's rows together with the parent shares
            // added to them. lstEvaluationResults accumulates those rows across all schemas of the
            // cycle.
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();

            foreach (CommissionSchemaHandler schema in commissionSchemaHandlers)
            {
                // Log start of schema 
                await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information,
                    schema.Name + " has been started.", schema.Name + " has been started.");

                // Cycle channels to get only the valid channel
                List<RequesterDto> validChannelsForSchemas = new List<RequesterDto>();

                // Used only to list the requester codes in the start log below.
                var channelsCodes = validChannels.Select(x => x.Code);

                // Log start of schema 
                await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information,
                    schema.Name + " Evaluating results for channelMembers : ",
                    schema.Name + " Evaluating results for channelMembers : " +
                    string.Join(",", channelsCodes) + " has been started.");

                foreach (RequesterDto cahnnelM in validChannels)
                {

                    var criteriaSchemaCodes = cahnnelM.Criterias.Select(x => x.SchemaCode);

                    // Log start of schema 
                    await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information,
                        schema.Name + " Evaluating results for channelMembers : ",
                        cahnnelM.Name + " Evaluating results for channelMembers criteia : " +
                        string.Join(",", criteriaSchemaCodes) + " has been started.");

                    // A requester qualifies for this schema when any of its criteria has a
                    // SchemaCode equal to the schema ID as text. For example, schema ID 7 matches
                    // criteria whose SchemaCode is "7".
                    var criteria = cahnnelM.Criterias.FindAll(x => x.SchemaCode == schema.ID.ToString());
                    if (criteria.Any())
                    {
                        validChannelsForSchemas.Add(cahnnelM);
                    }

                };

                // A schema with no qualifying requester is logged as a warning and skipped, so its
                // handler is never invoked with an empty requester list.
                if (!validChannelsForSchemas.Any())
                {
                    await unitOfWork.Logs.LogToDb("Skip RunCommissionCaculation Schema", LogType.Warning,
                        "No Channels returned that have Schema " + schema.Name, "");
                    continue;
                }
                try
                {
                    // The schema's own applicability window overrides the cycle period on each
                    // side independently. For example, if ApplicableFrom is set and ApplicableTo
                    // is null, the range runs from ApplicableFrom to the endDate passed in.
                    var schemaStartDate = schema.ApplicableFrom ?? startDate;
                    var schemaEndDate = schema.ApplicableTo ?? endDate;
                    Stopwatch objSchemaTime = new Stopwatch();
                    objSchemaTime.Start();

                    if (schema is ScheduledSchemaHandler)
                    {
                        ScheduledSchemaHandler scheduledSchemaHandlerObj =
                            (ScheduledSchemaHandler)schema;

                        lstEvaluationResult =
                          await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, schemaStartDate,
                              schemaEndDate, unitOfWork, validChannelsForSchemas);
                        // Parent shares are derived per requester after the handler has produced
                        // all rows for the schema. Requesters with no parent, or whose parent is
                        // not eligible for commission, keep their full amounts.
                        foreach (RequesterDto channelM in validChannelsForSchemas)
                        {
                            var channelEvaluation =
                               lstEvaluationResult.FindAll(x => x.Dealer == channelM.Code);
                            if (channelM.Parent is null)
                                continue;
                            if (!channelM.Parent.IsEligibleForCommission)
                                continue;

                            // criteria.First() cannot fail here, because a requester only reached
                            // validChannelsForSchemas by having a criterion for this schema. When
                            // there are several such criteria, the first one's parent percentage
                            // is used.
                            List<CommissionCriteria> criteria = channelM.Criterias.FindAll(x => x.SchemaCode == schema.ID.ToString());

                            List<EvaluationResult> parentEvaluation = GenerateParentEvaluationResults(
                                channelEvaluation, channelM.Parent.Code, criteria.First().CommissionParentPercentage);

                            // Parent rows are appended to the same list that later FindAll calls
                            // search. If a parent is itself a qualifying requester and comes later
                            // in the loop, the shares it received from its children are split
                            // again with its own parent.
                            lstEvaluationResult.AddRange(parentEvaluation);

                        }
                    }


                    objSchemaTime.Stop();
                    lstEvaluationResults.AddRange(lstEvaluationResult);
                    // ElapsedMilliseconds / 1000 is integer division, so a run of 2,500 ms is
                    // logged as 2 seconds.
                    await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information,
                        $"Total time to complete the schema {schema.Name} calculation is {objSchemaTime.ElapsedMilliseconds / 1000} Seconds. ",
                        schema.Name + " Commission calculation completed");
                }
                catch (Exception ex)
                {
                    // The exception is logged against the schema name and rethrown. One failing
                    // schema therefore stops the remaining schemas of the cycle.
                    await unitOfWork.Logs.LogToDb(schema.Name, ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Copies each child row into a new row credited to the parent code and moves a percentage
        /// of the amount to it. Nothing is produced when the parent code is null or empty, or when
        /// the percentage is outside the range (0, 100].
        /// </summary>
        private List<EvaluationResult> GenerateParentEvaluationResults(List<EvaluationResult> lstEvaluationResult,
            string dealerParentCode, double dealerParentPercentage)
        {
            var parentEvaluation = new List<EvaluationResult>();

            if (string.IsNullOrEmpty(dealerParentCode) ||
          dealerParentPercentage <= 0 || dealerParentPercentage > 100)
            {
                return parentEvaluation;
            }
            foreach (var item in lstEvaluationResult)
            {
                var parentResultInstance = new EvaluationResult()
                {
                    CreatedAt = item.CreatedAt,
                    CreatedBy = item.CreatedBy,
                    CreationDate = item.CreationDate,
                    CycleTransactionID = item.CycleTransactionID,
                    ElementID = item.ElementID,
                    InstantCommissionRequestID = item.InstantCommissionRequestID,
                    IsPaymentTransfered = item.IsPaymentTransfered,
                    IsLocked = item.IsLocked,
                    MasterDatumID = item.MasterDatumID,
                    ModifiedAt = item.ModifiedAt,
                    OldAmount = item.OldAmount,
                    PayoutTransactionID = item.PayoutTransactionID,
                    SchemaID = item.SchemaID,
                    ReferenceId = item.ReferenceId,
                    StatusID = item.StatusID,
                    UpdateDate = item.UpdateDate,
                    UpdatedBy = item.UpdatedBy,
                    Dealer = dealerParentCode,
                    ModifiedBy = item.ModifiedBy,
                    Status = item.Status,
                    LockExpiration = item.LockExpiration
                };

                // The child row is changed in place. With an Amount of 200 and a percentage of 10,
                // the parent row gets (200 / 100) * 10 = 20 and the child row drops to 180, so the
                // total stays 200.
                parentResultInstance.Amount = (item.Amount / 100) * dealerParentPercentage;
                item.Amount = item.Amount - parentResultInstance.Amount;
                parentEvaluation.Add(parentResultInstance);
            }
            return parentEvaluation;
        }

        /// <summary>
        /// Calculates a single instant event. Only dealers in elegibleDealers that have a criterion
        /// for a schema are passed to that schema's handler. All produced rows are stamped with
        /// instantCommissionRequestID, and the request's Evaluated flag is set before the single
        /// CompleteAsync.
        /// </summary>
        public async Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, List<RequesterDto> elegibleDealers)
        {
            try
            {

                List<Schema> schemas = await unitOfWork.Schemas.GetSchemasInclude(commissionCycleID);
                // The switch narrows the cycle's schemas to the handler types that belong to the
                // event type. For example, Activation keeps InstantActivation and InstantDealer
                // schemas. An event type without a case keeps every schema of the cycle.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.Activation:

                        IEnumerable<Schema> schemasList = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "InstantActivation" || x.CalculationSpecification.SchemaHandlerType == "InstantDealer");
                        schemas = schemasList.ToList();
                        break;
                    case InstantCommissionTypeEnum.HbbOrder:


                        IEnumerable<Schema> schemasListOrder = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "HbbOrderHistory");
                        schemas = schemasListOrder.ToList();


                        break;
                    case InstantCommissionTypeEnum.VipOrder:
                        IEnumerable<Schema> schemasListPayment = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PrepaidHistory");
                        schemas = schemasListPayment.ToList();
                        break;
                    case InstantCommissionTypeEnum.Upgrade:
                        IEnumerable<Schema> schemasListUpgrade = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "UpgradeHistory");
                        schemas = schemasListUpgrade.ToList();
                        break;
                    case InstantCommissionTypeEnum.Postpaid:

                        IEnumerable<Schema> schemasListDealerTarget = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PostpaidHistory");
                        schemas = schemasListDealerTarget.ToList();
                        break;
                    case InstantCommissionTypeEnum.Payment:
                        schemas = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PaymentHistory").ToList();
                        break;
                    case InstantCommissionTypeEnum.DealerTarget:
                        schemas = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "DealerTargetOfRange").ToList();
                        break;
                }

                var commissionSchemaHandlers =
                     await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable == true).ToList());

                List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();


                foreach (var p in commissionSchemaHandlers)
                {

                    // Log start of schema 
                    unitOfWork.Logs .LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Information,
                        p.Name + " has been started.", "");

                    // Cycle channels to get only the valid channel
                    List<RequesterDto> elegibleSchemaDealers = elegibleDealers.FindAll(
                        dealer => dealer.Criterias.Any(
                            criteria => criteria.SchemaCode.Equals(p.ID.ToString())));

                    // A schema with no matching dealer is logged as a warning and skipped without
                    // invoking its handler.
                    if (!elegibleSchemaDealers.Any())
                    {
                        await unitOfWork.Logs.LogToDb("CommissionHandler", LogType.Warning,
                            $"No dealers has Schema:{p.Name},ID:{p.ID} In There criterias, The Schema will skepped", "");
                        continue;
                    }

                    try
                    {
                        // Only InstantSchemaHandler instances produce rows here; other handler
                        // kinds are passed over.
                        if (p is InstantSchemaHandler)
                        {
                            InstantSchemaHandler scheduledSchemaHandlerObj =
                                  (InstantSchemaHandler)p;

                            List<EvaluationResult> lstEvaluationResult =
                               await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, startDate,
                                   endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID,
                                       activationCommissionID, elegibleSchemaDealers);

                            lstEvaluationResults.AddRange(lstEvaluationResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with the non-awaited LogToDbNONAsync and rethrown.
                        // Nothing has been added to the unit of work at this point, so the rows
                        // gathered from earlier schemas are not stored.
                        unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error,
                         "Error In Process Commission ", ex.Message + " " + ex.StackTrace);

                        throw;
                    }
                };

                List<EvaluationResult> evaluationResults = lstEvaluationResults;

                unitOfWork.Logs.LogToDbNONAsync
                    (null, unitOfWork.Logs.SourceName, LogType.Information, $"Context start saving",
                    $"Context saving changes for {evaluationResults.Count().ToString()} started..");

                try
                {
                    foreach (EvaluationResult entityToInsert in evaluationResults)
                    {
                        // Rows that arrive as Cancelled are stored as CancelledPreviously. Every
                        // row is tied to this request before it is added.
                        if (entityToInsert.StatusID == (long)EnumCalculationResultStatus.Cancelled) entityToInsert.StatusID = (long)EnumCalculationResultStatus.CancelledPreviously;
                        entityToInsert.InstantCommissionRequestID = instantCommissionRequestID;
                        await unitOfWork.EvaluationResults.AddAsync(entityToInsert);
                    }

                    // save instatntcommission request
                    var instantCommissionRequest = await unitOfWork.InstantCommissionRequests
                        .instantRequest(instantCommissionRequestID);
                    // Evaluated is true only when at least one row was produced, and it is set
                    // before CompleteAsync runs.
                    instantCommissionRequest.Evaluated = evaluationResults.Count > 0 ? true : false;

                    // save in database
                    await unitOfWork.CompleteAsync();
                }
                catch (Exception ex)
                {
                    // A failure while adding or saving is logged here. Because the rethrow lands
                    // in the outer catch, it is logged a second time there.
                    unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error,
                        "Error In instantRequest ", ex.Message + " " + ex.StackTrace);
                    throw;
                }
            }
            catch (Exception ex)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error,
                      "Global Error Handler" + ex.Message, "");
                throw;
            }
        }

        /// <summary>
        /// Uses the same schema selection as the instant path, but passes the raw data string to
        /// each handler's ProcessInstantCommission. The rows are returned without being added to
        /// the unit of work or saved, and no dealer filtering or logging is done.
        /// </summary>
        public async Task<List<EvaluationResult>> ProcessInstantCommissionTrial(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data)
        {
            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();


            try
            {

                List<Schema> schemas = await unitOfWork.Schemas.GetSchemasInclude(commissionCycleID);
                // This switch differs from the one in ProcessInstantCommission. Order maps to
                // OrderHistory, and event types such as HbbOrder, VipOrder and Postpaid have no
                // case here, so they keep every schema of the cycle.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.Activation:

                        IEnumerable<Schema> schemasList = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "InstantActivation" || x.CalculationSpecification.SchemaHandlerType == "InstantDealer");
                        schemas = schemasList.ToList();
                        break;
                    case InstantCommissionTypeEnum.Order:


                        IEnumerable<Schema> schemasListOrder = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "OrderHistory");
                        schemas = schemasListOrder.ToList();


                        break;
                    case InstantCommissionTypeEnum.Payment:
                        IEnumerable<Schema> schemasListPayment = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PaymentHistory");
                        schemas = schemasListPayment.ToList();
                        break;
                    case InstantCommissionTypeEnum.Upgrade:
                        IEnumerable<Schema> schemasListUpgrade = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "UpgradeHistory");
                        schemas = schemasListUpgrade.ToList();
                        break;
                    case InstantCommissionTypeEnum.DealerTarget:
                        IEnumerable<Schema> schemasListDealerTarget = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "DealerTargetOfRange");
                        schemas = schemasListDealerTarget.ToList();
                        break;
                }

                var commissionSchemaHandlers =
                     await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable == true).ToList());


                foreach (var p in commissionSchemaHandlers)
                {
                    try
                    {
                        if (p is InstantSchemaHandler)
                        {
                            InstantSchemaHandler scheduledSchemaHandlerObj =
                                  (InstantSchemaHandler)p;

                            var lstEvaluationResult =
                              await scheduledSchemaHandlerObj.ProcessInstantCommission(commCycleTransactionID, startDate, endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID, data);

                            lstEvaluationResults.AddRange(lstEvaluationResult);


                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner catch rethrows a new Exception carrying only the message. The
                        // outer catch wraps it again with its prefix, so a handler error reaches
                        // the caller as one Exception whose message is the prefix followed by the
                        // original text.
                        throw new Exception(ex.Message);
                    }
                };
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Calculating Commissoin : " + ex.Message);
            }
            return lstEvaluationResults;
        }

        #region "Lookup from latest commission cycle for instant commission solution"

        /// <summary>
        /// Process the commission for ALL schemas running in the commission cycle based on the event from event to
        /// </summary>
        /// <param name="commissionCycleID">the id of the commission cycle to process</param>
        /// <param name="commCycleTransactionID">an ID to be passed to commission handler</param>
        /// <param name="startDate">the period start date </param>
        /// <param name="endDate">the period end date</param>

        public async Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID)
        {

            // Uses GetScheduledSchemasOR and hands the achieved-event range straight to each
            // InstantSchemaHandler. Unlike the other instant overload, it does no dealer filtering
            // and does not stamp rows with a request id.
            var schemas =
                unitOfWork.Schemas.GetScheduledSchemasOR(commissionCycleID);

            var commissionSchemaHandlers =
                 await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable == true).ToList());


            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();


            foreach (var p in commissionSchemaHandlers)
            {

                // Log start of schema 
                await unitOfWork.Logs.LogToDb(p.Name, LogType.Information,
                    p.Name + " has been started.", p.Name + " has been started.");

                try
                {


                    Stopwatch objSchemaTime = new Stopwatch();
                    objSchemaTime.Start();

                    if (p is InstantSchemaHandler)
                    {
                        InstantSchemaHandler scheduledSchemaHandlerObj =
                            (InstantSchemaHandler)p;

                        var lstEvaluationResult =
                          await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID, unitOfWork);

                        lstEvaluationResults.AddRange(lstEvaluationResult);

                    }
                    objSchemaTime.Stop();
                    await unitOfWork.Logs.LogToDb(p.Name, LogType.Information,
                        $"Total time to complete the schema {p.Name} calculation is {objSchemaTime.ElapsedMilliseconds / 1000} Seconds. ",
                        p.Name + " Commission calculation completed");
                }
                catch (Exception ex)
                {

                    await unitOfWork.Logs.LogToDb(p.Name, ex);

                    throw;

                }
            };
            // The timer starts before the rows are added, so the completion log reports the time
            // for adding and saving together, truncated to whole seconds.
            Stopwatch objSaveContextTimer = new Stopwatch();
            objSaveContextTimer.Start();

            List<EvaluationResult> evaluationResults = lstEvaluationResults.ToList();

            await unitOfWork.Logs.LogToDb
                ("ProcessCommission last context", LogType.Information, $"Context start saving",
                $"Context saving changes for {evaluationResults.Count().ToString()} started..");

            try
            {
                int count = 0;
                foreach (EvaluationResult entityToInsert in evaluationResults)
                {
                    count += 1;
                    // Applies the same Cancelled to CancelledPreviously remap as the other instant
                    // path before each row is added.
                    if (entityToInsert.StatusID == (long)EnumCalculationResultStatus.Cancelled) entityToInsert.StatusID = (long)EnumCalculationResultStatus.CancelledPreviously;
                    await unitOfWork.EvaluationResults.AddAsync(entityToInsert);
                }

                // save in database
                await unitOfWork.CompleteAsync();
            }
            catch (Exception ex)
            {
                // The error is logged under a fixed source name and rethrown. If saving fails, the
                // completion log below is never written.
                await unitOfWork.Logs.LogToDb("ProcessCommission last context", ex);
                throw;
            }
            await unitOfWork.Logs.LogToDb
                ("Save Context completed last context", LogType.Information, $"Context Complete saving"
                , $"Context saving changes completed in {objSaveContextTimer.ElapsedMilliseconds / 1000} seconds.");
        }



        #region Trial 
        private void AddToContext(IUnitOfWork unitOfWork, EvaluationResult entity, int count, bool recreateContext)
        {
            unitOfWork.EvaluationResults.AddAsync(entity);
        }
        #endregion
        #endregion
    }
}
