/*
 * Computes activation-based commissions for one schedule window. ProcessCommission asks
 * GetCommissionData to run the schema's BaseQuery for the period. Each returned activation becomes
 * a CommissionElementData carrying the merited party, a suspension flag and the achieved events
 * recorded before the window end. EvaluateRules then runs every commission element of the schema
 * against each item in turn, and ProcessCommission concatenates the per-item results in the order
 * the rows came back. The constructor must have copied the schema's query texts and merited-party
 * setting before any processing, because GetCommissionData formats them into the SQL it executes.
 */
using EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using System.Workflow.Activities.Rules;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public class ActivationBaseCommissionSchemaHandler : ScheduledSchemaHandler
    {
        #region Constructors

        /// <summary>
        /// Copies the identity, query texts, brand and merited-party setting from the domain
        /// schema. baseQueryExtension takes the environment value read by the base class and later
        /// fills the fourth placeholder of BaseQuery.
        /// </summary>
        public ActivationBaseCommissionSchemaHandler(Domain.OT.Schema objSchema)
        {
            this.ID = objSchema.ID;
            this.Name = objSchema.Name;
            this.Query = objSchema.Query;
            this.BaseQuery = objSchema.CalculationSpecification.BaseQuery;
            this.BrandId = objSchema.BrandId;
            this.CommissionMerited = objSchema.CommissionMerited;
            this.baseQueryExtension = SchemaSpecificDealersQueryExtension;
        }

        #endregion

        #region Methods
        private readonly string baseQueryExtension;
        /// <summary>
        /// Read and lowercased when the handler is constructed, so the environment variable must
        /// exist. ToLower on a missing value throws and the handler cannot be created.
        /// </summary>
        private readonly string distibutorMertiedFieldName = Environment.GetEnvironmentVariable("DistributerCommisisonMertied").ToLower();

        /// <summary>
        /// Items are evaluated one at a time, each awaited before the next. An empty query result
        /// yields an empty list.
        /// </summary>
        public async override Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels)
        {
            var lstCommissionData = await GetCommissionData(startDate, endDate, unitOfWork);
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();
            foreach (var commissionData in lstCommissionData)
            {
                lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork);
                lstEvaluationResults.AddRange(lstEvaluationResult);
            }

            return lstEvaluationResults;
        }

        /// <summary>
        /// A null id leaves the value at -1. Enum.TryParse accepts any numeric string, even one
        /// with no named member, and ToString then prints the number itself.
        /// </summary>
        private string GetRequesterClassName(int? requesterClassId)
        {
            Requester proxyType = (Requester)(-1);
            if (requesterClassId != null)
                Enum.TryParse(requesterClassId.ToString(), out proxyType);

            return proxyType.ToString();
        }

        private async Task<List<CommissionElementData>> GetCommissionData(DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork)
        {
            DateTime currentDateTime = DateTime.Now;
            // Raises the command timeout to 900 on this unit of work before the long-running
            // query.
            unitOfWork.CommandTimeOut(900);

            // A suspension counts only when it is active and the current local time lies between
            // StartDate and EndDate inclusive. Its DealerCode is later compared with the merited
            // party to set the suspension flag.
            var dealerSuspensionList = this.Suspensions.Where(x => x.IsActive && currentDateTime >= x.StartDate && currentDateTime <= x.EndDate)
                .Select(p => p.DealerCode)
                .ToList();

            // BaseQuery placeholders are {0} start, {1} end (both formatted as yyyy-MM-dd
            // HH:mm:ss), {2} the schema Query and {3} the extension. If the extension is null,
            // string.Format inserts an empty string in its place.
            var result = unitOfWork.ExecuteStoreProcedure(string.Format(this.BaseQuery, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), this.Query,  this.baseQueryExtension), null);
            List<Activation> lstCommissionData = result != null ? (List<Activation>)result.ToList<List<Activation>>() : new List<Activation>();

            List<CommissionElementData> lstCommissionElementData = new List<CommissionElementData>();

            foreach (var items in lstCommissionData)
            {
                // Chooses the merited party from the schema setting. If CommissionMerited contains
                // the environment value (case-insensitive), SoldTo and its class id are used;
                // otherwise ActivatedBy and its class id are used.
                string comissionMerited = this.CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? items.SoldTo : items.ActivatedBy;
                int comissionMeritedClassId = this.CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? items.SoldToClassID : items.ActivatedByClassID;
                // Loads events per row, keeping only those dated strictly before endDate.
                // EventType is requested too because its Code keys the dictionary built below.
                var resultAchievedEvents = await unitOfWork.AchievedEvents.ListAllAsync(p => p.MasterDatumID == items.ID && p.EventDate < endDate, i => i.EventType);
                var lstAchievedCommissionableEvent = resultAchievedEvents.ToList();

                Dictionary<string, Common.DataContract.AchievedEvent> dicAchievedCommissionableEvent = new Dictionary<string, Common.DataContract.AchievedEvent>();
                // Keeps only the first event of each type code in list order. For example, two
                // events with the same code yield a single entry dated by the earlier one in the
                // list.
                lstAchievedCommissionableEvent.ForEach(p =>
                {
                    if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
                    {
                        dicAchievedCommissionableEvent.Add(p.EventType.Code, new Common.DataContract.AchievedEvent
                        {
                            Code = p.EventType.Code,
                            DateTime = p.EventDate
                        });

                    }
                });

                lstCommissionElementData.Add(new CommissionElementData
                {
                    ID = items.ID,
                    MSISDN = items.MSISDN,
                    ComissionMerited = comissionMerited,
                    ComissionMeritedClassId = comissionMeritedClassId,
                    IsComissionMeritedSuspended = dealerSuspensionList.Any(p => p == comissionMerited),
                    ActivationDate = items.ActivationDate,
                    AchievedCommissionableEvents = dicAchievedCommissionableEvent
                });
            }
            return lstCommissionElementData;
        }

        /// <summary>
        /// Returns the OK results only when at least one element returned OK and no essential
        /// element returned NOK. An essential NOK stops the loop and discards everything collected
        /// so far. A non-essential NOK, or any other result, is simply skipped.
        /// </summary>
        private async Task<List<EvaluationResult>> EvaluateRules(CommissionElementData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork)
        {
            var sch = this;
            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            bool isAllEssentialElementsExecuted = false;
            foreach (var commElement in sch.CommissionElements)
            {
                // Each element is handed the current item before it evaluates, so after the loop
                // every element still holds the last item processed.
                commElement.CommissionElementData = commissionElementData;
                var result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out EvaluationResult returnedEvaluationResutl, false);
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
        /// Rules are validated against CommissionElementData, the type this handler passes to its
        /// elements.
        /// </summary>
        public override RuleValidation GetRuleValidation()
        {
            return new RuleValidation(typeof(CommissionElementData));
        }
        #endregion
        #endregion
    }
}
