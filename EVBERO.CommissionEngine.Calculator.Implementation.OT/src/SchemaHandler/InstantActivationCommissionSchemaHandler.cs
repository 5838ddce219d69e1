/*
 * Evaluates instant activation commissions through three entry points. The batch overload loads
 * every activation the base query returns for an achieved-event type range. It attaches each one's
 * achieved events, keeps only those whose activating dealer appears in the direct-channel lookup,
 * and evaluates them all. The single-subscriber overload queries one IMSI, builds one
 * CommissionElementData and evaluates it as the given dealer with the given record id.
 * ProcessInstantCommission skips the database entirely and evaluates a CommissionElementData
 * deserialized from JSON. Each path passes through the same EvaluateRules, which logs per element
 * only when an instant request id is given.
 */
using AutoMapper;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Workflow.Activities.Rules;
using AchievedEvent = EVBERO.CommissionEngine.Common.DataContract.AchievedEvent;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public class InstantActivationCommissionSchemaHandler : InstantSchemaHandler
    {
        /// <summary>
        /// Used only by the constructor to set the log source name. The methods log through their
        /// own unitOfWork arguments.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        /// <summary>
        /// Fixed text matched case-insensitively against CommissionMerited. For example, a setting
        /// of "Distributor" makes SoldTo the merited party.
        /// </summary>
        private readonly string distibutorMertiedFieldName = "distributor";

        public InstantActivationCommissionSchemaHandler(Core.Domain.Schema objSchema, IUnitOfWork UnitOfWork)
        {
            this.ID = objSchema.ID;
            this.Name = objSchema.Name;
            this.Query = objSchema.Query;
            this.BaseQuery = objSchema.CalculationSpecification.BaseQuery;
            this.BrandId = objSchema.BrandId;
            this.CommissionMerited = objSchema.CommissionMerited;
            unitOfWork = UnitOfWork;
            unitOfWork.Logs.SourceName = "InstantActivationCommissionSchemaHandler";
        }

        /// <summary>
        /// This is the batch path: one GetCommissionData call, then each item is evaluated in turn
        /// and the results are concatenated.
        /// </summary>
        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID, IUnitOfWork unitOfWork)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResults = new List<EvaluationResult>();

            List<CommissionElementData> lstCommissionData = await GetCommissionData(commissionCycleId, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID, unitOfWork);
            foreach (var commissionData in lstCommissionData)
            {
                lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork);
                lstEvaluationResults.AddRange(lstEvaluationResult);
            }
            return lstEvaluationResults;
        }

        /// <summary>
        /// Most dealer arguments are only passed through for logging. dealers and the dates are not
        /// used to filter anything here.
        /// </summary>
        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID, long commissionDataID, List<RequesterDto> dealers)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            List<CommissionElementData> lstCommissionData = GetCommissionData(commissionCycleId, startDate, endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID);
            // The first built item is evaluated as dealerCode with commissionDataID as its ID,
            // whatever the schema's merited setting would have chosen.
            var commissionData = lstCommissionData.FirstOrDefault();
            commissionData.ComissionMerited = dealerCode;
            commissionData.ID = commissionDataID;
            lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork, instantCommissionRequestID);
            if (lstCommissionData.Count > 1)
            {
                lstCommissionData.Remove(commissionData);
                foreach (var commissionDataObj in lstCommissionData)
                {
                    lstEvaluationResult = await EvaluateRules(commissionDataObj, commissionCycleId, unitOfWork, instantCommissionRequestID);
                }
            }
            return lstEvaluationResult;
        }

        /// <summary>
        /// Evaluates a payload serialized from CommissionElementData with no query. Only
        /// ComissionMerited is replaced, with dealerCode.
        /// </summary>
        public override async Task<List<EvaluationResult>> ProcessInstantCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID, string data)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            var commissionData = JsonConvert.DeserializeObject<CommissionElementData>(data);
            commissionData.ComissionMerited = dealerCode;
            commissionData.ID = commissionData.ID;
            lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork, instantCommissionRequestID);
            return lstEvaluationResult;
        }

        /// <summary>
        /// Returns "N/A" whether or not an id is given.
        /// </summary>
        private string GetRequesterClassName(int? requesterClassId)
        {
            var className = "N/A";
            if (!requesterClassId.HasValue)
                return className;

            return className;
        }

        #region GetCommissionData Functions

        /// <summary>
        /// Fetches the activation for one IMSI and passes only the first matching row on to the
        /// builder overload.
        /// </summary>
        private List<CommissionElementData> GetCommissionData(long commissionCycleId, DateTime startDate,
                                                            DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID)
        {
            // Placeholders are {0} start, {1} end, {2} Query with its quotes doubled, and {3} the
            // IMSI wrapped in doubled quotes with each of its own quotes quadrupled. That extra
            // level of quoting survives one more layer of embedding than Query gets. Placeholders
            // {4} to {7} are null, which formats as empty.
            string qry = string.Format(BaseQuery, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), Query.Replace("'", "''"), string.Format("''{0}''", string.Join("','", IMSI?.Replace("'", "''''"))), null, null, null, null);
            unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-PrepareQuere", LogType.Info, instantCommissionRequestID, 0, qry);
            ActivationWithOrder commissionData = new ActivationWithOrder();
            var data = unitOfWork.ExecuteQuery(qry);
            // With no rows, an empty ActivationWithOrder is used instead, so the builder still
            // produces one item.
            List<ActivationWithOrder> lstCommissionData = data != null && data.Rows.Count > 0 ? data.ToList<ActivationWithOrder>() : new List<ActivationWithOrder>();
            commissionData = lstCommissionData != null && lstCommissionData.Count > 0 ? lstCommissionData.FirstOrDefault() : new ActivationWithOrder();

            return GetCommissionData(commissionCycleId, startDate, endDate, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, commissionData, unitOfWork, instantCommissionRequestID);
        }

        /// <summary>
        /// Always returns at most one item, built from the single activation passed in. A null
        /// activation returns an empty list.
        /// </summary>
        private List<CommissionElementData> GetCommissionData(long commissionCycleId, DateTime startDate,
                                                            DateTime endDate, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, ActivationWithOrder commissionData, IUnitOfWork unitOfWork, long instantCommissionRequestID)
        {
            DateTime currentDateTime = DateTime.Now;
            unitOfWork.CommandTimeOut(900);
            // A suspension counts only when it is active and now lies between StartDate and
            // EndDate inclusive.
            List<string> dealerSuspensionList = Suspensions.Where(x => (x.IsActive == true) && (currentDateTime >= x.StartDate && currentDateTime <= x.EndDate)).Select(p => p.DealerCode).ToList();
            List<CommissionElementData> lstCommissionElementData = new List<CommissionElementData>();
            if (commissionData == null)
                return lstCommissionElementData;
            // Events are loaded for this master datum. They are then filtered again on
            // MasterDatumID before being keyed by event type code, the first event per code
            // winning.
            List<Domain.OT.AchievedEvent> lstAchievedCommissionableEvents = unitOfWork.AchievedEvents.lstAchievedCommissionableEvents(commissionData.MasterDatumID);
            string comissionMerited = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? commissionData.SoldTo : commissionData.ActivatedBy;
            int comissionMeritedClassId = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? commissionData.SoldToClassID : commissionData.ActivatedByClassID;

            var achievedCommissionableEvents = lstAchievedCommissionableEvents
                                .Where(p => p.MasterDatumID == commissionData.MasterDatumID).ToList();
            Dictionary<string, AchievedEvent> dicAchievedCommissionableEvent = new Dictionary<string, AchievedEvent>();
            unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-CollectAchievedCommissionableEvents", LogType.Info, instantCommissionRequestID, 0, $"Number of Achived events {achievedCommissionableEvents.Count}");
            achievedCommissionableEvents.ForEach(p =>
            {
                if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
                {
                    unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-CollectAchievedCommissionableEvents", LogType.Info, instantCommissionRequestID, 0, $"Event.Code {p.EventType.Code}, DateTime = {p.EventDate}");
                    dicAchievedCommissionableEvent.Add(p.EventType.Code, new AchievedEvent() { Code = p.EventType.Code, DateTime = p.EventDate });
                }
            });

            unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-CollectRequesterInfo", LogType.Info, instantCommissionRequestID, 0, $"segmentID = {dealerSegmentID};prepaidTarget = {dealerPrepaidTarget};isMonthlyCommission = {dealerIsMonthlyCommission};");
            // ID comes from MasterDatumID, and DealerCode is always ActivatedBy, even when SoldTo
            // is the merited party.
            lstCommissionElementData.Add(new CommissionElementData
            {
                ID = commissionData.MasterDatumID,
                UIdentifier = commissionData.UIdentifier,
                MSISDN = commissionData.MSISDN,
                ComissionMerited = comissionMerited,
                ComissionMeritedClassId = comissionMeritedClassId,
                IsComissionMeritedSuspended = dealerSuspensionList.Any(p => p == comissionMerited),
                ActivationDate = commissionData.ActivationDate,
                AchievedCommissionableEvents = dicAchievedCommissionableEvent,
                DealerCode = commissionData.ActivatedBy,
                SpecialNumberCost = commissionData.SpecialNumberCost
            });

            unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-End", LogType.Info, instantCommissionRequestID, 0, $"NumberofElementData:{lstCommissionElementData.Count}");
            return lstCommissionElementData;
        }

        /// <summary>
        /// Loads events for all rows in one call and matches them to each row in memory. The raised
        /// command timeout applies only to the bulk query and event load.
        /// </summary>
        private async Task<List<CommissionElementData>> GetCommissionData(long commissionCycleId, DateTime startDate,
                                                                    DateTime endDate, long from_AchievedEventTypeID,
                                                                    long to_AchievedEventTypeID, IUnitOfWork unitOfWork)
        {
            DateTime currentDateTime = DateTime.Now;
            unitOfWork.CommandTimeOut(900);
            List<string> dealerSuspensionList = Suspensions.Where(x => (x.IsActive == true) && (currentDateTime >= x.StartDate && currentDateTime <= x.EndDate)).Select(p => p.DealerCode).ToList();

            // Placeholders {5} and {6} carry the from and to achieved-event type ids; {3}, {4} and
            // {7} are null and format as empty.
            var result = unitOfWork.ExecuteStoreProcedure(string.Format(
                BaseQuery,
                startDate.ToString("yyyy-MM-dd HH:mm:ss"),
                endDate.ToString("yyyy-MM-dd HH:mm:ss"),
                Query.Replace("'", "''"), null, null, from_AchievedEventTypeID.ToString(), to_AchievedEventTypeID.ToString(), null), null);

            List<ActivationWithOrder> lstCommissionData = result != null && result.Rows.Count > 0 ? result.ToList<ActivationWithOrder>() : new List<ActivationWithOrder>();
            List<long> lstMasterDatumID = lstCommissionData.Select(x => x.MasterDatumID).ToList();

            var lstAchievedCommissionableEvents = unitOfWork.AchievedEvents.lstMasterDatumID(lstMasterDatumID);

            // Passing null clears the 900 override once the heavy queries are done, before the
            // lookup and in-memory work.
            unitOfWork.CommandTimeOut(null);
            // Dealer codes for the lookup follow the merited setting, so SoldTo is used when
            // CommissionMerited contains "distributor".
            List<string> dealerCodes = lstCommissionData.Select(item => CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldTo : item.ActivatedBy).Distinct().ToList();
            var requesters = await LopkupsIntegration.GetDirectChannelMembersByCodesAndDate(dealerCodes, endDate);
            List<CommissionElementData> lstCommissionElementData = new List<CommissionElementData>();
            lstCommissionData.ForEach(item =>
            {
                // A row is kept only if a requester's Code equals its ActivatedBy. Rows without
                // one are silently skipped.
                var requester = requesters.FirstOrDefault(x => x.Code == item.ActivatedBy);
                if (requester == null)
                    return;
                string comissionMerited = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldTo : item.ActivatedBy;
                int comissionMeritedClassId = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldToClassID : item.ActivatedByClassID;
                var achievedCommissionableEvents = lstAchievedCommissionableEvents
                                    .Where(p => p.MasterDatumID == item.MasterDatumID).ToList();
                Dictionary<string, AchievedEvent> dicAchievedCommissionableEvent = new Dictionary<string, AchievedEvent>();
                // Keeps the first event per type code in the order the batch load returned them.
                achievedCommissionableEvents.ForEach(p =>
                {
                    if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
                    {
                        dicAchievedCommissionableEvent.Add(p.EventType.Code, new AchievedEvent() { Code = p.EventType.Code, DateTime = p.EventDate });
                    }
                });
                lstCommissionElementData.Add(new CommissionElementData
                {
                    ID = item.MasterDatumID,
                    UIdentifier = item.UIdentifier,
                    MSISDN = item.MSISDN,
                    ComissionMerited = comissionMerited,
                    ComissionMeritedClassId = comissionMeritedClassId,
                    IsComissionMeritedSuspended = dealerSuspensionList.Any(p => p == comissionMerited),
                    ActivationDate = item.ActivationDate,
                    AchievedCommissionableEvents = dicAchievedCommissionableEvent,
                    DealerCode = item.ActivatedBy,
                    SpecialNumberCost = item.SpecialNumberCost
                });
            });
            return lstCommissionElementData;
        }
        #endregion

        #region EvaluateRules
        /// <summary>
        /// Evaluates elements in list order, with no Ordinal sort, and compares against Result.True
        /// and Result.False. Results come back only when at least one element returned True and no
        /// essential element returned False.
        /// </summary>
        private async Task<List<EvaluationResult>> EvaluateRules(CommissionElementData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork, long instantCommissionRequestID = 0)
        {
            List<EvaluationResult> evaluationResults = new List<EvaluationResult>();
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();
            bool isAllEssentialElementsExecuted = false;
            // Element logging happens only for instant requests. The batch path passes the default
            // 0 and writes no per-element lines.
            if (instantCommissionRequestID != 0)
            {
                unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-EvaluateRules-Loop", LogType.Info, instantCommissionRequestID, 0, $"Element:{string.Join(",", CommissionElements.Select(x => x.Name).ToArray())}");
            }
            foreach (CommissionElementHandler commElement in CommissionElements)
            {
                commElement.CommissionElementData = commissionElementData;
                EvaluationResult returnedEvaluationResutl;
                var result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out returnedEvaluationResutl, false);
                if (instantCommissionRequestID != 0)
                    unitOfWork.Logs.LogToDb($"{unitOfWork.Logs.SourceName} GetCommissionData-EvaluateRules-Evaluating", LogType.Info, instantCommissionRequestID, 0, $"Element:{commElement.Name},result:{result.ToString()},IsEssential:{commElement.IsEssential}");
                // An essential False stops the loop and discards the results collected so far. A
                // non-essential False is skipped.
                if (commElement.IsEssential && result == Result.False)
                {
                    isAllEssentialElementsExecuted = false;
                    break;
                }
                else if (result == Result.True)
                {
                    isAllEssentialElementsExecuted = true;
                    evaluationResults.Add(returnedEvaluationResutl);
                    returnedEvaluationResutl = null;
                }
            }
            if (isAllEssentialElementsExecuted)
            {
                foreach (EvaluationResult item in evaluationResults)
                {
                    lstEvaluationResult.Add(item);
                }
            }

            return lstEvaluationResult;
        }
        #endregion

        /// <summary>
        /// Rules are validated against CommissionElementData, the type every path of this handler
        /// evaluates.
        /// </summary>
        public override RuleValidation GetRuleValidation()
        {
            return new RuleValidation(typeof(CommissionElementData));
        }
    }
}
