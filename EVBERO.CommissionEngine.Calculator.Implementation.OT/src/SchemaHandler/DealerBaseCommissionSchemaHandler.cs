/*
 * Computes commissions per dealer rather than per activation. GetCommissionData runs the schema
 * query and groups the rows by DealerCode. It enriches each dealer with targets and segment from
 * the direct-channel lookup and saves one MasterDatum per dealer that the lookup knows. It then
 * builds a CommissionDealerData from each saved record. EvaluateRules runs the schema's elements
 * in Ordinal order against each dealer, and ProcessCommission concatenates the results. Progress
 * and missing dealers are written to the database log under the source name the constructor sets.
 */
using EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using System.Workflow.Activities.Rules;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public class DealerBaseCommissionSchemaHandler : ScheduledSchemaHandler
    {
        #region Constructors
        /// <summary>
        /// Filled from the base-class environment value and passed as the fourth placeholder of
        /// BaseQuery.
        /// </summary>
        private readonly string baseQueryExtension;
        private readonly IUnitOfWork unitOfWork;
        /// <summary>
        /// Besides copying the schema settings, this also records CalculationSpecificationID and
        /// sets the log source name on the injected unit of work.
        /// </summary>
        public DealerBaseCommissionSchemaHandler(Domain.OT.Schema objSchema, IUnitOfWork UnitOfWork)
        {
            this.ID = objSchema.ID;
            this.Name = objSchema.Name;
            this.Query = objSchema.Query;
            this.BaseQuery = objSchema.CalculationSpecification.BaseQuery;
            this.CalculationSpecificationID = objSchema.CalculationSpecification.ID;
            this.BrandId = objSchema.BrandId;
            this.CommissionMerited = objSchema.CommissionMerited;
            this.baseQueryExtension = SchemaSpecificDealersQueryExtension;
            this.unitOfWork = UnitOfWork;
            this.unitOfWork.Logs.SourceName = "DealerBaseCommissionSchemaHandler";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Works through the unitOfWork argument, not the field set in the constructor. Its log
        /// lines carry whatever SourceName that argument holds.
        /// </summary>
        public async override Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels)
        {
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName +  " ProcessCommission-Starting", LogType.Info, $"startdate:{startDate},endDate:{endDate}", "");

            var lstCommissionData = await GetCommissionData(commissionCycleId, startDate, endDate, unitOfWork);

            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            foreach (var commissionData in lstCommissionData)
            {
                lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork);
                lstEvaluationResults.AddRange(lstEvaluationResult);
            }
            await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " ProcessCommission-End", LogType.Info, $"NumberOfEvaluationResults:{lstEvaluationResult.Count}", "");
            return lstEvaluationResults;
        }

        /// <summary>
        /// Runs in three stages: query the rows, collapse them to one datum per dealer, then
        /// persist and convert. Dealers missing from the lookup are logged and dropped, so they
        /// never reach rule evaluation.
        /// </summary>
        private async Task<List<CommissionDealerData>> GetCommissionData(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork)
        {
            DateTime currentDateTime = DateTime.Now;

            var dealerSuspensionList = this.Suspensions.Where(x => x.IsActive
            && x.StartDate >= currentDateTime && x.EndDate <= currentDateTime)
                .Select(p => p.DealerCode)
                .ToList();
            string DiscludedActivations = Environment.GetEnvironmentVariable("DiscludedActivations");
            // When the base query runs its text through EXECUTE, single quotes in Query are
            // doubled so it can sit inside a quoted SQL literal. The doubled text is written back
            // to this.Query.
            if (this.BaseQuery.ToLower().Contains("execute"))
            {
                this.Query = this.Query.Replace("'", "''");
            }
            // Dates are passed with no time part here, as yyyy-MM-dd. The activation handlers pass
            // the full time.
            var query = string.Format(BaseQuery, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"), this.Query,  this.baseQueryExtension);
            unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Info, "GetCommissionData-PerpareQuery", query);
            var resultSalePersonCommissionData = unitOfWork.ExecuteStoreProcedure(query);
            List<CommissionDealerData> lstSalePersonCommissionData = resultSalePersonCommissionData != null ? (List<CommissionDealerData>)resultSalePersonCommissionData.ToList<List<CommissionDealerData>>() : new List<CommissionDealerData>();
            unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Info, "GetCommissionData-FetchData", $"NumberOfRecords:{lstSalePersonCommissionData.Count}");

            // One datum is built per DealerCode, taking ID and Segment from the first row of the
            // group. For example, three rows for the same dealer give a single datum with the
            // first row's ID.
            List<DealerCommissionDatum> lstDealerCommissionData = lstSalePersonCommissionData
                .GroupBy(d => d.DealerCode)
                .Select(p => new DealerCommissionDatum
                {
                    ID = p.First().ID,
                    CommissionTransactionId = commissionCycleId,
                    SchemaId = this.ID,
                    DealerCode = p.Key,
                    Segment = p.First().Segment
                })
                .ToList();
            var dealerCodes = lstDealerCommissionData.Select(d => d.DealerCode).Distinct().ToList();

            // Requester data is looked up for all distinct dealer codes at once, as of the window
            // end date.
            var requesters = await LopkupsIntegration.GetDirectChannelMembersByCodesAndDate(dealerCodes, endDate);

            List<CommissionDealerData> lstCommissionElementData = new List<CommissionDealerData>();
            if (lstDealerCommissionData != null)
            {
                List<MasterDatum> lstCommissionData = new List<MasterDatum>();
                lstDealerCommissionData.ForEach(p => 
                {
                    var requester = requesters.Where(r => r.Code == p.DealerCode).FirstOrDefault();
                    if (requester != null)
                    {
                        // Divides TotalRecharges by CustomerBase; for example, 900 and 30 give 30.
                        // The targets and segment are then overwritten with the requester's
                        // values.
                        p.AverageRecharges = (p.TotalRecharges / p.CustomerBase);
                        p.PrepaidTarget = requester.PrepaidTarget;
                        p.PostpaidTarget = requester.PostpaidTarget;
                        p.Segment = requester.SegmentId;
                        lstCommissionData.Add(new MasterDatum
                        {
                            DealerCommissionData = p,
                            Name="DealerCommissionData"
                        });
                    }
                    else
                    {
                        unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Error, "GetCommissionData-FillDealerCommissionData", "requester not exist:" + p.DealerCode);

                    }
                });

                // The save must run before the conversion below, because each CommissionDealerData
                // takes its ID from the MasterDatum after CompleteAsync.
                await unitOfWork.MasterData.AddRangeAsync(lstCommissionData);
                await unitOfWork.CompleteAsync();
                
                lstCommissionData.ForEach(p => 
                {
                    var requester = requesters.Where(r => r.Code == p.DealerCommissionData.DealerCode).FirstOrDefault();
                    // The dealer code also serves as the merited party, and TargetExceedDifference
                    // starts at 0.
                    lstCommissionElementData.Add(new CommissionDealerData
                    {
                        ID = p.ID,
                        DealerCode = p.DealerCommissionData.DealerCode,
                        ComissionMerited = p.DealerCommissionData.DealerCode,
                        Segment = p.DealerCommissionData.Segment,
                        TargetExceedDifference = 0,                        
                    });
                });


            }
            unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName, LogType.Error, "GetCommissionData-Complete", $"NumberOfCommissionElements:{lstCommissionElementData.Count}");
            return lstCommissionElementData;
        }
        /// <summary>
        /// Elements run in ascending Ordinal. For example, with ordinals 2 and 1, the element with
        /// 1 runs first; if it is essential and returns NOK, the other never runs. Results come
        /// back only when at least one element returned OK and no essential element returned NOK.
        /// </summary>
        private async Task<List<EvaluationResult>> EvaluateRules(CommissionDealerData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork)
        {
            var sch = this;
            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            bool isAllEssentialElementsExecuted = false;
            foreach (var commElement in sch.CommissionElements.OrderBy(p=>p.Ordinal))
            {
                commElement.CommissionElementData = commissionElementData;
                var result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out EvaluationResult returnedEvaluationResutl, false);
                await unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-EvaluateRules", LogType.Info, $"Element:{commElement.Name},result:{result.ToString()},IsEssential:{commElement.IsEssential}", "");
                if (commElement.IsEssential && result == Result.NOK)
                {
                    isAllEssentialElementsExecuted = false;
                    break;
                }
                else if (result == Result.OK)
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

        #region implement abstract methods
        /// <summary>
        /// Rules are validated against CommissionDealerData, the type this handler passes to its
        /// elements.
        /// </summary>
        public override RuleValidation GetRuleValidation()
        {
            return new RuleValidation(typeof(CommissionDealerData));
        }
        #endregion
        #endregion
    }
}
