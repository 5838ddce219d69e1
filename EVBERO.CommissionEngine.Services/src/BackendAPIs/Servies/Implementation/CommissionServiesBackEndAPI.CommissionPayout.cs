/*
 * Builds the commission payout report: payout transactions are filtered by date, status, cycle
 * frequency and, optionally, by dealers resolved from the lookup service. The evaluation results
 * linked to those payouts are loaded once. Each payout becomes one report row with per-dealer
 * summaries, per-element totals and the captured activity records behind each evaluation. Schema,
 * element and info-type tables are read once and looked up in memory, while capture records are
 * queried per dealer inside the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using Core = EVBERO.CommissionEngine.Core.Domain;
using EVBERO.Utilities.Common;
using System.Linq;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EFCore.BulkExtensions;
using Dummy = EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        public async Task<List<PayoutCommissionReport>> GetCommissionPayout(DateTime? dateFrom, DateTime? dateTo, string dealer, int paymentStatus,
            string distributor, string area, int regionId, int segmentId, int cycleFrequencyId)
        {

            List<PayoutCommissionReport> Data =
                new List<PayoutCommissionReport>();
            try
            {
                // Makes the upper bound inclusive of the whole day: midnight of a day becomes
                // 23:59:59.999 of that same day.
                if (dateTo != null)
                    dateTo = dateTo.Value.AddDays(1).AddMilliseconds(-1);

                List<Dummy::RequesterDto> dealers = new List<Dummy::RequesterDto>();
				
				List<string> dealersCode =new List<string>();

                // Dealer filtering applies when any of dealer, distributor, area (other than null
                // or "0"), a positive region or a positive segment is given.
                var hasDealercriteria = !string.IsNullOrWhiteSpace(dealer)
                    || !string.IsNullOrWhiteSpace(distributor)
                    || (area != null && area != "0")
                    || regionId > 0
                    || segmentId > 0;
                if (hasDealercriteria)
                {
                    // The filter values are resolved into dealer codes by the lookup service; a
                    // null reply leaves the code list empty while the flag stays true for the
                    // repository query.
                    dealers = await LopkupsIntegration.GetRequesterDetailsWithFilter(dealer, distributor, area, regionId, segmentId);
					if (dealers != null)
                        dealersCode = dealers.Select(x => x.Code).ToList();
                }


                // Debug entries are written without awaiting, so report building does not wait on
                // logging.
                unityOfWork.Logs.LogToDbNONAsync(0, "Get Commission Payout", LogType.Debug, $"has dealer values is : {hasDealercriteria}", "");
                var payoutTransactions = await unityOfWork.PayoutTransactions.GetPayoutTransactionsInclude(dateFrom, dateTo, dealer,
                    paymentStatus, cycleFrequencyId, hasDealercriteria, dealersCode);

                unityOfWork.Logs.LogToDbNONAsync(0, "Get Commission Payout", LogType.Debug, $"Get Commisison Payouts Total Payouts Counts : {payoutTransactions.Count()}", "");
                var payoutIds = payoutTransactions.Select(x => x.ID).ToList();
                unityOfWork.Logs.LogToDbNONAsync(0, "Get Commission Payout", LogType.Debug, $"Get Commisison Payouts All IDs : {String.Join(",",payoutIds)}", "");

                // Evaluation results for every selected payout are loaded in one query and later
                // split per payout in memory.
                var payoutTransactionDetails = await unityOfWork.EvaluationResults.ListAllAsync(x =>
                        x.PayoutTransactionID != null && payoutIds.Contains(x.PayoutTransactionID.Value));

                if (payoutTransactions != null && payoutTransactions.Count > 0)
                {
                    var schemasIds = payoutTransactions.ToList().Select(p => p.SchemaID).ToList();

                    var payoutGrouped = payoutTransactions.GroupBy(p => p.DealerCode);
                    var schema = await unityOfWork.Schemas.ListAllAsync(x => schemasIds.Contains(x.ID));
                    var elements = await unityOfWork.Elements.ListAllAsync();
                    var infoTypes = await unityOfWork.CommissionInfoTypes.ListAllAsync();
                    // Payouts are grouped by dealer code, but each transaction still yields its
                    // own report row, so the grouping only sets the output order.
                    foreach (var payouts in payoutGrouped)
                    {
                        var payoutList = payouts.ToList();
                        foreach (var tr in payoutList)
                        {
                            PayoutCommissionReport main = new PayoutCommissionReport();
                            List<CommissionSumary> CommissionSummary = new List<CommissionSumary>();

                            // Amounts are formatted to three decimals, e.g. 12.5 becomes "12.500".
                            main.Amount = string.Format("{0:0.000}", tr.Amount);
                            main.GrossAmount = string.Format("{0:0.000}", tr.GrossAmount);
                            // Cycle identifiers come from the first evaluation linked to the
                            // payout; with none linked they are left as empty strings.
                            var payoutEvaluation = payoutTransactionDetails.Where(evaluation => evaluation.PayoutTransactionID == tr.ID).FirstOrDefault();
                            // First throws when the payout's schema is not among the loaded
                            // schemas, which ends the whole report through the catch.
                            var sche = schema.Where(s => s.ID == tr.SchemaID).First();
                            main.CycleTransaction = payoutEvaluation?.CycleTransactionsId == null ? "" : payoutEvaluation?.CycleTransactionsId.ToString();
                            main.CycleTransactionSchema = payoutEvaluation?.CycleTransactionSchemasId == null ? "" : payoutEvaluation?.CycleTransactionSchemasId.ToString();
                            main.Cycle = payoutEvaluation != null ? payoutEvaluation.CycleID.ToString() : "";
                            main.Schema = sche.Name;
                            main.CycleDate = tr.CreatedDate.ToString("yyyy-MM-dd");
                            main.Dealer = tr.DealerCode;
                            main.Status = ((PaymentStatusEnum)tr.PaymentStatusId).ToString();
                            // CommissionMeritedClassId is a comma-separated list of Requester
                            // values, each shown by its enum name with underscores as spaces and
                            // joined with ", ".
                            main.DistributionChannel =
                                string.Join(", ", sche.CommissionMeritedClassId.Split(',').Select(c => ((Requester)int.Parse(c)).ToString().Replace("_", " ")));
                            main.PaidAs = sche.PaymentMethod.HasValue ? ((PaymentMethod)sche.PaymentMethod.Value).ToString() : "";
                            main.PaymentDate = tr.LastUpdateDate;
                            main.ref_trx_id = tr.RefTrxId == null ? "" : tr.RefTrxId;

                            var payoutEvaluationGrouped = payoutTransactionDetails.Where(evaluation => evaluation.PayoutTransactionID == tr.ID).ToList();
                            // One summary is built for each distinct dealer found in this payout's
                            // evaluations.
                            var group = payoutEvaluationGrouped.Select(evaluation => evaluation.Dealer).Distinct().ToList();
                            List<CommissionInfoCapture> commissionCapture = new List<CommissionInfoCapture>();
                            foreach (var dealerCode in group)
                            {
                                var evaluationByDealer = payoutEvaluationGrouped.FindAll(x => x.Dealer == dealerCode);

                                List<SumaryElementDetails> sumaryDetails = new List<SumaryElementDetails>();

                                // Per-element totals sum Amount, ChildVat and ParentVat of that
                                // element's evaluations, with ParentCode taken from the first of
                                // them.
                                var summaryElementIds = evaluationByDealer.Select(x => x.ElementID).Distinct().ToList();
                                var statusIds = evaluationByDealer.Select(x => x.StatusID).Distinct().ToList();

                                foreach (var summaryElement in summaryElementIds)
                                {
                                    var elementEvaluationDetilas = evaluationByDealer.FindAll(x => x.ElementID == summaryElement);
                                    sumaryDetails.Add(new SumaryElementDetails
                                    {
                                        Amount = string.Format("{0:0.000}", elementEvaluationDetilas.Sum(x => x.Amount)).ToString(),
                                        ChildAmount = string.Format("{0:0.000}", elementEvaluationDetilas.Sum(x => x.ChildVat)).ToString(),
                                        ParentAmount = string.Format("{0:0.000}", elementEvaluationDetilas.Sum(x => x.ParentVat)).ToString(),
                                        ParentCode = elementEvaluationDetilas[0].ParentDealerCode,
                                        Id = summaryElement.ToString(),
                                        Name = elements.Where(element => element.ID == summaryElement).First().Name,
                                        ChildVat = RoundDouble(elementEvaluationDetilas.Where(x => x.ChildVat != null)
                                        .Sum(x => x.ChildVat.Value)),
                                        Vat = RoundDouble(elementEvaluationDetilas.Where(x => x.ParentVat != null)
                                            .Sum(x => x.ParentVat.Value)),
                                    });
                                }

                                CommissionInfoTypes? commissionInfoType = sche == null ? null
                                    : infoTypes.FirstOrDefault(x => x.ID == sche.CalculationSpecificationID);

                                List<EvaluationDataDetails> evaluationDataDetails = new List<EvaluationDataDetails>();

                                var commissionDataIds = evaluationByDealer.ToList().Select(x => x.CommissionInfOidRef).ToList();
                                // Capture records are queried once per dealer inside the loops.
                                var commissionData = await unityOfWork.CommissionInfoCapture.ListAllAsync(p => commissionDataIds.Contains(p.ID));
                                if (commissionData != null)
                                {
                                    commissionCapture = commissionData.ToList();
                                    foreach (var item in commissionCapture)
                                    {
                                        // When several evaluations reference the same capture
                                        // record, only the first supplies the commission amount
                                        // and detail id.
                                        var evaluation = evaluationByDealer.First(x => x.CommissionInfOidRef == item.ID);
                                        var evaluationData = new EvaluationDataDetails
                                        {
                                            ActivityType = commissionInfoType == null ? "" : commissionInfoType.Description,
                                            AdjustmentAmount = item.Amount.ToString(),
                                            CommissionAmount = evaluation.Amount.ToString(),
                                            OrderId = item != null && item.RecordId != null ? item.RecordId.ToString() : "",
                                            Plan =
                                                item != null && item.PlanName != null ? item.PlanName : "",
                                            MSISDN =
                                                item != null && item.FDN_MSISDN != null ? item.FDN_MSISDN : "",
                                            PlanPrice = item != null ? item.Amount.ToString() : "",
                                            Code = item != null ? item.DealerCode : "",
                                            DetailedId = evaluation.ID.ToString()
                                        };
                                        evaluationDataDetails.Add(evaluationData);
                                    }
                                }

                                CommissionSumary commission = new CommissionSumary()
                                {
                                    CommissionDataID = evaluationByDealer.First().ID.ToString(),
                                    Code = dealerCode,
                                    Distributor = "",
                                    Achievements = "0",
                                    Target = "0",
                                    Status = statusIds.Count > 1 ? ((StatusEnum)(int)StatusEnum.Multi).ToString() : ((StatusEnum)statusIds.First()).ToString(),
                                    TotalCommissionAmount = string.Format("{0:0.000}", evaluationByDealer.Sum(x => x.Amount)).ToString(),
                                    ChildVat = RoundDouble(evaluationByDealer.Where(x => x.ChildVat != null)
                                        .Sum(x => x.ChildVat.Value)),
                                    Vat = RoundDouble(evaluationByDealer.Where(x => x.ParentVat != null)
                                        .Sum(x => x.ParentVat.Value)),
                                    SumaryElements = sumaryDetails,

                                    Trx_Type = sche == null ? "" :
                                                sche.CalculationSpecificationID == 1 ||
                                                sche.CalculationSpecificationID == 2 ||
                                                sche.CalculationSpecificationID == 3 ?
                                                    "activation" :
                                                sche.CalculationSpecificationID == 4 ? "upgrade" : "bill payment",
                                    IsPaymentTransfered = tr.PaymentStatusId == ((int)PaymentStatusEnum.Paid) ? "true" : "false",
                                    SchemaType = commissionInfoType != null ? commissionInfoType.Description : "",
                                    Activities = evaluationDataDetails
                                };
                                CommissionSummary.Add(commission);
                            }
                            // commissionCapture is replaced for each dealer, so MSISDN and account
                            // come from the captures of the last dealer processed.
                            var MSIDN = commissionCapture.FirstOrDefault(x => x.FDN_MSISDN != null);
                            var AccountBillNO = commissionCapture.FirstOrDefault(x => x.AccountId != null || x.BillNo != null);
                            main.CommissionSummary = CommissionSummary;
                            // The row is added before its remaining fields are set, which works
                            // because the list holds the same object.
                            Data.Add(main);
                            main.MSISDN = MSIDN != null ? MSIDN.FDN_MSISDN : "";
                            // AccountId is preferred, falling back to BillNo from the first
                            // capture that has either.
                            main.AccountId = AccountBillNO != null ? AccountBillNO.AccountId != null ? AccountBillNO.AccountId : AccountBillNO.BillNo : "";
                            main.Vat = CommissionSummary.Sum(x => x.Vat);
                            main.ChildVat = CommissionSummary.Sum(x => x.ChildVat);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                var e = exp;
                // Rethrows with the original stack trace, so callers see the failing call rather
                // than an empty report.
                throw;
            }

            return Data;
        }
        
    }
}
