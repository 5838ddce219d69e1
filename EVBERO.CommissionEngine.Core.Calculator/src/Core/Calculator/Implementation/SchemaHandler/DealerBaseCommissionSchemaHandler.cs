/*
 * Builds one commission record per dealer for a scheduled schema and runs the schema's commission
 * elements on each record. GetCommissionData runs the base query, groups its rows by dealer code
 * and drops suspended dealers. It then adds targets and segment from the direct-channel lookup to
 * each remaining dealer, saves the dealers as MasterDatum rows and returns CommissionDealerData
 * keyed by the saved IDs. ProcessCommission evaluates those records one by one through
 * EvaluateRules and logs progress to the database throughout.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using System.Threading.Tasks;
using System.Workflow.Activities.Rules;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
    public class DealerBaseCommissionSchemaHandler : ScheduledSchemaHandler
    {
        private readonly string baseQueryExtension;
        private readonly IUnitOfWork unitOfWork;

        public DealerBaseCommissionSchemaHandler(Domain.Schema objSchema, IUnitOfWork UnitOfWork)
        {

            ID = objSchema.ID;
            Name = objSchema.Name;
            Query = objSchema.Query;
            BaseQuery = objSchema.CalculationSpecification.BaseQuery;
            CalculationSpecificationID = objSchema.CalculationSpecification.ID;
            BrandId = objSchema.BrandId;
            CommissionMerited = objSchema.CommissionMerited;
            baseQueryExtension = SchemaSpecificDealersQueryExtension;
            unitOfWork = UnitOfWork;
            // Log calls prefix their step names with this source name.
            unitOfWork.Logs.SourceName = "DealerBaseCommissionSchemaHandler";
        }

        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId,
                                                             DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels = null)
        {
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " ProcessCommission-Starting", LogType.Info, $"startdate:{startDate},endDate:{endDate}", "");
            var lstCommissionData = await GetCommissionData(commissionCycleId, startDate, endDate, unitOfWork);
            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();

            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            foreach (var commissionData in lstCommissionData)
            {
                lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork);
                lstEvaluationResults.AddRange(lstEvaluationResult);
            }

            // The closing log reports how many results were gathered across all dealers.
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " ProcessCommission-End", LogType.Info, $"NumberOfEvaluationResults:{lstEvaluationResults.Count}", "");
            return lstEvaluationResults;
        }

        private async Task<List<CommissionDealerData>> GetCommissionData(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork)
        {

            var currentDateTime = DateTime.Now;
            var dealerSuspensionList = Suspensions.Where(x => x.IsActive && x.StartDate <= currentDateTime && x.EndDate >= currentDateTime).Select(p => p.DealerCode).ToList();

            string DiscludedActivations = Environment.GetEnvironmentVariable("DiscludedActivations");

            // When the base query contains "execute" in any letter case, single quotes in Query
            // are doubled so it can sit inside a quoted SQL string. Query itself is overwritten
            // with the escaped text.
            if (BaseQuery.ToLower().Contains("execute"))
            {
                Query = Query.Replace("'", "''");
            }
            // Unlike the activation handler, this one passes date-only "yyyy-MM-dd" bounds; {2}
            // takes Query and {3} takes the dealer extension.
            var query = string.Format(BaseQuery, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"), Query, baseQueryExtension);
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Info, "GetCommissionData-PerpareQuery", query);
            var resultSalePersonCommissionData = unitOfWork.ExecuteStoreProcedure(query);

            var lstSalePersonCommissionData = resultSalePersonCommissionData != null
                ? resultSalePersonCommissionData.ToList<CommissionDealerData>().ToList()
                : new List<CommissionDealerData>();
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Info, "GetCommissionData-FetchData", $"NumberOfRecords:{lstSalePersonCommissionData.Count}");
            // Suspended codes are removed first, and each remaining dealer code becomes one datum
            // that takes ID and Segment from its first row. Example: rows for D1, D1 and D2, with
            // D2 suspended, give a single datum for D1.
            List<DealerCommissionDatum> lstDealerCommissionData = lstSalePersonCommissionData.GroupBy(d => d.DealerCode).Where(g => !dealerSuspensionList.Contains(g.Key)).Select(p => new DealerCommissionDatum()
            {
                ID = p.First().ID,
                CommissionTransactionId = commissionCycleId,
                SchemaId = ID,
                DealerCode = p.Key,
                Segment = p.First().Segment,

            }).ToList();
            var dealerCodes = lstDealerCommissionData.Select(d => d.DealerCode).Distinct().ToList();

            // Requesters for all dealer codes are looked up in one call, as of endDate.
            var requesters =  await LopkupsIntegration.GetDirectChannelMembersByCodesAndDate(dealerCodes, endDate);

            List<CommissionDealerData> lstCommissionElementData = new List<CommissionDealerData>();
            if (lstDealerCommissionData != null)
            {
                List<MasterDatum> lstCommissionData = new List<MasterDatum>();
                lstDealerCommissionData.ForEach(p =>
                {
                    var result = requesters;
                    var d = result.Where(r => r.Code == p.DealerCode)
                               .FirstOrDefault();
                    // Dealers without a requester are logged as errors and left out of both the
                    // saved data and the returned records.
                    if (d != null)
                    {
                        // AverageRecharges is TotalRecharges divided by CustomerBase. The
                        // requester's targets and segment then overwrite the values taken from the
                        // query row.
                        p.AverageRecharges = p.TotalRecharges / p.CustomerBase;
                        p.PrepaidTarget = d.PrepaidTarget;
                        p.PostpaidTarget = d.PostpaidTarget;
                        p.Segment = d.SegmentId;
                        lstCommissionData.Add(new MasterDatum() { DealerCommissionData = p, Name = "DealerCommissionData" });
                    }
                    else
                    {
                        unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Error, "GetCommissionData-FillDealerCommissionData", "requester not exist:" + p.DealerCode);
                    }
                });
                // The data is saved before the next loop, so the IDs copied into the returned
                // records are read from the persisted MasterDatum entries.
                await unitOfWork.MasterData.AddRangeAsync(lstCommissionData);
                await unitOfWork.CompleteAsync();
                lstCommissionData.ForEach(p =>

                {
                    var result = requesters;

                    var d = result.Where(r => r.Code == p.DealerCommissionData.DealerCode)
                               .FirstOrDefault();

                    // The dealer itself is the merited party, and TargetExceedDifference starts at
                    // 0.
                    lstCommissionElementData.Add(new CommissionDealerData()
                    {
                        ID = p.ID,
                        DealerCode = p.DealerCommissionData.DealerCode,
                        ComissionMerited = p.DealerCommissionData.DealerCode,
                        Segment = p.DealerCommissionData.Segment,
                        TargetExceedDifference = 0,
                    });
                });
            }
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Error, "GetCommissionData-Complete", $"NumberOfCommissionElements:{lstCommissionElementData.Count}");
            return lstCommissionElementData;

        }

        /// <summary>
        /// Elements run in ascending Ordinal, and each result is logged. An essential element
        /// returning NOT_PASSED stops the loop and the dealer yields nothing, while results other
        /// than PASSED are skipped. Passing results are returned only when at least one element
        /// passed and no essential element failed.
        /// </summary>
        private async Task<List<EvaluationResult>> EvaluateRules(CommissionDealerData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork)
        {
            var sch = this;
            var evaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            bool isAllEssentialElementsExecuted = false;
            foreach (CommissionElementHandler commElement in sch.CommissionElements.OrderBy(p => p.Ordinal))
            {
                // Each element receives this dealer's data before it evaluates, so the elements
                // keep the last record they processed.
                commElement.CommissionElementData = commissionElementData;
                EvaluationResult returnedEvaluationResutl;
                Result result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out returnedEvaluationResutl, false);
                await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-EvaluateRules", LogType.Info, $"Element:{commElement.Name},result:{result.ToString()},IsEssential:{commElement.IsEssential}", "");
                if (commElement.IsEssential && result == Result.NOT_PASSED)
                {
                    isAllEssentialElementsExecuted = false;
                    break;
                }
                if (result == Result.PASSED)
                {
                    isAllEssentialElementsExecuted = true;
                    evaluationResults.Add(returnedEvaluationResutl);
                    returnedEvaluationResutl = null;
                }
            }
            if (isAllEssentialElementsExecuted)
            {

                foreach (var item in evaluationResults)
                {
                    lstEvaluationResult.Add(item);
                }
            }

            return lstEvaluationResult;
        }
        /// <summary>
        /// Rules are validated against CommissionDealerData, the record type these elements
        /// receive.
        /// </summary>
        public override RuleValidation GetRuleValidation()
        {
            return new RuleValidation(typeof(CommissionDealerData));
        }
    }
}
