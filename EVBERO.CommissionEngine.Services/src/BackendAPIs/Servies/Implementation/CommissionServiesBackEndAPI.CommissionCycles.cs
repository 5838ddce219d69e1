/*
 * Builds a commission report tree from evaluation results in a date range: cycle transaction, then
 * schema, then channel member, then element. Evaluation results are read once and narrowed in
 * memory by approval status and schema. When any dealer filter is set, they are also narrowed to
 * the dealer codes returned by the LopkupsIntegration call. The related cycle transactions,
 * transaction schemas, cycles, schemas, elements, info types and payouts are then loaded in
 * batches by the distinct ids those evaluations carry. Nested loops group the evaluations level by
 * level, and amounts and VAT totals roll up from elements to members, schemas and cycle
 * transactions.
 */
#region Using Directives

using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using CommissionCycleView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView;
using CommissionSchemaView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionSchemaView;

#endregion Using Directives

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{

    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        /// <summary>
        /// Zero for approvalStatus, schemaIdFilter, regionId or segmentId means no filter on that
        /// field, and "0" for area means no area filter. The result holds one view per cycle
        /// transaction that has at least one matching evaluation.
        /// </summary>
        public async Task<List<CommissionCycleView>> GetCommissionCycles(DateTime dateFrom, DateTime dateTo, int approvalStatus, int schemaIdFilter, string dealerCode, string distributor, string area, int regionId, int segmentId)
        {
            var commissionCycles = new List<CommissionCycleView>();

            // Moves dateTo to the last millisecond of its day, so a midnight value of 00:00:00
            // becomes 23:59:59.999 and the whole final day is included.
            dateTo = dateTo.AddDays(1).AddMilliseconds(-1);
            // A non-blank dealer code or distributor, an area other than "0", or a positive region
            // or segment turns the dealer filter on. A null area also differs from "0" and so
            // turns it on as well.
            bool hasDealerFilters = (!string.IsNullOrWhiteSpace(dealerCode)
                                     || !string.IsNullOrWhiteSpace(distributor)
                                     || ("0" != area)
                                     || regionId > 0)
                                     || segmentId > 0;
            var dealerCodes = new List<string>();
            // Without filters the list stays empty, which does no harm because the later
            // dealer-code check is short-circuited when hasDealerFilters is false.
            if (hasDealerFilters)
                dealerCodes = (await LopkupsIntegration.GetRequesterDetailsWithFilter(dealerCode, distributor, area, regionId, segmentId)).Select(x => x.Code).ToList();
            var channelMembers = await unityOfWork.ChannelMembers.ListAllAsync();
            // The dealer code reaches the report query only when filters are on. The in-memory
            // FindAll then applies status, schema and dealer-code membership: approvalStatus 0
            // keeps every status, while 3 keeps only rows whose StatusID is 3.
            var evaluationResults = (await unityOfWork.EvaluationResults.GetCommissionReport(dateFrom, dateTo, hasDealerFilters ? dealerCode : null))
                .FindAll(x => (approvalStatus == 0 || x.StatusID == approvalStatus) && (schemaIdFilter == 0 || x.SchemaID == schemaIdFilter) && (!hasDealerFilters || dealerCodes.Contains(x.Dealer)));
            // Each related table is loaded by the distinct ids found in the filtered evaluations,
            // so only referenced rows are fetched. As a result, every loaded cycle transaction has
            // at least one evaluation, which keeps First() on its status list from failing later.
            var evaluationCycleTransactionIds = evaluationResults.Select(x => x.CycleTransactionsId).Distinct().ToList();
            var cycleTransactions = await unityOfWork.CycleTransactions.ListAllAsync(x => evaluationCycleTransactionIds.Contains(x.ID));
            var evaluationSchemaTransactionIds = evaluationResults.Select(x => x.CycleTransactionSchemasId).Distinct().ToList();
            var transactionsSchemas = await unityOfWork.CycleTransactionSchemas.ListAllAsync(x => evaluationSchemaTransactionIds.Contains(x.ID));
            var evaluationCyclesIds = evaluationResults.Select(x => x.CycleID).Distinct().ToList();
            var cycles = await unityOfWork.Cycles.ListAllAsync(x => evaluationCyclesIds.Contains(x.ID));
            var schemasIds = evaluationResults.Select(x => x.SchemaID).Distinct().ToList();
            var schams = await unityOfWork.Schemas.ListAllAsync(x => schemasIds.Contains(x.ID));
            var elementsIds = evaluationResults.Select(x => x.ElementID).Distinct().ToList();
            var elements = await unityOfWork.Elements.ListAllAsync(x => elementsIds.Contains(x.ID));
            // All info types are loaded because the later lookup key is a schema's
            // CalculationSpecificationID, not an id carried by the evaluations.
            var types = await unityOfWork.CommissionInfoTypes.ListAllAsync();
            var payoutsIds = evaluationResults.Where(x => x.PayoutTransactionID.HasValue).Select(x => x.PayoutTransactionID).Distinct().ToList();
            var payouts = await unityOfWork.PayoutTransactions.ListAllAsync(x => payoutsIds.Contains(x.ID));

            foreach (var cycleTransaction in cycleTransactions)
            {
                if (cycleTransaction == null)
                {
                    continue;
                }
                List<EvaluationResult> cycleTransactionEvaluations = evaluationResults.FindAll(x => x.CycleTransactionsId == cycleTransaction.ID);
                var commisisonSchemas = new List<CommissionSchemaView>();
                var cycleTransactionsSchemas = transactionsSchemas.Where(x => x.CycleTransactionID == cycleTransaction.ID);
                var cycle = cycles.Where(x => x.ID == cycleTransaction.CycleID).FirstOrDefault();
                bool isDistributorCycle = false;

                // A cycle transaction counts as a distributor cycle when any parent dealer of its
                // evaluations is a channel member whose LpHierarchyTypeId, as a string, equals the
                // cycle's ChannelMemberType. In that case members are grouped by ParentDealerCode
                // instead of Dealer.
                var parentsCodesInEvaluations = cycleTransactionEvaluations.Select(x => x.ParentDealerCode).Distinct();
                var parentsChannelMembers = channelMembers.Where(x => parentsCodesInEvaluations.Contains(x.ChannelMemberCode)).ToList();
                var parentsForCycle = parentsChannelMembers.FindAll(x => x.LpHierarchyTypeId.HasValue && cycle != null &&
                                                        x.LpHierarchyTypeId.ToString().Equals(cycle.ChannelMemberType));
                if (parentsForCycle.Any())
                {
                    isDistributorCycle = true;
                }
                foreach (var cycleTransactionsSchema in cycleTransactionsSchemas)
                {
                    List<EvaluationResult> cycleTransactionsSchemaEvaluations = cycleTransactionEvaluations.FindAll(x => x.CycleTransactionSchemasId == cycleTransactionsSchema.ID);
                    var schemaAmount = cycleTransactionsSchemaEvaluations.Sum(x => x.Amount);
                    // Distinct statuses decide the status text later: more than one gives
                    // StatusEnum.More, and exactly one is cast to StatusEnum.
                    var schemaStatus = cycleTransactionsSchemaEvaluations.Select(x => x.StatusID).Distinct().ToList();
                    // The member list follows the cycle kind: parent dealer codes for distributor
                    // cycles, dealer codes otherwise, each listed once.
                    List<string> schemasChannelMember = isDistributorCycle ? cycleTransactionsSchemaEvaluations.Select(evaluation => evaluation.ParentDealerCode).Distinct().ToList()
                                                                             : cycleTransactionsSchemaEvaluations.Select(evaluation => evaluation.Dealer).Distinct().ToList();

                    var summaryList = new List<CommissionSumary>();

                    var schema = schams.Where(x => x.ID.Equals(cycleTransactionsSchema.SchemaID)).FirstOrDefault();

                    // When the schema row is missing no summaries are built, so summaryList stays
                    // empty and no schema view is added for this transaction schema.
                    if (schema != null)
                    {
                        foreach (var channelMember in schemasChannelMember)
                        {
                            List<EvaluationResult> dealerEvaluations = isDistributorCycle ? cycleTransactionsSchemaEvaluations.FindAll(x => x.ParentDealerCode == channelMember)
                                                                             : cycleTransactionsSchemaEvaluations.FindAll(x => x.Dealer == channelMember);
                            var dealerStatus = dealerEvaluations.Select(x => x.StatusID).Distinct().ToList();
                            var summaryElements = new List<SumaryElementDetails>();

                            var summaryElementsIds = dealerEvaluations.Select(x => x.ElementID).Distinct().ToList();
                            var dealerEvaluationsPaymentsIds = dealerEvaluations.Where(x => x.PayoutTransactionID.HasValue).Select(x => x.PayoutTransactionID).Distinct().ToList();
                            var dealerPayoutsStatus = payouts.Where(x => dealerEvaluationsPaymentsIds.Contains(x.ID)).Select(x => x.PaymentStatusId).Distinct().ToList();
                            var channelMeberData = channelMembers.Where(x => x.ChannelMemberCode != null && x.ChannelMemberCode.Equals(channelMember)).FirstOrDefault();

                            foreach (var summaryElement in summaryElementsIds)
                            {

                                // Filtering on SchemaID as well keeps an element's rows to the
                                // schema of the current transaction schema.
                                var elementSummaryEvaluation = dealerEvaluations.FindAll(x => x.ElementID == summaryElement && x.SchemaID == cycleTransactionsSchema.SchemaID);

                                double elementSummaryChildVat = 0;

                                // For distributor cycles, child VAT is summed over every
                                // evaluation that shares the same captured records, in any cycle.
                                // This costs one query per element per member.
                                if (isDistributorCycle)
                                {
                                    var activationsIds = elementSummaryEvaluation.Select(x => x.CommissionInfOidRef).Distinct().ToList();

                                    var relatedEvaluations = await unityOfWork.EvaluationResults.ListAllAsync(x => activationsIds.Contains(x.CommissionInfOidRef));

                                    elementSummaryChildVat = relatedEvaluations.ToList().Sum(x => x.ChildVat.HasValue ? x.ChildVat.Value : 0);
                                }
                                else
                                {
                                    elementSummaryChildVat = 0;
                                }

                                // An element with no rows for this schema adds no detail, and a
                                // member left with no details adds no summary.
                                if (elementSummaryEvaluation.Count > 0)
                                {
                                    // Amounts are formatted to three decimals, so 12.5 becomes
                                    // "12.500". ChildAmount sums ChildVat over this element's own
                                    // rows, while ChildVat carries the cross-cycle total worked
                                    // out above.
                                    summaryElements.Add(new SumaryElementDetails
                                    {
                                        Amount = string.Format("{0:0.000}", elementSummaryEvaluation.Sum(x => x.Amount)),
                                        ChildAmount = $"{string.Format("{0:0.000}", elementSummaryEvaluation.Sum(x => x.ChildVat))}",
                                        ParentAmount = $"{string.Format("{0:0.000}", elementSummaryEvaluation.Sum(x => x.ParentVat))}",
                                        ParentCode = elementSummaryEvaluation[0].ParentDealerCode,
                                        Id = summaryElement.ToString(),
                                        Name = elements.Where(x => x.ID == summaryElement).First().Name,
                                        ChildVat = RoundDouble(elementSummaryChildVat),
                                        Vat = RoundDouble(elementSummaryEvaluation.ToList().Where(x => x.ParentVat.HasValue).ToList().Sum(x => x.ParentVat!.Value))
                                    });
                                }

                            }

                            var type = schema != null ? types.Where(x => x.ID.Equals(schema.CalculationSpecificationID)).FirstOrDefault() : null;

                            if (summaryElements.Count > 0)
                            {
                                // Trx_Type maps CalculationSpecificationID 1, 2 or 3 to
                                // "activation", 4 to "upgrade" and anything else to "bill
                                // payment". IsPaymentTransfered is "true" only when exactly one
                                // distinct payout status exists and it is 2, so mixed or absent
                                // payouts give "false".
                                CommissionSumary summary =
                                new CommissionSumary()
                                {
                                    CommissionDataID = dealerEvaluations.First().ID.ToString(),
                                    Code = channelMember,
                                    Distributor = "",
                                    Achievements = "0",
                                    Target = "0",
                                    Status = dealerStatus.Count > 1 ? StatusEnum.More.ToString() : ((StatusEnum)dealerStatus.First()).ToString(),
                                    TotalCommissionAmount = string.Format("{0:0.000}", dealerEvaluations.Sum(x => x.Amount)),
                                    ChildVat = summaryElements.Sum(x => x.ChildVat),
                                    Vat = summaryElements.Sum(x => x.Vat),
                                    SumaryElements = summaryElements,
                                    Trx_Type = schema == null ? "" :
                                    (schema.CalculationSpecificationID == 1 ||
                                    schema.CalculationSpecificationID == 2 ||
                                    schema.CalculationSpecificationID == 3) ? "activation"
                                    : (schema.CalculationSpecificationID == 4 ?
                                    "upgrade" : "bill payment"),
                                    IsPaymentTransfered = ((dealerPayoutsStatus != null && dealerPayoutsStatus.Count > 0 && dealerPayoutsStatus.Count <= 1)
                                    ? (dealerPayoutsStatus.First() == 2 ? "true" : "false")
                                    : "false"),
                                    SchemaType = type == null ? "" : type.Description

                                };

                                summaryList.Add(summary);
                            }
                        }

                    }

                    if (summaryList.Count > 0)
                    {
                        // Both CommissionCycleTransactionId and SchemaTransactionId take the
                        // transaction schema id. PaymentMethod falls back to 1 when the schema has
                        // none, and the VAT totals are summed from the member summaries.
                        CommissionSchemaView schemaView =
                    new()
                    {
                        CommissionCycleTransactionId = cycleTransactionsSchema.ID,
                        SchemaTransactionId = cycleTransactionsSchema.ID,
                        CycleTransactionId = cycleTransaction.ID,
                        SchemaId = schema == null ? null : schema.ID,
                        Name = schema != null ? schema.Name : "",
                        NumberOfMerchants = schemasChannelMember.Distinct().Count(),
                        Status = schemaStatus.Count > 1 ? StatusEnum.More.ToString() : ((StatusEnum)schemaStatus.First()).ToString(),
                        Total = string.Format("{0:0.000}", schemaAmount),
                        BasedOn = "",
                        ApplicableFrom = schema == null ? null : schema.ApplicableFrom,
                        ApplicableTo = schema == null ? null : schema.ApplicableTo,
                        PaymentMethod = schema == null ? 1 : (schema.PaymentMethod.HasValue ? schema.PaymentMethod.Value : 1),
                        Vat = summaryList.Sum(x => x.Vat),
                        ChildVat = summaryList.Sum(x => x.ChildVat),
                        Summaries = summaryList
                    };

                        commisisonSchemas.Add(schemaView);
                    }

                }

                // A cycle transaction without a run date reports DateTime.MinValue as its last
                // execution.
                DateTime? maxRunDate = cycleTransaction.RunDateTime;

                var cycleTransactionStatus = cycleTransactionEvaluations.Select(x => x.StatusID).Distinct().ToList();
                // NumberOfSchemata counts the transaction schemas referenced by matching
                // evaluations, since only those were loaded, and it includes any that produced no
                // schema view. IsScheduled holds when the cycle's CycleTypeId is 1.
                CommissionCycleView commcycle = new()
                {
                    CommissionCycleId = cycleTransaction.ID,
                    Name = cycle != null ? cycle.Name : null,
                    LastExecutionDate = maxRunDate.HasValue ? maxRunDate.Value : DateTime.MinValue,
                    CreationDate = cycleTransaction.CreatedAt,
                    CreatedBy = cycleTransaction.CreatedBy,
                    NumberOfSchemata = cycleTransactionsSchemas.Count(),
                    CommissionCycleTotal = string.Format("{0:0.000}", cycleTransactionEvaluations.Sum(x => x.Amount)),
                    ChannelMemberType = cycle == null || string.IsNullOrEmpty(cycle.ChannelMemberType) ? "" : cycle.ChannelMemberType,
                    ChannelMemberSalesType = cycle == null || string.IsNullOrEmpty(cycle.ChannelMemberSalesType) ? "" : cycle.ChannelMemberSalesType,
                    Status = cycleTransactionStatus.Count > 1 ? StatusEnum.More.ToString() : ((StatusEnum)cycleTransactionStatus.First()).ToString(),
                    Vat = commisisonSchemas.Sum(x => x.Vat),
                    ChildVat = commisisonSchemas.Sum(x => x.ChildVat),
                    IsScheduled = cycle != null && cycle.CycleTypeId == 1,
                    CommissionSchemas = commisisonSchemas
                };

                // Views are appended in the order the cycle transactions came back from the
                // repository.
                commissionCycles.Add(commcycle);
            }
            return commissionCycles;
        }
    }
}
