/*
 * Runs a commission cycle's schemas and stores the evaluation results they produce through one
 * shared unit of work. Each run loads the cycle's schemas, keeps the applicable ones and turns
 * them into schema handlers through Converters. Only handlers of the kind that run expects compute
 * results. The results are stamped, added to the unit of work and committed once with
 * CompleteAsync. Scheduled runs limit each schema to channels whose criteria name it and give part
 * of each channel's amount to an eligible parent. Instant runs choose schemas by handler type for
 * the requested instant commission type. The trial run computes results the same way but returns
 * them unsaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.Utilities;
using Newtonsoft.Json;
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation
{
    /// <class name="CommissionHandler">
    /// <summary>
    /// CommissionHandler
    /// </summary>
    /// </class>
    public class CommissionHandler : Interfaces.ICommissionHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommissionHandler"/> class
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="unitOfWork">unitOfWork</param>
        /// <param name="Converters">Converters</param>
        public CommissionHandler(ILogger logger, IUnitOfWork unitOfWork, Converters Converters)
        {
            // The same unitOfWork instance is used by every method here and is also passed into
            // the schema handlers, so their reads and this class's adds share one context until
            // CompleteAsync.
            this.logger = logger;
            this.unitOfWork = unitOfWork;

            this.converters = Converters;
        }
        /// <summary>
        /// unit of work
        /// </summary>
        private IUnitOfWork unitOfWork { get; }


        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Turns Schema entities into schema handler objects; every run depends on it before any
        /// calculation starts.
        /// </summary>
        private readonly Converters converters;
        /// <summary>
        /// Scheduled run. For each applicable schema it picks the channels tied to it, lets a
        /// ScheduledSchemaHandler compute results and splits parent shares. It then saves every
        /// result in one commit.
        /// </summary>
        public async Task ProcessCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, List<RequesterDto> validChannels)
        {
            // Loaded up front because its ChannelMemberSalesType and ChannelMemberType are copied
            // onto every result in the save loop below.
            Cycle cycle = unitOfWork.Cycles.GetById(commissionCycleID);
            var schemas = unitOfWork.Schemas.GetScheduledSchemas(commissionCycleID);
            var commissionSchemaHandlers = await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable).ToList());
            // lstEvaluationResult holds the current schema's results, while lstEvaluationResults
            // gathers the results of all schemas for the final save.
            var lstEvaluationResult = new List<EvaluationResult>();

            var lstEvaluationResults = new List<EvaluationResult>();
            foreach (var schema in commissionSchemaHandlers)
            {
                await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"{schema.Name} has been started.", $"{schema.Name} has been started.");
                List<RequesterDto> validChannelsForSchemas = new List<RequesterDto>();
                var channelsCodes = validChannels.Select(x => x.Code);
                await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"{schema.Name} Evaluating results for channelMembers : ", $"{schema.Name} Evaluating results for channelMembers : " + string.Join(",", channelsCodes) + $" has been started.");

                foreach (var cahnnelM in validChannels)
                {
                    var criteriaSchemaCodes = cahnnelM.Criterias.Select(x => x.SchemaCode);
                    await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"{schema.Name} Evaluating results for channelMembers : ", $"{cahnnelM.Name}" + $" Evaluating results for channelMembers criteia : " + string.Join(",", criteriaSchemaCodes) + $" has been started.");

                    // Matching is a string compare against schema.ID.ToString(): a schema with ID
                    // 7 matches a criterion whose SchemaCode is "7" but not "07".
                    var criteria = cahnnelM.Criterias.FindAll(x => x.SchemaCode == schema.ID.ToString());
                    if (criteria.Any())
                    {
                        validChannelsForSchemas.Add(cahnnelM);
                    }
                }
                // A schema that no channel references is logged as a warning and skipped, so its
                // handler is never called.
                if (!validChannelsForSchemas.Any())
                {
                    await unitOfWork.Logs.LogToDb("Skip RunCommissionCaculation Schema", LogType.Warning, "No Channels returned that have Schema " + schema.Name, "");
                    continue;

                }

                try
                {
                    // The schema's own ApplicableFrom and ApplicableTo replace the passed window
                    // bound by bound; a schema with only ApplicableFrom set still ends at endDate.
                    var schemaStartDate = schema.ApplicableFrom.HasValue ? schema.ApplicableFrom.GetValueOrDefault() : startDate;
                    var schemaEndDate = schema.ApplicableTo.HasValue ? schema.ApplicableTo.GetValueOrDefault() : endDate;
                    System.Diagnostics.Stopwatch objSchemaTime = new System.Diagnostics.Stopwatch();
                    objSchemaTime.Start();

                    if (schema is ScheduledSchemaHandler scheduledSchemaHandlerObj)
                    {

                        // The handler sees only the channels filtered for this schema, not the
                        // full validChannels list.
                        lstEvaluationResult = await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, schemaStartDate, schemaEndDate, unitOfWork, validChannelsForSchemas);

                        foreach (var channelM in validChannelsForSchemas)
                        {
                            // A channel's own results are those whose Dealer equals the channel
                            // Code.
                            var channelEvaluation = lstEvaluationResult.FindAll(x => x.Dealer == channelM.Code);

                            // Channels without a parent, or whose parent is not eligible, keep
                            // their full amounts.
                            if (channelM.Parent == null || !channelM.Parent.IsEligibleForCommission)
                            {
                                continue;
                            }
                            // criteria cannot be empty here, because the channel was added above
                            // only when a criterion matched this schema; the first match supplies
                            // the percentage.
                            List<CommissionCriteria> criteria = channelM.Criterias.FindAll(x => x.SchemaCode == schema.ID.ToString());
                            var parentEvaluation = GenerateParentEvaluationResults(channelEvaluation, channelM.Parent.Code, criteria.First().CommissionParentPercentage);
                            // Parent results join the same list and are saved with the children;
                            // the children's amounts were already reduced in place by
                            // GenerateParentEvaluationResults.
                            lstEvaluationResult.AddRange(parentEvaluation);
                        }
                    }
                    objSchemaTime.Stop();
                    lstEvaluationResults.AddRange(lstEvaluationResult);
                    // ElapsedMilliseconds / 1000 is integer division, so 2500 ms is logged as 2
                    // seconds.
                    await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"Total time to complete the schema {schema.Name} calculation is {objSchemaTime.ElapsedMilliseconds / 1000} Seconds. ", schema.Name + " Commission calculation completed");

                }
                catch (Exception ex)
                {

                    // The error is logged and rethrown, which ends the run before later schemas
                    // and before the save step below.
                    await unitOfWork.Logs.LogToDb(schema.Name, ex);
                    throw;
                }
            }

            //save Result
            Stopwatch objSaveContextTimer = new Stopwatch();
            objSaveContextTimer.Start();
            var evaluationResults = lstEvaluationResults.ToList();
            await unitOfWork.Logs.LogToDb("ProcessCommission last context", LogType.Information, "Context start saving", $"Context saving changes for {evaluationResults.Count().ToString()} started..");
            try
            {
 
                int count = 0;
                foreach (var entityToInsert in evaluationResults)
                {
                    ++count;

                    // Every result, parent shares included, takes the cycle's member sales type
                    // and member type.
                    entityToInsert.ChannelMemberSalesType = cycle.ChannelMemberSalesType;
                    entityToInsert.ChannelMemberType = cycle.ChannelMemberType;

                    await unitOfWork.EvaluationResults.AddAsync(entityToInsert);
                }
                // One CompleteAsync commits all added results together; a failure is caught below,
                // its stack trace logged as an error and the exception rethrown.
                await unitOfWork.CompleteAsync();

            }
            catch (Exception ex)
            {
                await unitOfWork.Logs.LogToDb("Save Context completed last context", LogType.Error, ex.StackTrace, "");
                throw;
            }
            // The save timer is never stopped, so this logs the time elapsed up to this line,
            // truncated to whole seconds.
            await unitOfWork.Logs.LogToDb("Save Context completed last context", LogType.Information, "Context Complete saving", $"Context saving changes completed in {objSaveContextTimer.ElapsedMilliseconds / 1000} seconds.");
        }

        /// <summary>
        /// Instant run for one request. It narrows the cycle's schemas to those matching
        /// instantCommissionType and runs each InstantSchemaHandler with the dealer details. It
        /// then saves the results and marks the request as evaluated in the same commit.
        /// </summary>
        public async Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType)
        {
            try
            {

                // The filter below reads CalculationSpecification.SchemaHandlerType on every
                // schema, so each schema needs its CalculationSpecification present.
                List<Schema> schemas = await unitOfWork.Schemas.GetSchemasInclude(commissionCycleID);

                // Maps the request type to handler type names; InstantSchema accepts two names. An
                // enum value with no case here leaves the list unfiltered.
                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.InstantSchema:
                        var schemasList = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "InstantActivation" || x.CalculationSpecification.SchemaHandlerType == "InstantDealer");
                        schemas = schemasList.ToList();
                        break;
                    case InstantCommissionTypeEnum.OrderHistory:
                        var schemasListOrder = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "OrderHistory");
                        schemas = schemasListOrder.ToList();
                        break;
                    case InstantCommissionTypeEnum.PaymentHistory:
                        var schemasListPayment = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PaymentHistory");
                        schemas = schemasListPayment.ToList();
                        break;
                    case InstantCommissionTypeEnum.UpgradeHistory:
                        var schemasListUpgrade = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "UpgradeHistory");
                        schemas = schemasListUpgrade.ToList();
                        break;
                    case InstantCommissionTypeEnum.TransferToDealer:
                        var schemasListDealerTarget = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "DealerTargetOfRange");
                        schemas = schemasListDealerTarget.ToList();
                        break;
                }


                var commissionSchemaHandlers = await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable).ToList());
                var lstEvaluationResults = new List<EvaluationResult>();
                foreach (var schema in commissionSchemaHandlers)
                {

                    unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Information, $"{schema.Name} has been started.", "");

                    try
                    {
                        DateTime pluginCallStartDate = DateTime.Now;


                        // Only InstantSchemaHandler instances compute anything; a handler of any
                        // other kind adds no results.
                        if (schema is InstantSchemaHandler scheduledSchemaHandlerObj)
                        {
                            // Parent code and percentage go into the handler here, whereas the
                            // scheduled run splits parent shares in this class.
                            var lstEvaluationResult = await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, startDate, endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID, activationCommissionID, dealerParentCode, dealerParentPercentage);
                            lstEvaluationResults.AddRange(lstEvaluationResult);
                        }
                        TimeSpan pluginCallTotalDate = DateTime.Now - pluginCallStartDate;
                        // TotalSeconds is cast to int and Milliseconds is only the millisecond
                        // part, so a 2.5 second call logs S:2 MS:500.
                        await unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName}", LogType.Warning, $"Log Time Performance pluginCallTotalDate S:{(int)pluginCallTotalDate.TotalSeconds} MS: {pluginCallTotalDate.Milliseconds}", "");

                    }
                    catch (Exception ex)
                    {

                        // Logged here and rethrown; the outer catch then logs the same failure
                        // again as a global error.
                        unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error, $"Error In Process Commission ", ex.Message + " " + ex.StackTrace);
                        throw;
                    }
                }
                //save Result
                var evaluationResults = lstEvaluationResults;
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Information, "Context start saving", $"Context saving changes for {evaluationResults.Count().ToString()} started..");


                try
                {
                    foreach (var entityToInsert in evaluationResults)
                    {

                        //Evaluation result statusID for instant transfer commission
                        if (entityToInsert.StatusID == 2)
                            entityToInsert.StatusID = 4;

                        // Each saved result is tied to the request that triggered it.
                        entityToInsert.InstantCommissionRequestID = instantCommissionRequestID;


                        // The hierarchy type overrides ChannelMemberType only when it is
                        // non-empty; otherwise the value set by the handler stays.
                        if (!string.IsNullOrEmpty(dealerHierarchyType))
                        {
                            entityToInsert.ChannelMemberType = dealerHierarchyType;
                        }

                        await unitOfWork.EvaluationResults.AddAsync(entityToInsert);


                    }
                    var instantCommissionRequest = await unitOfWork.InstantCommissionRequests.instantRequest(instantCommissionRequestID);
                    // Evaluated is true only when at least one result was produced, and it is
                    // committed by the same CompleteAsync as the results.
                    instantCommissionRequest.Evaluated = (evaluationResults.Count > 0);
                    await unitOfWork.CompleteAsync();

                }
                catch (Exception ex)
                {
                    unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error, $"Error In instantRequest ", ex.Message + " " + ex.StackTrace);

                    throw;
                }
            }
            catch (Exception e)
            {

                // Catches failures from schema loading, filtering, conversion and the inner blocks
                // alike, logs the message and rethrows.
                unitOfWork.Logs.LogToDbNONAsync(null, unitOfWork.Logs.SourceName, LogType.Error, $"Global Error Handler" + e.Message, "");
                throw;
            }

        }


        #region API
        /// <summary>
        /// Builds one result for the parent per child result and moves the parent's share out of
        /// the child's amount in place, so callers must save both lists.
        /// </summary>
        private List<EvaluationResult> GenerateParentEvaluationResults(List<EvaluationResult> lstEvaluationResult, string dealerParentCode, double dealerParentPercentage)
        {

            List<EvaluationResult> parentEvaluationResults = new List<EvaluationResult>();

            // An empty parent code or a percentage outside the range above 0 and up to 100 yields
            // an empty list and leaves child amounts unchanged; 100 gives the parent the whole
            // amount.
            if (string.IsNullOrEmpty(dealerParentCode) || dealerParentPercentage <= 0 || dealerParentPercentage > 100)
            {
                //Not eligble for comissionCalculation
                return parentEvaluationResults;
            }

            foreach (var item in lstEvaluationResult)
            {
                // Copies the child's fields except Dealer, which becomes the parent, and Amount,
                // set below; member types are not copied here and are stamped later in the save
                // loop.
                EvaluationResult parentevaluationResult = new EvaluationResult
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

                // For a child amount of 200 at 10 percent, the parent receives 200 / 100 * 10 =
                // 20.
                parentevaluationResult.Amount = (item.Amount / 100) * dealerParentPercentage;
                // The child keeps the remainder, 200 - 20 = 180, so the two amounts still add up
                // to the original.
                item.Amount = item.Amount - parentevaluationResult.Amount;

                parentEvaluationResults.Add(parentevaluationResult);
            }

            return parentEvaluationResults;
        }
        #endregion


        /// <summary>
        /// Trial run: it filters and computes like the instant run but adds nothing to the unit of
        /// work here and returns the results to the caller.
        /// </summary>
        public async Task<List<EvaluationResult>> ProcessInstantCommissionTrial(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data)
        {
            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();
            try
            {

                List<Schema> schemas = await unitOfWork.Schemas.GetSchemasInclude(commissionCycleID);

                switch (instantCommissionType)
                {
                    case InstantCommissionTypeEnum.InstantSchema:
                        var schemasList = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "InstantActivation" || x.CalculationSpecification.SchemaHandlerType == "InstantDealer");
                        schemas = schemasList.ToList();
                        break;
                    case InstantCommissionTypeEnum.OrderHistory:
                        var schemasListOrder = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "OrderHistory");
                        schemas = schemasListOrder.ToList();
                        break;
                    case InstantCommissionTypeEnum.PaymentHistory:
                        var schemasListPayment = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "PaymentHistory");
                        schemas = schemasListPayment.ToList();
                        break;
                    case InstantCommissionTypeEnum.UpgradeHistory:
                        var schemasListUpgrade = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "UpgradeHistory");
                        schemas = schemasListUpgrade.ToList();
                        break;
                    case InstantCommissionTypeEnum.TransferToDealer:
                        var schemasListDealerTarget = schemas.Where(x => x.CalculationSpecification.SchemaHandlerType == "DealerTargetOfRange");
                        schemas = schemasListDealerTarget.ToList();
                        break;
                }

                var commissionSchemaHandlers = await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable).ToList());

                foreach (var schema in commissionSchemaHandlers)
                {
                    try
                    {

                        if (schema is InstantSchemaHandler scheduledSchemaHandlerObj)
                        {
                            // Calls the handler's ProcessInstantCommission with the data string
                            // instead of its ProcessCommission.
                            var lstEvaluationResult = await scheduledSchemaHandlerObj.ProcessInstantCommission(commCycleTransactionID, startDate, endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID, data);
                            lstEvaluationResults.AddRange(lstEvaluationResult);
                        }
                    }
                    catch (Exception ex)
                    {

                        // Rewraps the error with only its message, so the original exception type
                        // and stack trace do not reach the caller.
                        throw new Exception(ex.Message);

                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure leaves with this prefix, so an inner handler error arrives as
                // "Error While Calculating Commissoin : " followed by its message.
                throw new Exception("Error While Calculating Commissoin : " + ex.Message);
            }
            return lstEvaluationResults;
        }


        /// <summary>
        /// Instant run over a range of achieved event types. It runs each InstantSchemaHandler with
        /// that range and saves the results in one commit. It does not set request IDs or member
        /// types.
        /// </summary>
        public async Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID)
        {
            // Uses GetScheduledSchemasOR rather than the GetScheduledSchemas call of the scheduled
            // run.
            var schemas = unitOfWork.Schemas.GetScheduledSchemasOR(commissionCycleID);
            var commissionSchemaHandlers = await converters.ConvertToCommissionSchemaHandlers(schemas.Where(p => p.IsApplicable).ToList());

            var lstEvaluationResults = new List<EvaluationResult>();
            foreach (var schema in commissionSchemaHandlers)
            {

                await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"{schema.Name} has been started.", $"{schema.Name} has been started.");
                try
                {
                    System.Diagnostics.Stopwatch objSchemaTime = new System.Diagnostics.Stopwatch();
                    objSchemaTime.Start();

                    if (schema is InstantSchemaHandler scheduledSchemaHandlerObj)
                    {
                        // The handler receives the from and to event type IDs in place of dealer
                        // details.
                        var lstEvaluationResult = await scheduledSchemaHandlerObj.ProcessCommission(commCycleTransactionID, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID, unitOfWork);
                        lstEvaluationResults.AddRange(lstEvaluationResult);
                    }
                    objSchemaTime.Stop();
                    await unitOfWork.Logs.LogToDb(schema.Name, LogType.Information, $"Total time to complete the schema {schema.Name} calculation is {objSchemaTime.ElapsedMilliseconds / 1000} Seconds. ", schema.Name + " Commission calculation completed");

                }
                catch (Exception ex)
                {

                    await unitOfWork.Logs.LogToDb(schema.Name, ex);
                    throw;
                }
            }

            //save Result
            Stopwatch objSaveContextTimer = new Stopwatch();
            objSaveContextTimer.Start();
            var evaluationResults = lstEvaluationResults.ToList();
            await unitOfWork.Logs.LogToDb("ProcessCommission last context", LogType.Information, "Context start saving", $"Context saving changes for {evaluationResults.Count().ToString()} started..");
            try
            {

                int count = 0;
                foreach (var entityToInsert in evaluationResults)
                {
                    ++count;
                    //This calculation is used to shift evaluation results to pending status
                    if (entityToInsert.StatusID == 2)
                    {
                        entityToInsert.StatusID = 4;
                    }
                    // No InstantCommissionRequestID or member type is stamped here; results are
                    // stored as the handler built them, apart from the status shift.
                    await unitOfWork.EvaluationResults.AddAsync(entityToInsert);
                }
                await unitOfWork.CompleteAsync();
            }
            catch (Exception)
            {
                // Rethrown without logging, unlike the scheduled run's save failure.
                throw;
            }
            await unitOfWork.Logs.LogToDb("Save Context completed last context", LogType.Information, "Context Complete saving", $"Context saving changes completed in {objSaveContextTimer.ElapsedMilliseconds / 1000} seconds.");


        }

        /// <summary>
        /// Passes the entity to the evaluation result repository of the given unit of work; count
        /// and recreateContext take no part, and the returned task is not awaited.
        /// </summary>
        private void AddToContext(IUnitOfWork unitOfWork, EvaluationResult entity, int count, bool recreateContext)
        {
            unitOfWork.EvaluationResults.AddAsync(entity);
        }
    }
}
