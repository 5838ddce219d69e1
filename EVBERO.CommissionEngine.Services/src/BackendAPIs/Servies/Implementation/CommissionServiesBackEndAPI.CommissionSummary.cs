/*
 * Builds the summary views for the commission screens from the evaluation results stored through
 * unityOfWork. Each query method first loads evaluation results by its filters. It then collects
 * the referenced ids and fetches the related capture records, schemas, elements or calculator
 * configs in bulk, and joins them in memory. GetAllSchemasPerCommissionCycle returns one row per
 * cycle-transaction schema. GetCommissionSummary returns one row per kept element of a schema, and
 * the two column methods return header names for those grids. The methods here read only through
 * unityOfWork and keep no state of their own, so they can be called in any order.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommissionSchemaView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionSchemaView;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        #region Get
        /// <summary>
        /// Fetch all elements summary using date, element and dealer filters
        /// </summary>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="elementID"></param>
        /// <param name="dealerCode"></param>
        /// <returns></returns>
        public async Task<List<ListCommissionReport>> GetElementSummaryDetails(DateTime dateFrom, DateTime dateTo, long elementID, string dealerCode)
        {
            // Both date bounds are inclusive and the dealer must match exactly. The filter uses
            // CreatedAt, while each report row below takes its Date from CreationDate.
            var elementEvaluations = await unityOfWork.EvaluationResults.ListAllAsync(
                x => x.ElementID == elementID && x.CreatedAt >= dateFrom && x.CreatedAt <= dateTo && x.Dealer == dealerCode);

            // The ids are gathered first so that every referenced capture comes back from a single
            // ListAllAsync call rather than one call per evaluation.
            var capturesIds = elementEvaluations.Select(x => x.CommissionInfOidRef).ToList();

            var element = await unityOfWork.Elements.GetByIdAsync(elementID);
            var commisionOfCaptures = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => capturesIds.Contains(x.ID));

            // Each evaluation becomes one report row, and the constructor gets the capture it
            // references, or null when none was loaded. BillAmount and EarnedCommission both take
            // the evaluation Amount, and NumberActivity is 1 per row. A missing CycleID becomes 0
            // in both CycleId and CycleTransactionId. The capture lookup scans the whole capture
            // list for every row.
            var sumaryElements = elementEvaluations.Select(x => new ListCommissionReport(commisionOfCaptures.FirstOrDefault(capture=>capture.ID==x.CommissionInfOidRef))
            {
                Id = x.ID,
                CycleId = x.CycleID ?? 0,
                Date = x.CreationDate,
                BillAmount = x.Amount,
                ChannelMemberCode = x.Dealer,
                EarnedCommission = x.Amount,
                NumberActivity = 1,
                CycleTransactionId = x.CycleID ?? 0,
                StatusCode = x.StatusID
            })
            .ToList();


            return sumaryElements;
        }

        /// <summary>
        /// Fetch all schemas for a commission cycle with some commission informations, eg: Number of commission and total commission amount.
        /// </summary>
        /// <param name="commissionCycleId"></param>
        /// <param name="schemaIdFilter"></param>
        /// <returns></returns>
        public async Task<List<CommissionSchemaView>> GetAllSchemasPerCommissionCycle(long commissionCycleId, int schemaIdFilter, string dealerCode, bool includeNonAchived)
        {
            var schematas = new List<CommissionSchemaView>();
            var commissionCycleTransactionSchemas = new List<CommissionSchemaView>();
            // A null, empty or whitespace dealer code switches the dealer filter off, so
            // evaluations of every dealer are counted.
            bool isDealerCodeEmpty = string.IsNullOrWhiteSpace(dealerCode);

            // A schemaIdFilter of 0 keeps every schema of the cycle. Any other value is compared
            // with the cycle-transaction schema row ID, not with SchemaID, so a filter of 7 keeps
            // only the row whose ID is 7.
            var transactionSchemas = await unityOfWork.CycleTransactionSchemas.ListAllAsync(x => x.CycleTransactionID == commissionCycleId && (schemaIdFilter == 0 || x.ID == schemaIdFilter));
            var schemasIds = transactionSchemas.Select(x => x.SchemaID).ToList();
            // The schema definitions are fetched once here and looked up per row below for name,
            // validity dates and payment method.
            var schemas = await unityOfWork.Schemas.ListAllAsync(x => schemasIds.Contains(x.ID));

            if (transactionSchemas != null && transactionSchemas.Count > 0)
            {
                // Every evaluation of the cycle is loaded in one call and then split per schema in
                // memory in the loop.
                var cycleEvaluations = await unityOfWork.EvaluationResults.ListAllAsync(evaluation => evaluation.CycleTransactionsId == commissionCycleId);
                if (cycleEvaluations != null && cycleEvaluations.Count > 0)
                {
                    foreach (var cycleSchema in transactionSchemas)
                    {
                        // Matches on the cycle-transaction schema row ID and applies the optional
                        // dealer filter.
                        var schemaEvaluations = cycleEvaluations.Where(x => x.CycleTransactionSchemasId == cycleSchema.ID && (isDealerCodeEmpty || x.Dealer == dealerCode)).ToList();

                        // A schema with no matching evaluations produces no row at all, so it is
                        // absent from the result rather than shown with zero totals.
                        if (schemaEvaluations == null || !schemaEvaluations.Any())
                        { continue; }
                        
                        var schemaAmount = schemaEvaluations.Sum(x => x.Amount);
                        // The distinct status ids decide the Status text below, which is why at
                        // least one evaluation must exist at this point.
                        var schemaStatus = schemaEvaluations.Select(x => x.StatusID).Distinct().ToList();
                        var refSchema = schemas.Where(x => x.ID.Equals(cycleSchema.SchemaID)).FirstOrDefault();

                        // Status is Partial when the evaluations carry more than one distinct
                        // status; otherwise it is the StatusEnum name of the single status, so
                        // {2,2} gives the name of 2 while {2,4} gives Partial. Total is formatted
                        // to three decimals, so a sum of 12.5 becomes "12.500". NumberOfMerchants
                        // counts distinct dealers. PaymentMethod falls back to 1 when the schema
                        // is missing or has no value. Vat and ChildVat sum only the non-null
                        // values before RoundDouble.
                        commissionCycleTransactionSchemas.Add(new CommissionSchemaView()
                        {
                            CommissionCycleTransactionId = cycleSchema.ID,
                            SchemaId = cycleSchema.SchemaID,
                            CycleTransactionId = cycleSchema.CycleTransactionID ?? 0,
                            Name = refSchema != null ? refSchema.Name : "",
                            NumberOfMerchants = schemaEvaluations.Select(evaluation => evaluation.Dealer).Distinct().Count(),
                            Status = schemaStatus.Count > 1 ? StatusEnum.Partial.ToString() : ((StatusEnum)schemaStatus.First()).ToString(),
                            Total = string.Format("{0:0.000}", schemaAmount),
                            BasedOn = "",
                            ApplicableFrom = refSchema?.ApplicableFrom,
                            ApplicableTo = refSchema?.ApplicableTo,
                            PaymentMethod = (refSchema?.PaymentMethod == null) ? 1 : refSchema.PaymentMethod.Value,
                            Vat = RoundDouble(schemaEvaluations.Where(x => x.ParentVat != null).ToList().Sum(x => x.ParentVat.Value)),
                            ChildVat = RoundDouble(schemaEvaluations.Where(x => x.ChildVat != null).ToList().Sum(x => x.ChildVat.Value)),
                            Summaries = new List<CommissionSumary>()
                        });
                    }
                }
            }
            // The list is empty when the cycle has no matching schemas, no evaluations, or no
            // evaluations for the dealer.
            return commissionCycleTransactionSchemas;
        }

        /// <summary>
        /// Fetch commission summary Details.
        /// Including total commission and total number of commission for each element included in the schema.
        /// </summary>
        /// <param name="schemaId"></param>
        /// <param name="columnsCount"></param>
        /// <param name="commissionCycleTransactionId"></param>
        /// <returns></returns>
        public async Task<List<CommissionSumary>> GetCommissionSummary(long? schemaId, long columnsCount, long commissionCycleTransactionId, string dealerCode, bool includeNonAchived, bool isElemantID = false)
        {
            var results = new List<CommissionSumary>();
            var detailsRecords = new List<CommissionDetails>();
            // Only the length of this array, four, is read: it sizes the placeholder ColumnValues
            // of a row that gets no evaluations.
            var summaryAttribute = new[]
            {
                new {Name = "NumberOfCommission", Type = StatisticsEnum.TotalCount},
                new {Name = "Attribute 2", Type = StatisticsEnum.Sum},
                new {Name = "Attribute 1", Type = StatisticsEnum.Count},
                new {Name = "Attribute 1", Type = StatisticsEnum.Average}
            };

            // Only non-hidden elements of the schema are considered; they are ordered by Ordinal
            // further down.
            var elements = await unityOfWork.Elements.ListAllAsync(x => x.SchemaId == schemaId && x.IsHidden == false);

            // With isElemantID set, calculator elements are removed, so the result holds no
            // achieved rows.
            if (isElemantID) { elements = elements.Where(x => x.ElementTypeID != (int)ElementTypeEnum.Calculator).ToList(); }

            // The configs of every remaining element are fetched in one call and matched per
            // element inside the loop through CalculatorConfigOidRef.
            var cycleElConfigs = await unityOfWork.CalculatorConfig.ListAllAsync(config => elements.Select(el => el.CalculatorConfigOidRef).Contains(config.ID));
            // The commissionCycleTransactionId parameter is compared with
            // CycleTransactionSchemasId, so it identifies a cycle-transaction schema row. A blank
            // dealer code keeps every dealer.
            var cycleEvaluations = await unityOfWork.EvaluationResults.ListAllAsync(evaluation => evaluation.CycleTransactionSchemasId == commissionCycleTransactionId && (string.IsNullOrWhiteSpace(dealerCode) || evaluation.Dealer == dealerCode));

            long elementId = 0;

            if (!includeNonAchived && elements != null && elements.Count>0) 
            {
                elementId =elements.Where(x=>x.ElementTypeID== (int)ElementTypeEnum.Calculator).Select(x=>x.ID).FirstOrDefault();
            }

            // Distinct capture ids let every referenced capture load once. The captures are only
            // used to build Details in includeNonAchived mode.
            var captureIds = cycleEvaluations.Select(x => x.CommissionInfOidRef).Distinct().ToList();
            var captureCommissions = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => captureIds.Contains(x.ID));
            // Every info type is loaded so that each detail can resolve its EventType description
            // in memory.
            var infoTypes = await unityOfWork.CommissionInfoTypes.ListAllAsync();
            // The ordering is deferred. The loop reads it by position through Count() and
            // ElementAt, which enumerate the sorted sequence again on each call.
            var orderedElements = elements.OrderBy(p => p.Ordinal);

            for (int el = 0; el < orderedElements.Count(); el++)
            {
                var element = orderedElements.ElementAt(el);
                // This is null when the element has no config reference or its config was not
                // loaded. Both outcomes leave Calculator null below.
                var cycleElConfig = cycleElConfigs.Where(config => element.CalculatorConfigOidRef.Equals(config.ID)).FirstOrDefault();
                var isElAchived = element.ElementTypeID == (int)ElementTypeEnum.Calculator;

                // Rows are produced only for calculator elements and for elements with a blank
                // Value. Every other element is skipped, so the result follows Ordinal order among
                // the kept elements only.
                if (isElAchived || string.IsNullOrWhiteSpace(element.Value))
                {
                    // These defaults stay in place for an element without evaluations: empty
                    // arrays, ConfigId 0, a null Calculator, and four null column slots.
                    var tempSummary = new CommissionSumary(2)
                    {
                        ElementId = element.ID,
                        Name = element.Name,
                        IsAchived = isElAchived,
                        ConfigId = 0,
                        Calculator = null,
                        ColumnValues = new object[summaryAttribute.Length],
                        Details = new CommissionDetails[0],
                        CommissionInfoCapture = new CommissionInfoCapture[0],
                        Events_Records = new Events_Records[0],
                        EvaluationResults = new EvaluationResult[0],
                        Calculator_Configuration = new EVBERO.CommissionEngine.Core.Domain.Data.Calculator_Configuration()
                    };
                    // When includeNonAchived is true, only evaluations with a non-blank PluginType
                    // count; otherwise every evaluation of the element counts.
                    var elementEvaluations = cycleEvaluations.Where(evaluation => element.ID.Equals(evaluation.ElementID) && (!includeNonAchived || !string.IsNullOrWhiteSpace(evaluation.PluginType))).ToList();

                    if (elementEvaluations != null && elementEvaluations.Count > 0)
                    {
                        // The columns shrink to two slots: whether the element is not a
                        // calculator, and a count. For a calculator element every evaluation
                        // counts; otherwise evaluations in CalculatorApplied status are left out.
                        // For example, 5 evaluations with 2 of them CalculatorApplied give {true,
                        // 3} for a plain element and {false, 5} for a calculator element.
                        tempSummary.ColumnValues = new object[2] { !isElAchived, elementEvaluations.Where(x => x.StatusID != (int)StatusEnum.CalculatorApplied || isElAchived).Count() };
                        tempSummary.EvaluationResults = elementEvaluations.ToArray();
                            
                        // Details are built only in includeNonAchived mode; otherwise the empty
                        // array set above remains.
                        if (includeNonAchived)
                        {
                            // This is an inner join, so an evaluation whose capture was not loaded
                            // yields no detail. Dealer, status and EarnedCommission come from the
                            // evaluation, while ids, plan, account attributes and Amount come from
                            // the capture. StatusDescription is the enum name when StatusEnum
                            // defines the id, else the bare number. EventType is null when the
                            // info type is not found.
                            tempSummary.Details = elementEvaluations
                                .Join(captureCommissions, e => e.CommissionInfOidRef, x => x.ID, (e, x) => new CommissionDetails
                                {
                                    ChannelMemberCode = e.Dealer,
                                    ID = x.ID,
                                    EventOrRecordOid = x.ID,
                                    EvaluationOidRef = e.ID,
                                    ElementOidRef = e.ElementID,
                                    EventOrRecordIdentifier = x.RecordId,
                                    BillingId = x.BillNo,
                                    ContractualActionId = x.ContractId,
                                    StatusOidRef = e.StatusID,
                                    StatusDescription = Enum.IsDefined(typeof(StatusEnum), (int)e.StatusID) ? ((StatusEnum)e.StatusID).ToString() : e.StatusID.ToString(),
                                    Event_RecordOidRef = x.Event_RecordOidRef,
                                    Amount = x.Amount,
                                    Attribute1 = x.FDN_MSISDN,
                                    Attribute2 = x.PlanName,
                                    Attribute3 = x.PlanCode,
                                    Attribute4 = x.AccountId,
                                    Attribute5 = x.OldPlanName,
                                    Attribute6 = x.SubscriptionType,
                                    CreationDate = e.CreationDate,
                                    StatusCode = e.StatusID,
                                    ChannelMemberTitle = e.Dealer,
                                    CycleTransactionName = Convert.ToString(e.CycleTransactionsId),
                                    EarnedCommission = e.Amount,
                                    EventType = infoTypes.FirstOrDefault(t => t.ID == x.CommissionInfoTypesRef)?.Description
                                }).ToArray();
                            // Row numbers start at 1 in join order and are assigned before
                            // grouping, so each grouped row keeps the number of its first member.
                            for (int row = 0; row < tempSummary.Details.Length; row++) { tempSummary.Details[row].RowNumber = row + 1; }

                            // Details are grouped on Attribute1, which holds the capture's
                            // FDN_MSISDN. Groups keep the order in which each key first appears,
                            // and null values form one group of their own.
                            var collection = tempSummary.Details.Select(x => x).GroupBy(x => x.Attribute1).ToList();
                            var grouped = new List<CommissionDetails>();
                            foreach (var items in collection)
                            {
                                var first = items.FirstOrDefault();
                                var sum = items.Sum(x => x.EarnedCommission);

                                // The grouped row copies every field from the first detail and
                                // replaces EarnedCommission with the group total, while Amount
                                // stays the first capture's Amount. For example, two details
                                // sharing Attribute1 with earnings 1.5 and 2.0 become one row
                                // earning 3.5 that carries the first detail's RowNumber.
                                grouped.Add(new CommissionDetails()
                                {
                                    ChannelMemberCode = first.ChannelMemberCode,
                                    ID = first.ID,
                                    EventOrRecordOid = first.EventOrRecordOid,
                                    EvaluationOidRef = first.EvaluationOidRef,
                                    Data_In = first.Data_In,
                                    ElementOidRef = first.ElementOidRef,
                                    Data_Out = first.Data_Out,
                                    Error_Out = first.Error_Out,
                                    EventOrRecordIdentifier = first.EventOrRecordIdentifier,
                                    BillingId = first.BillingId,
                                    ContractualActionId = first.ContractualActionId,
                                    Plugin_Trace_Out = first.Plugin_Trace_Out,
                                    StatusOidRef = first.StatusOidRef,
                                    StatusDescription = first.StatusDescription,
                                    Event_RecordOidRef = first.Event_RecordOidRef,
                                    RowNumber = first.RowNumber,
                                    Amount = first.Amount,
                                    Attribute1 = first.Attribute1,
                                    Attribute2 = first.Attribute2,
                                    Attribute3 = first.Attribute3,
                                    Attribute4 = first.Attribute4,
                                    Attribute5 = first.Attribute5,
                                    Attribute6 = first.Attribute6,
                                    CreationDate = first.CreationDate,
                                    StatusCode = first.StatusCode,
                                    ChannelMemberTitle = first.ChannelMemberTitle,
                                    CycleTransactionName = first.CycleTransactionName,
                                    EarnedCommission = sum,
                                    EventType = first.EventType
                                });
                            }

                            tempSummary.Details = grouped.ToArray();
                        }

                        // Config fields are set only on this path, so an element without
                        // evaluations keeps ConfigId 0 and a null Calculator even when it has a
                        // config.
                        tempSummary.CommissionInfoCapture = new CommissionInfoCapture[0];
                        tempSummary.Events_Records = new Events_Records[0];
                        // A missing config reference is stored as 0.
                        tempSummary.ConfigId = element.CalculatorConfigOidRef ?? 0;
                        tempSummary.Calculator = cycleElConfig?.Name;
                        tempSummary.Calculator_Configuration = cycleElConfig;
                    }

                    // Every kept element yields one row, whether or not it had evaluations.
                    results.Add(tempSummary);
                }
            }

            return results;
        }

        /// <summary>
        /// Fetch commission summary columns.
        /// </summary>
        /// <param name="schemaId"></param>
        /// <returns></returns>
        public async Task<ElementView> GetCommissionSummaryColumns(long schemaId, bool includeNonAchived)
        {
            var element = new ElementView();
            var colNames = new List<string>();
            var schema = await unityOfWork.Schemas.GetSchemaIncludeSchemaHandlerType(schemaId);
            // Code and Status are always the two leading columns.
            colNames.Add("Code");
            colNames.Add("Status");
            // Per-element total columns are added only when includeNonAchived is false. Each is
            // the element name followed directly by "Total" with no space, in Ordinal order, so an
            // element named Bonus gives "BonusTotal".
            if (!includeNonAchived) {
                var resultElements = await unityOfWork.Elements.ListAllAsync(p => p.SchemaId == schemaId && p.IsHidden == false);
                var result = resultElements.OrderBy(p => p.Ordinal).Select(x => x.Name + "Total").ToList();
                colNames.AddRange(result);
            }

            element.Name = colNames.ToArray();

            return element;
        }

        /// <summary>
        /// Returns "Account No" followed by the name of every non-hidden element of the schema in
        /// Ordinal order, whatever the element type.
        /// </summary>
        public async Task<ElementView> GetCommissionSummaryDetailsColumns(long schemaId)
        {
            var element = new ElementView();
            var colNames = new List<string>();

            colNames.Add("Account No");

            var resultElements = await unityOfWork.Elements.ListAllAsync(p => p.SchemaId == schemaId && p.IsHidden == false);

            var result = resultElements.OrderBy(p => p.Ordinal).Select(x => x.Name).ToList();

            colNames.AddRange(result);

            element.Name = colNames.ToArray();

            return element;
        }
        #endregion
    }
}
