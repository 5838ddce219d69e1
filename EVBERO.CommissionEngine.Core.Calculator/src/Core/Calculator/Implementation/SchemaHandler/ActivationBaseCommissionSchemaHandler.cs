/*
 * Turns activations within a date window into commission results for a scheduled schema.
 * GetCommissionData runs the schema's base query and maps each activation to a
 * CommissionElementData that holds the merited dealer, a suspension flag and the first achieved
 * event for each event code. ProcessCommission then passes each record to EvaluateRules, which
 * runs the schema's commission elements on it and gathers their passing results. The elements are
 * shared: each record is written into them before they evaluate, so records are handled one at a
 * time.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
    public class ActivationBaseCommissionSchemaHandler : ScheduledSchemaHandler
    {        
        private readonly string baseQueryExtension;
        /// <summary>
        /// Lower-cased marker, read once from the environment. When CommissionMerited contains it,
        /// the distributor (SoldTo) is credited instead of the activating dealer.
        /// </summary>
        private readonly string distibutorMertiedFieldName = System.Environment.GetEnvironmentVariable("DistributerCommisisonMertied").ToLower();

        #region ------------REGION CONSTRUCTOR-------------

        public ActivationBaseCommissionSchemaHandler(Domain.Schema objSchema)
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

        /// <summary>
        /// Records are awaited in sequence and their results are appended in record order. A record
        /// that fails its rules adds nothing.
        /// </summary>
        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels = null)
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
        #region Privates

        /// <summary>
        /// A null ID gives "None". A number with no named Requester member still parses, so its
        /// digits come back as text.
        /// </summary>
        private string GetRequesterClassName(int? requesterClassId)
        {
            Requester _requester = Requester.None;
            if (requesterClassId != null)
            {
                Enum.TryParse<Requester>(requesterClassId.ToString(), out _requester);
            }

            return _requester.ToString();
        }

        private async Task<List<CommissionElementData>> GetCommissionData(DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork)
        {
          
            var currentDateTime = System.DateTime.Now;
            DataTable dt;
            List<CommissionElementData> lstCommissionElementData = new List<CommissionElementData>();
            unitOfWork.CommandTimeOut(Convert.ToInt32(900));
            // A suspension counts only when it is active and the current time lies between
            // StartDate and EndDate, with both ends included.
            var dealerSuspensionList = base.Suspensions.Where(x => x.IsActive == true && currentDateTime >= x.StartDate && currentDateTime <= x.EndDate).Select(p => p.DealerCode).ToList();
            // BaseQuery is a format string: {0} and {1} get the window bounds as "yyyy-MM-dd
            // HH:mm:ss", {2} gets the schema's Query and {3} gets the dealer extension. Any
            // literal braces in BaseQuery must therefore be doubled.
            dt = unitOfWork.ExecuteStoreProcedure(string.Format(BaseQuery,
                   startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), Query, baseQueryExtension), null);
            
            List<EVBERO.CommissionEngine.Core.Domain.Activation> lstCommissionData = dt != null ? dt.ToList<EVBERO.CommissionEngine.Core.Domain.Activation>().ToList() : new List<EVBERO.CommissionEngine.Core.Domain.Activation>();
            foreach (var items in lstCommissionData)
            {
                // Example: CommissionMerited "Distributor" with the marker "distributor" selects
                // SoldTo and SoldToClassID. Without a match, ActivatedBy and ActivatedByClassID
                // are used.
                var comissionMerited = base.CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? items.SoldTo : items.ActivatedBy;
                var comissionMeritedClassId = base.CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? items.SoldToClassID : items.ActivatedByClassID;
                // Only events strictly before endDate count. EventType is loaded because its Code
                // keys the dictionary below.
                var resultAchievedEvents = await unitOfWork.AchievedEvents.ListAllAsync(
                   p => p.MasterDatumID == items.ID && p.EventDate < endDate,
                  i => i.EventType);
                var lstAchievedCommissionableEvent = resultAchievedEvents.ToList();
                Dictionary<string, CommissionEngine.Common.DataContract.AchievedEvent> dicAchievedCommissionableEvent = new();
                lstAchievedCommissionableEvent.ForEach(p =>
                {
                    // When an event code repeats, the first event returned is kept and later ones
                    // are ignored.
                    if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
                    {
                        dicAchievedCommissionableEvent.Add(p.EventType.Code,
                            new CommissionEngine.Common.DataContract.AchievedEvent
                            {
                                Code = p.EventType.Code,
                                DateTime = p.EventDate
                            });
                    }
                });

                // Suspended dealers stay in the list. Only the flag marks them, and it is set on
                // an exact code match.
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
        /// Elements run in list order. An essential element returning NOT_PASSED ends the loop and
        /// the record yields nothing, while results other than PASSED are skipped. Example: if A
        /// passes and then essential B fails, the list is empty; if A fails and then B passes, only
        /// B's result is returned.
        /// </summary>
        private async Task<List<EvaluationResult>> EvaluateRules(CommissionElementData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork)
        {
            var sch = this;
            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            bool isAllEssentialElementsExecuted = false;
            foreach (var commElement in sch.CommissionElements)
            {
                commElement.CommissionElementData = commissionElementData;
                var result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out EvaluationResult returnedEvaluationResutl, false);
                if (commElement.IsEssential && result == Result.NOT_PASSED)
                {
                    isAllEssentialElementsExecuted = false;
                    break;
                }
                if (result != Result.PASSED)
                {
                    continue;
                }

                isAllEssentialElementsExecuted = true;
                evaluationResults.Add(returnedEvaluationResutl);
                returnedEvaluationResutl = null;
            }
            if (isAllEssentialElementsExecuted == true)
            {
                evaluationResults.ToList().ForEach(item =>
                {
                    lstEvaluationResult.Add(item);
                });
            }

            return lstEvaluationResult;
        }
        #endregion

        /// <summary>
        /// Rule expressions are checked against the members of CommissionElementData.
        /// </summary>
        public override System.Workflow.Activities.Rules.RuleValidation GetRuleValidation()
        {
            return new System.Workflow.Activities.Rules.RuleValidation(typeof(EVBERO.CommissionEngine.Common.DataContract.CommissionElementData));
        }
    }
}
