/*
 * Builds one summary per dealer, or per parent dealer, for a single cycle-transaction schema, from
 * its evaluation results. The schema, cycle and calculation specification are taken from the first
 * result. Elements, payouts and all channel members are then bulk-loaded, and the method decides
 * whether to group by ParentDealerCode or by Dealer. For each group it builds per-element totals,
 * one activity per capture record, and a CommissionSumary whose VAT totals are summed from those
 * activities. Captures are loaded once per group, and child VAT can add one more evaluation query
 * per capture.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;

using System.Security.AccessControl;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;

using System.Transactions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using EVBERO.CommissionEngine.ExternalIntegrations;
using System.ServiceModel;
using System.Security.Principal;
using Newtonsoft.Json;
using Microsoft.Extensions.Options;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        /// <summary>
        /// The schemaId argument is compared with CycleTransactionSchemasId, so it refers to a
        /// cycle-transaction schema row.
        /// </summary>
        public async Task<List<CommissionSumary>> GetCommissionCyclesTransactionsSumaryByCommissionCycleTranscationId(long commissionCycleTransactionId, long? schemaId)
        {
            List<CommissionSumary> commissionSumaries = new List<CommissionSumary>();

            // get evaluation results
            var enumerableEvaluationResult = await unityOfWork.EvaluationResults.ListAllAsync(x => x.CycleTransactionsId == commissionCycleTransactionId &&
                x.CycleTransactionSchemasId == schemaId);

            // get the schema
            var evaluationResults = enumerableEvaluationResult.ToList();
            // The schema, cycle and info type come only from the first result. With no results all
            // three stay null, there are no groups, and the method returns an empty list.
            var evaluationResult = evaluationResults.FirstOrDefault();
            Schema schema = evaluationResult?.SchemaID != null ? unityOfWork.Schemas.GetById((long)evaluationResult.SchemaID) : null;

            var cycle = schema != null ? unityOfWork.Cycles.GetById(schema.CycleID) : null;

            // get the calculate specification
            var commissionInfoType = schema != null ? unityOfWork.CommissionInfoTypes.GetById(schema.CalculationSpecificationID) : null;

            // get elements 
            var elementsIds = evaluationResults.Select(x => x.ElementID).Distinct().ToList();
            var elements = await unityOfWork.Elements.ListAllAsync(x => elementsIds.Contains(x.ID));

            // get payouts
            var payoutIds = evaluationResults.Select(x => x.PayoutTransactionID).Distinct().ToList();
            var payoutTransactions = await unityOfWork.PayoutTransactions.ListAllAsync(x => payoutIds.Contains(x.ID));

            // Every channel member is loaded once and used both for the hierarchy check and for
            // the per-group dealer lookup.
            var channelMemerbers = await unityOfWork.ChannelMembers.ListAllAsync();

            bool isAggregate = false;
            List<string> parentsCodesInEvaluations = evaluationResults.Select(x => x.ParentDealerCode).Distinct().ToList();
            var filterResults = channelMemerbers.Where(x => parentsCodesInEvaluations.Contains(x.ChannelMemberCode)).ToList();
            // Grouping switches to parent dealer codes when any parent code in the results belongs
            // to a channel member whose LpHierarchyTypeId, as text, equals the cycle's
            // ChannelMemberType. For example, a ChannelMemberType of "3" and a parent with
            // LpHierarchyTypeId 3 give aggregate mode. Without a cycle the mode stays per dealer.
            var StatusTypenotAggrigated = filterResults.FindAll(x => x.LpHierarchyTypeId.HasValue && cycle != null && x.LpHierarchyTypeId.ToString().Equals(cycle.ChannelMemberType)).ToList();
            if (StatusTypenotAggrigated.Any())
            {
                isAggregate = true;
            }


            // These are the group keys: distinct parent dealer codes in aggregate mode, otherwise
            // distinct dealer codes.
            List<string> channelMembers = (isAggregate == true) ? evaluationResults.Select(evaluation => evaluation.ParentDealerCode).Distinct().ToList() : evaluationResults.Select(evaluation => evaluation.Dealer).Distinct().ToList();
            foreach (var channelMember in channelMembers)
            {
                List<EvaluationResult> evaluations = isAggregate == true ?
                  evaluationResults.Where(x => x.ParentDealerCode == channelMember).Distinct().ToList() :
                  evaluationResults.Where(x => x.Dealer == channelMember).ToList();

                var statusId = evaluations.Select(x => x.StatusID).Distinct().ToList();

                var dealerPayoutIds = evaluations.Select(x => x.PayoutTransactionID);
                var payouts = payoutTransactions.Where(x => dealerPayoutIds.Contains(x.ID)).ToList();
                var distinct_PaymentStatusId = payouts.Select(x => x.PaymentStatusId).Distinct().ToList();
                // When there are no payouts the status is Transferred. One distinct
                // PaymentStatusId is used as the enum value, and several give Split, so ids {1,1}
                // give (PaymentStatusEnum)1 and {1,2} give Split.
                PaymentStatusEnum paymentStatus = distinct_PaymentStatusId != null && distinct_PaymentStatusId.Any() ? distinct_PaymentStatusId.Count == 1 ? (PaymentStatusEnum)distinct_PaymentStatusId.First() : PaymentStatusEnum.Split : PaymentStatusEnum.Transferred;

                List<SumaryElementDetails> SumaryElements = new List<SumaryElementDetails>();
                var distinctElements = evaluations.Select(x => x.ElementID).Distinct().ToList();

                // Each distinct element gets three-decimal text totals of Amount, ChildVat and
                // ParentVat, with nulls ignored by the nullable Sum, plus rounded numeric VAT
                // values. ParentCode comes from the first result of the element. Id is empty when
                // ElementID is null.
                foreach (var summaryElement in distinctElements)
                {
                    var specifiedEvaluationResults = evaluations.FindAll(x => x.ElementID == summaryElement);
                    SumaryElements.Add(new SumaryElementDetails()
                    {
                        Amount = string.Format("{0:0.000}", specifiedEvaluationResults.Sum(x => x.Amount)).ToString(),
                        ChildAmount = string.Format("{0:0.000}", specifiedEvaluationResults.Sum(x => x.ChildVat)).ToString(),
                        ParentAmount = string.Format("{0:0.000}", specifiedEvaluationResults.Sum(x => x.ParentVat)).ToString(),
                        ParentCode = specifiedEvaluationResults[0].ParentDealerCode,
                        Id = summaryElement != null ? summaryElement.ToString() : "",
                        Name = elements.Where(x => x.ID == summaryElement).FirstOrDefault()?.Name ?? "",
                        ChildVat = RoundDouble((specifiedEvaluationResults).Where(x => x.ChildVat != null).Sum(x => x.ChildVat.Value)),
                        Vat = RoundDouble((specifiedEvaluationResults).Where(x => x.ParentVat != null).Sum(x => x.ParentVat.Value))
                    }); ;
                }

                List<EvaluationDataDetails> Activities = new List<EvaluationDataDetails>();

                var commissionDataIds = evaluations.ToList().Select(x => x.CommissionInfOidRef).ToList();
                // The captures are fetched per group, restricted to the ids referenced by that
                // group's evaluations.
                var commissionDatas = await unityOfWork.CommissionInfoCapture.ListAllAsync(p => commissionDataIds.Contains(p.ID));

                // This is null when the group key is not a known channel member code.
                var actualDealer = channelMemerbers.Where(x => x.ChannelMemberCode == channelMember).FirstOrDefault();


                if (commissionDatas != null)
                {
                    var comissionCaptures = commissionDatas.ToList();
                    foreach (var item in comissionCaptures)
                    {

                        // Every capture was fetched by an id taken from these evaluations, so a
                        // match exists. The first match supplies the commission amount and parent
                        // VAT.
                        var parentEvaluation = evaluations.First(x => x.CommissionInfOidRef.Equals(item.ID));
                        double childVat = 0;
                        // Child VAT is collected only when the dealer's hierarchy type differs
                        // from the cycle's ChannelMemberType. It then sums ChildVat over every
                        // evaluation result that references this capture, without any cycle
                        // filter.
                        if (cycle != null && cycle.ChannelMemberType != actualDealer.LpHierarchyTypeId.ToString())
                        {
                            var childCommissionData = (await unityOfWork.EvaluationResults.ListAllAsync(x => x.CommissionInfOidRef.Equals(item.ID))).ToList();
                            childVat = childCommissionData.Where(x => x.ChildVat != null).Sum(x => x.ChildVat.Value);
                        }
                        else
                        {
                            childVat = 0;
                        }



                        // AdjustmentAmount and PlanPrice both show the capture Amount, and
                        // CommissionAmount shows the evaluation Amount to three decimals. Missing
                        // text fields become empty strings.
                        Activities.Add(new EvaluationDataDetails()
                        {
                            ActivityType = commissionInfoType == null ? "" : commissionInfoType.Description,
                            AdjustmentAmount = item.Amount.ToString(),
                            CommissionAmount = $"{parentEvaluation.Amount:0.000}".ToString(),
                            OrderId = String.IsNullOrEmpty(item.RecordId) ? "" : item.RecordId.ToString(),
                            Plan = item is not null && item.PlanName is not null ? item.PlanName : "",
                            MSISDN = item is not null && item.FDN_MSISDN is not null ? item.FDN_MSISDN : "",
                            PlanPrice = item != null ? item.Amount.ToString() : "",
                            Code = item != null ? item.DealerCode : "",
                            Vat = RoundDouble(parentEvaluation.ParentVat == null ? 0 : parentEvaluation.ParentVat.Value),
                            ChildVat = RoundDouble(childVat)
                        });
                    }
                }


                // Status is Multiple when the group has more than one distinct status. Vat and
                // ChildVat add up the already rounded activity values, not the element totals.
                // Trx_Type maps calculation specification 1–3 to "activation", 4 to "upgrade" and
                // anything else to "bill payment", or to an empty string without a schema.
                // IsPaymentTransfered is the text "true" or "false".
                CommissionSumary commissionSumary = new CommissionSumary()
                {
                    CommissionDataID = evaluations.First().ID.ToString(),
                    Code = channelMember,
                    Distributor = "",
                    Achievements = "0",
                    Target = "0",
                    Status = statusId.Count > 1 ? StatusEnum.Multiple.ToString() : ((StatusEnum)statusId.First()).ToString(),
                    TotalCommissionAmount = string.Format("{0:0.000}", evaluations.Sum(x => x.Amount)).ToString(),
                    ChildVat = Activities.Sum(x => x.ChildVat),
                    Vat = Activities.Sum(x => x.Vat),
                    IsPaymentTransfered = paymentStatus == PaymentStatusEnum.Transferred ? "true" : "false",
                    SchemaType = commissionInfoType != null ? commissionInfoType.Description : "",
                    Trx_Type = schema == null ? "" : schema.CalculationSpecificationID == 1 || schema.CalculationSpecificationID == 2 || schema.CalculationSpecificationID == 3 ? "activation" : schema.CalculationSpecificationID == 4 ? "upgrade" : "bill payment",
                    SumaryElements = SumaryElements,
                    Activities = Activities
                };

                commissionSumaries.Add(commissionSumary);
            }


            return commissionSumaries;
        }
    }
}
