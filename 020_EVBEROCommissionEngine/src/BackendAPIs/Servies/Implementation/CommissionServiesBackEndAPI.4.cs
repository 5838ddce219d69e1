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

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation;


public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
{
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

            var commissionDataIds = evaluationResult.ToList().Select(x => x.CommissionInfOidRef).ToList();
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Get Activations for IDs : {string.Join(",", commissionDataIds)}");

            var commissionData = await unityOfWork.CommissionInfoCapture.ListAllAsync(p => commissionDataIds.Contains(p.ID));
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Total activations count is : {commissionData.Count()}");

            CommissionInfoTypes type = schema is null ? null : unityOfWork.CommissionInfoTypes.GetById(schema.CalculationSpecificationID);
            var types = await unityOfWork.CommissionInfoTypes.ListAllAsync();
            var evaluationsInfoCaptureIds = evaluationResult.Select(x => x.CommissionInfOidRef)?.Distinct().ToList();
            var evaluationsRelatedToCommissionCaptures = await unityOfWork.EvaluationResults.ListAllAsync(x => evaluationsInfoCaptureIds.Contains(x.CommissionInfOidRef));
            var channelMeberData = channelMembers.Where(x => x.ChannelMemberCode is not null && x.ChannelMemberCode.Equals(channelMemberCode)).FirstOrDefault();
            if (commissionData == null)
            {
                unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.information, $"Commission Info capture data is null");
                return commissionDetails;
            }
            List<CommissionInfoCapture> commissionDataList = commissionData.ToList();

            foreach (var infoCaptureItem in commissionDataList)
            {
                var channelMemberEvaluation = evaluationResult.Where(x => x.CommissionInfOidRef == infoCaptureItem.ID);
                var channelMemberRelatedEvaluations = evaluationsRelatedToCommissionCaptures.Where(x => x.CommissionInfOidRef == infoCaptureItem.ID).ToList();
                double elementSummaryChildVat = 0;
                double childCommission = 0;
                if (isDistributorCycle)
                {
                    var activationsIds = infoCaptureItem.ID;
                    elementSummaryChildVat = channelMemberRelatedEvaluations.ToList().Sum(x => x.ChildVat.Value);
                    childCommission = channelMemberRelatedEvaluations.Where(x=> x.CycleID != cycle.ID).ToList().Sum(x => x.Amount);
                }
                else
                    elementSummaryChildVat = 0;

                foreach (var eval in channelMemberRelatedEvaluations)
                {
                    var details = new EvaluationDataDetails();
                    if (isDistributorCycle )
                    {
                        if(eval.CycleID == cycle.ID && eval.SchemaID == schema.ID)
                        {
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
            unityOfWork.Logs.LogToDbNONAsync(0, "GetCommissionData", LogType.error, $"Messages : {ex.Message} , stackTrace : {ex.StackTrace}");
        }

        return commissionDetails;
    }

    public async Task<List<CommissionCycleView>> GetPendingCommissionCycles(string dealerCode)
    {
        return null;
    }

    public async Task<List<CommissionSIMPack>> GetCommissionSimsPack(long commissionCycle, long schemaId, string dealerCode)
    {
        List<CommissionSIMPack> commissionSimPack = new List<CommissionSIMPack>();
        return commissionSimPack;
    }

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

    public async Task<bool> ChangeEvaluationResultStatus(long cycleTransactionSchemasId, long schemaID, List<string> dealerCodes, long status, string changedBy)
    {
        if (!(cycleTransactionSchemasId > 0 && schemaID > 0) || !Enum.IsDefined(typeof(StatusEnum), (int)status))
        {
            return false;
        }
        try
        {
            var cycleTransaction = unityOfWork.CycleTransactions.GetById(cycleTransactionSchemasId);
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
