/*
 * Serves the drill-down and status-change calls of the backend commission API from stored
 * evaluation results. The per-record detail, SIM pack and dealer-data queries read the evaluations
 * of one cycle transaction and transaction schema, optionally for one dealer. They then load the
 * captured records, elements, payouts or dealer figures those evaluations point to. Pending cycles
 * reuse GetCommissionCycles from the same partial class, and status changes either write the new
 * status on matching evaluations and commit through the unit of work or hand paying to the parent
 * or child payout path. Whether a cycle is a distributor cycle decides throughout whether codes
 * are matched on ParentDealerCode or on Dealer.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Transactions;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using Npgsql;
using CommissionCycleView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView;
using CommissionSIMPack = EVBERO.CommissionEngine.Common.DataContract.CommissionSIMPack;
using CommissionDealerData = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionDealerData;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation;


public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
{
    /// <summary>
    /// Returns one row per evaluation tied to the member's captured records, and schemaId here is a
    /// transaction schema id. A missing transaction schema, schema or cycle, or no matching
    /// evaluations, gives an empty list after a log entry.
    /// </summary>
    public async Task<List<EvaluationDataDetails>> GetCommissionData(long commissionCycle, long schemaId, string channelMemberCode)
    {
        unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Get Commission Data from cycle transaction : {commissionCycle} , schema transactino : {schemaId} , channel Member : {channelMemberCode}");

        List<EvaluationDataDetails> commissionDetails = new List<EvaluationDataDetails>();

        try
        {
            var channelMembers = await unityOfWork.ChannelMembers.ListAllAsync();

            var schemaTransaction = unityOfWork.CycleTransactionSchemas.GetById(schemaId);

            if(schemaTransaction is null)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"No Schemas transaction found for schema transaction id : {schemaId}");
                return commissionDetails;
            }
            // A transaction schema with no SchemaID is treated the same as a missing schema.
            Schema schema = schemaTransaction?.SchemaID == null ? null : unityOfWork.Schemas.GetById(schemaTransaction.SchemaID.Value);
            if (schema is null)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"No Schemas found for schema id : {schemaTransaction.SchemaID}");
                return commissionDetails;
            }
            Cycle cycle = unityOfWork.Cycles.GetById(schema.CycleID);
            if (cycle is null)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"No Cycle found for ID : {schema.CycleID}");
                return commissionDetails;
            }

            // The distributor flag is worked out from the cycle transaction id and chooses whether
            // channelMemberCode is matched on ParentDealerCode or on Dealer.
            var isDistributorCycle = await IsParentHeirarchyType(commissionCycle);
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Is parent Cycle : {isDistributorCycle}");

            var evaluationResult = await unityOfWork
                .EvaluationResults
                .ListAllAsync(p => ((!isDistributorCycle && p.Dealer == channelMemberCode) || (isDistributorCycle && p.ParentDealerCode == channelMemberCode))  && p.CycleTransactionsId == commissionCycle && p.CycleTransactionSchemasId == schemaId);

            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"evaluation results count : {evaluationResult.Count()}");
            if (evaluationResult.Count() == 0)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"No Evaluation result found");
                return commissionDetails;
            }

            // Each evaluation points at one captured record through CommissionInfOidRef, and those
            // records supply the order id, plan, MSISDN, amount and date shown on the rows.
            var commissionDataIds = evaluationResult.ToList().Select(x => x.CommissionInfOidRef).ToList();
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Get Activations for IDs : {string.Join(",", commissionDataIds)}");

            var commissionData = await unityOfWork.CommissionInfoCapture.ListAllAsync(p => commissionDataIds.Contains(p.ID));
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Total activations count is : {commissionData.Count()}");

            // The activity type label comes from the schema's CalculationSpecificationID and is
            // shared by all rows.
            CommissionInfoTypes type = schema is null ? null : unityOfWork.CommissionInfoTypes.GetById(schema.CalculationSpecificationID);
            var types = await unityOfWork.CommissionInfoTypes.ListAllAsync();
            var evaluationsInfoCaptureIds = evaluationResult.Select(x => x.CommissionInfOidRef)?.Distinct().ToList();
            // Evaluations that share the same captured records are loaded across all cycles and
            // schemas, so a distributor row can see the child's own commission on the same record.
            var evaluationsRelatedToCommissionCaptures = await unityOfWork.EvaluationResults.ListAllAsync(x => evaluationsInfoCaptureIds.Contains(x.CommissionInfOidRef));
            var channelMeberData = channelMembers.Where(x => x.ChannelMemberCode is not null && x.ChannelMemberCode.Equals(channelMemberCode)).FirstOrDefault();
            if (commissionData == null)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Commission Info capture data is null");
                return commissionDetails;
            }
            List<CommissionInfoCapture> commissionDataList = commissionData.ToList();

            // Rows are built per captured record, in the order the capture query returned them.
            foreach (var infoCaptureItem in commissionDataList)
            {
                var channelMemberEvaluation = evaluationResult.Where(x => x.CommissionInfOidRef == infoCaptureItem.ID);
                var channelMemberRelatedEvaluations = evaluationsRelatedToCommissionCaptures.Where(x => x.CommissionInfOidRef == infoCaptureItem.ID).ToList();
                double elementSummaryChildVat = 0;
                double childCommission = 0;
                // For distributor cycles, ChildVat is summed over all related evaluations, while
                // childCommission sums Amount only from other cycles. Related amounts of 5 in this
                // cycle and 3 in another give a childCommission of 3.
                if (isDistributorCycle)
                {
                    var activationsIds = infoCaptureItem.ID;
                    elementSummaryChildVat = channelMemberRelatedEvaluations.ToList().Sum(x => !x.ChildVat.HasValue ? 0 : x.ChildVat.Value);
                    childCommission = channelMemberRelatedEvaluations.Where(x=> x.CycleID != cycle.ID).ToList().Sum(x => x.Amount);
                }
                else
                    elementSummaryChildVat = 0;

                // Rows come from the related evaluations, not only from the member's own.
                // Distributor rows need the same cycle and schema, while other rows need only the
                // same cycle.
                foreach (var eval in channelMemberRelatedEvaluations)
                {
                    var details = new EvaluationDataDetails();
                    if (isDistributorCycle )
                    {
                        // Each row kept here uses its own ParentVat as Vat and the record-wide
                        // child figures computed above.
                        if(eval.CycleID == cycle.ID && eval.SchemaID == schema.ID)
                        {
                            // AdjustmentAmount and PlanPrice both show the captured record's
                            // Amount.
                            details = new EvaluationDataDetails()
                            {
                            ActivityType = type == null ? "" : type.Description,
                                AdjustmentAmount = infoCaptureItem != null ? infoCaptureItem.Amount.ToString() : "",
                                CommissionAmount = string.Format("{0:0.000}", eval.Amount).ToString(),
                                OrderId = infoCaptureItem != null && !string.IsNullOrEmpty(infoCaptureItem.RecordId) ? infoCaptureItem.RecordId.ToString() : "",
                                Plan = infoCaptureItem != null && infoCaptureItem.PlanName != null ? infoCaptureItem.PlanName : "",
                                MSISDN = infoCaptureItem != null && infoCaptureItem.FDN_MSISDN != null ? infoCaptureItem.FDN_MSISDN : "",
                                PlanPrice = infoCaptureItem != null ? infoCaptureItem.Amount.ToString() : "",
                                Code = infoCaptureItem != null ? infoCaptureItem.DealerCode : "",
                            };
                            details.Vat = RoundDouble(!eval.ParentVat.HasValue ? 0 : eval.ParentVat.Value);
                            details.ChildVat = RoundDouble(elementSummaryChildVat);
                            details.DetailedId = eval.ID.ToString();
                            details.ChildEarnedCommission = childCommission;
                            details.TransactionDate = infoCaptureItem == null ? null : infoCaptureItem.RecordDate;
                            commissionDetails.Add(details);
                        }
                    }
                    else
                    {
                        if (eval.CycleID != cycle.ID)
                        {
                            continue;
                        }
                        // Dealer rows carry zero VAT, zero child VAT and zero child commission.
                        details = new EvaluationDataDetails()
                        {
                            ActivityType = type == null ? "" : type.Description,
                            AdjustmentAmount = infoCaptureItem != null ? infoCaptureItem.Amount.ToString() : "",
                            CommissionAmount = string.Format("{0:0.000}", eval.Amount).ToString(),
                            OrderId = infoCaptureItem != null && !string.IsNullOrEmpty(infoCaptureItem.RecordId) ? infoCaptureItem.RecordId.ToString() : "",
                            Plan = infoCaptureItem != null && infoCaptureItem.PlanName != null ? infoCaptureItem.PlanName : "",
                            MSISDN = infoCaptureItem != null && infoCaptureItem.FDN_MSISDN != null ? infoCaptureItem.FDN_MSISDN : "",
                            PlanPrice = infoCaptureItem != null ? infoCaptureItem.Amount.ToString() : "",
                            Code = infoCaptureItem != null ? infoCaptureItem.DealerCode : "",
                            Vat = 0,
                            ChildVat = 0,
                            DetailedId = eval.ID.ToString(),
                            ChildEarnedCommission = 0,
                            TransactionDate = infoCaptureItem == null ? null : infoCaptureItem.RecordDate
                        };
                        commissionDetails.Add(details);
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // A failure is logged with its message and stack trace, and the rows collected so far
            // are returned, so a caller may get a partial list instead of an error.
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.error, $"Messages : {ex.Message} , stackTrace : {ex.StackTrace}");
        }

        return commissionDetails;
    }

    /// <summary>The commission cycles (with their schemas) that still hold evaluations of the dealer not finalized nor rejected.</summary>
    public async Task<List<CommissionCycleView>> GetPendingCommissionCycles(string dealerCode)
    {
        // A blank dealer code matches evaluations of every dealer.
        bool anyDealer = string.IsNullOrWhiteSpace(dealerCode);
        var pending = await unityOfWork.EvaluationResults.ListAllAsync(x => x.StatusID != (long)StatusEnum.Finalized && x.StatusID != (long)StatusEnum.Rejected
                                                                            && (anyDealer || x.Dealer == dealerCode));
        var pendingTransactions = pending.Select(x => x.CycleTransactionsId).Distinct().ToList();
        if (pendingTransactions.Count == 0)
        {
            return new List<CommissionCycleView>();
        }
        // The report range runs from the day of the oldest pending evaluation until now. Status
        // and schema filters are off and area is "0", so with a blank dealer code no dealer filter
        // applies.
        var from = pending.Min(x => x.CreationDate).Date;
        var cycles = await GetCommissionCycles(from, DateTime.Now, 0, 0, dealerCode, null, "0", 0, 0);
        // Only cycle views whose id is a pending cycle transaction are kept. Each kept view still
        // holds all of that transaction's evaluations in the range, whatever their status.
        return cycles.Where(x => pendingTransactions.Contains(x.CommissionCycleId)).ToList();
    }

    /// <summary>One row per captured record of the cycle-transaction schema (of the dealer), with its amount per element.</summary>
    public async Task<List<CommissionSIMPack>> GetCommissionSimsPack(long commissionCycle, long schemaId, string dealerCode)
    {
        List<CommissionSIMPack> commissionSimPack = new List<CommissionSIMPack>();
        bool anyDealer = string.IsNullOrWhiteSpace(dealerCode);
        var evaluations = (await unityOfWork.EvaluationResults.ListAllAsync(e => e.CycleTransactionsId == commissionCycle && e.CycleTransactionSchemasId == schemaId
                                                                                 && (anyDealer || e.Dealer == dealerCode))).ToList();
        // With no evaluations there are no captures to report, so the empty list returns before
        // any further query.
        if (evaluations.Count == 0)
        {
            return commissionSimPack;
        }
        // Captures, elements and payouts are each fetched in one query by the distinct ids the
        // evaluations reference.
        var captureIds = evaluations.Select(e => e.CommissionInfOidRef).Distinct().ToList();
        var captures = await unityOfWork.CommissionInfoCapture.ListAllAsync(c => captureIds.Contains(c.ID));
        var elementIds = evaluations.Where(e => e.ElementID.HasValue).Select(e => e.ElementID.Value).Distinct().ToList();
        var elements = await unityOfWork.Elements.ListAllAsync(el => elementIds.Contains(el.ID));
        var payoutIds = evaluations.Where(e => e.PayoutTransactionID.HasValue).Select(e => e.PayoutTransactionID.Value).Distinct().ToList();
        var payouts = await unityOfWork.PayoutTransactions.ListAllAsync(p => payoutIds.Contains(p.ID));

        // Captures are loaded from evaluation references, so each has at least one evaluation and
        // Min over their creation dates has values. Rows come out oldest record first.
        foreach (var capture in captures.OrderBy(c => c.RecordDate))
        {
            var captureEvaluations = evaluations.Where(e => e.CommissionInfOidRef == capture.ID).ToList();
            // Evaluations are grouped by element name, falling back to the element id text, so two
            // elements that share a name merge into one entry. Two rows of 10 and 5 for one
            // element give Amount 15 and Volume 2. PayoutDate is the latest creation date among
            // the group's payouts, or the default date when there are none.
            commissionSimPack.Add(new CommissionSIMPack
            {
                ActivationDate = capture.RecordDate,
                FirstPayableEventDate = captureEvaluations.Min(e => e.CreationDate),
                ImsiOrKitCode = capture.AccountId,
                MSISDN = capture.FDN_MSISDN,
                SalesChannel = capture.SoldToParty,
                ActivationDealerCode = capture.DealerCode,
                ElementAmounts = captureEvaluations
                    .GroupBy(e => elements.FirstOrDefault(el => el.ID == e.ElementID)?.Name ?? Convert.ToString(e.ElementID))
                    .ToDictionary(g => g.Key, g => new EvaluatedElementDetails
                    {
                        ElementName = g.Key,
                        Amount = g.Sum(e => e.Amount),
                        Volume = g.Count(),
                        PayoutDate = payouts.Where(p => g.Any(e => e.PayoutTransactionID == p.ID)).Select(p => p.CreatedDate).DefaultIfEmpty().Max()
                    })
            });
        }
        return commissionSimPack;
    }

    /// <summary>The dealer figures (customer base, recharges, targets) the dealer-based calculation kept for the cycle-transaction schema.</summary>
    public async Task<List<CommissionDealerData>> GetDealerCommissionDetails(long commissionCycleTransactionID, long schemaID, string dealerCode, bool includeNonAchived)
    {
        bool anyDealer = string.IsNullOrWhiteSpace(dealerCode);
        var evaluations = await unityOfWork.EvaluationResults.ListAllAsync(e => e.CycleTransactionsId == commissionCycleTransactionID && e.CycleTransactionSchemasId == schemaID
                                                                                && (anyDealer || e.Dealer == dealerCode));
        // Dealer figures are joined through the MasterDatumID the evaluations carry. Evaluations
        // without one contribute nothing, and no evaluations at all gives an empty list.
        var masterIds = evaluations.Where(e => e.MasterDatumID.HasValue).Select(e => e.MasterDatumID.Value).Distinct().ToList();
        var dealerData = await unityOfWork.DealerCommissionDatum.ListAllAsync(d => masterIds.Contains(d.MasterDatumID));
        // TotalRecharges is converted to double for the contract, while the other figures are
        // copied as stored.
        return dealerData.Select(d => new CommissionDealerData
        {
            ID = d.ID,
            DealerCode = d.DealerCode,
            CustomerBaseCount = d.CustomerBase,
            TotalRecharges = (double)d.TotalRecharges,
            AverageRecharges = d.AverageRecharges,
            PrepaidTarget = d.PrepaidTarget,
            PostpaidTarget = d.PostpaidTarget,
            Segment = d.Segment
        }).ToList();
    }

    /// <summary>
    /// Flattens each schema together with the sales type and member type of its cycle. A null or
    /// empty result gives an empty list, and any failure is rethrown as a new Exception carrying
    /// the original message.
    /// </summary>
    public async Task<List<SchemaView>> GetAllSchemas()
    {
        List<SchemaView> schemaList = new List<SchemaView>();
        try
        {
            var result = await unityOfWork.Schemas.GetAllSchemasIncludeCycles();
            if (result != null && result.Count > 0)
                schemaList = result.Select(s => new SchemaView
                {
                    Id = s.ID,
                    Name = s.Name,
                    ChannelMemberSalesType = s.Cycle.ChannelMemberSalesType,
                    ChannelMemberType = s.Cycle.ChannelMemberType
                }).ToList();
        }
        catch (Exception ex)
        {
            throw new Exception("Error While Getting Schemas : " + ex.Message);
        }

        return schemaList;
    }

    /// <summary>
    /// cycleTransactionSchemasId is used as a cycle transaction id: it is looked up in
    /// CycleTransactions and matched on CycleTransactionsId, while schemaID is matched on
    /// CycleTransactionSchemasId. Returns false when either id is not positive, the status is not a
    /// StatusEnum value, the cycle transaction is missing or no evaluation matches the codes.
    /// </summary>
    public async Task<bool> ChangeEvaluationResultStatus(long cycleTransactionSchemasId, long schemaID, List<string> dealerCodes, long status, string changedBy)
    {
        if (!(cycleTransactionSchemasId > 0 && schemaID > 0) || !Enum.IsDefined(typeof(StatusEnum), (int)status))
        {
            return false;
        }
        try
        {
            var cycleTransaction = unityOfWork.CycleTransactions.GetById(cycleTransactionSchemasId);
            if (cycleTransaction is null)
            {
                return false;
            }
            // Distributor cycles match the codes against ParentDealerCode and skip evaluations
            // without one, while other cycles match the codes against Dealer.
            var isDistributorCycle = await IsParentHeirarchyType(cycleTransaction.ID);
            List<EvaluationResult> resultsEvaluationResults = new List<EvaluationResult>();
            if (isDistributorCycle)
            {
                var res = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionSchemasId && er.CycleTransactionSchemasId == schemaID && er.ParentDealerCode != null && dealerCodes.Contains(er.ParentDealerCode));
                resultsEvaluationResults = res.ToList();
            }
            else
            {
                var res = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionSchemasId && er.CycleTransactionSchemasId == schemaID && dealerCodes.Contains(er.Dealer));
                resultsEvaluationResults = res.ToList();
            }
            if (resultsEvaluationResults == null || !resultsEvaluationResults.Any())
            {
                return false;
            }

            // Any status other than Pay is written straight onto each matching evaluation together
            // with the change time and user. A single CompleteAsync then commits all the updates
            // together.
            if (!status.Equals((long)StatusEnum.Pay))
            {
                foreach (var evaluation in resultsEvaluationResults)
                {
                    evaluation.StatusID = status;
                    evaluation.UpdateDate = DateTime.Now;
                    evaluation.UpdatedBy = changedBy;
                    await unityOfWork.EvaluationResults.UpdateAsync(evaluation);
                }
                await unityOfWork.CompleteAsync();
                return true;
            }

            // Pay goes to the parent payout for distributor cycles, and otherwise to the child
            // payout with the transaction schema loaded by schemaID. The method returns true after
            // either call, whatever value that call returns.
            if (isDistributorCycle)
            {
                var res = await PayParentCommission(resultsEvaluationResults, changedBy, status, dealerCodes);
            }
            else
            {
                var transactionSchema = unityOfWork.CycleTransactionSchemas.GetById(schemaID);
                var res = await PayChildCommission(transactionSchema, dealerCodes);
            }
            return true;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
}
