/*
 * Builds CommissionElementData records from activation rows and runs the schema's commission
 * elements on each to get evaluation results. Three entry points feed the same EvaluateRules: a
 * batch over an achieved-event-type range read through a stored procedure, a single activation
 * queried by IMSI, and a trial record passed in as JSON. Both record builders choose the merited
 * dealer from SoldTo or ActivatedBy by the schema's CommissionMerited text, flag dealers under an
 * active suspension and keep one achieved event per event code. Each element handler receives the
 * record through its CommissionElementData property just before it evaluates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Dynamic;
using System.Data;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
  /// <summary>
  /// The schema's fields are copied once in the constructor, while CommissionElements and
  /// Suspensions are not declared here and come from the base handler; both are read on every
  /// evaluation.
  /// </summary>
  public class InstantActivationCommissionSchemaHandler : InstantSchemaHandler
  {
    readonly IUnitOfWork unitOfWork; 
    /// <summary>
    /// Matched as a substring of the lower-cased CommissionMerited, so "Distributor" or
    /// "Sub-Distributor" selects the SoldTo party, and any other value selects ActivatedBy.
    /// </summary>
    private readonly string distibutorMertiedFieldName = "distributor";
    public InstantActivationCommissionSchemaHandler(Core.Domain.Schema objSchema, IUnitOfWork UnitOfWork)

    {
      ID = objSchema.ID;
      Name = objSchema.Name;
      Query = objSchema.Query;
      BaseQuery = objSchema.CalculationSpecification.BaseQuery;
      BrandId = objSchema.BrandId;
      CommissionMerited = objSchema.CommissionMerited;
      //CommissionMerited specifies if data is calculated for dealers or sub dealers.
      unitOfWork = UnitOfWork;
      // SourceName prefixes every LogToDb message written below, so their entries start with this
      // class name; it is set on the unit of work given here, while the methods log through the
      // unit of work they are passed.
      unitOfWork.Logs.SourceName = "InstantActivationCommissionSchemaHandler";
    }


    /// <summary>
    /// Batch path: each record from the range builder is evaluated on its own, and the passing
    /// results are concatenated in record order; an empty range gives an empty list.
    /// </summary>
    public override async Task<List<Core.Domain.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID, IUnitOfWork unitOfWork)
    {
      List<Core.Domain.EvaluationResult> lstEvaluationResult = new List<Core.Domain.EvaluationResult>();
      List<Core.Domain.EvaluationResult> lstEvaluationResults = new List<Core.Domain.EvaluationResult>();
      List<CommissionElementData> lstCommissionData = await GetCommissionData(commissionCycleId, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID, unitOfWork);
      foreach (var commissionData in lstCommissionData)
      {
        lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork);
        lstEvaluationResults.AddRange(lstEvaluationResult);
      }

      return lstEvaluationResults;
    }
    /// <summary>
    /// Single-activation path: the activation for IMSI is read, then the record's merited dealer is
    /// replaced by the requester's dealerCode and its ID by commissionDataID before its elements
    /// run.
    /// </summary>
    public override async Task<List<Core.Domain.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID, long commissionDataID, string dealerParentCode, double dealerParentPercentage)
    {
      List<Core.Domain.EvaluationResult> lstEvaluationResult = new List<Core.Domain.EvaluationResult>();
      // The query step always passes the builder a non-null activation, an empty default when no
      // row matches, and the builder then returns exactly one record, so FirstOrDefault here gets
      // a record.
      List<CommissionElementData> lstCommissionData = GetCommissionData(commissionCycleId, startDate, endDate, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, unitOfWork, instantCommissionRequestID);
      CommissionElementData commissionData = lstCommissionData.FirstOrDefault();
      // Set after the builder's own SoldTo/ActivatedBy choice, so the requester code wins; the
      // suspension flag already on the record was computed for the builder's choice, not for
      // dealerCode.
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
    /// Trial path: there is no database read, and the record, including its achieved events and
    /// suspension flag, comes entirely from the JSON in data; only the merited dealer is overridden
    /// before evaluation.
    /// </summary>
    public override async Task<List<Core.Domain.EvaluationResult>> ProcessInstantCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID, string data)
    {
      List<Core.Domain.EvaluationResult> lstEvaluationResult = new List<Core.Domain.EvaluationResult>();
      var commissionData = JsonConvert.DeserializeObject<CommissionElementData>(data);
      commissionData.ComissionMerited = dealerCode;
      commissionData.ID = commissionData.ID;
      lstEvaluationResult = await EvaluateRules(commissionData, commissionCycleId, unitOfWork, instantCommissionRequestID);
      return lstEvaluationResult;
    }
    private string GetRequesterClassName(int? requesterClassId)
    {
      string requesterClassName = "N/A";
      if (requesterClassId == null)
      {
        return requesterClassName;
      }
      return requesterClassName;
    }
    private List<CommissionElementData> GetCommissionData(long commissionCycleId, DateTime startDate, DateTime endDate, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, IUnitOfWork unitOfWork, long instantCommissionRequestID)
    {
      // BaseQuery placeholders: {0} and {1} are the period bounds as yyyy-MM-dd HH:mm:ss, {2} is
      // the schema's Query with each single quote doubled (the SQL escape inside a string
      // literal), {3} carries the IMSI, and {4} to {7} are null, which string.Format renders as
      // empty text.
      string query = string.Format(BaseQuery, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), Query.Replace("'", "''"), String.Format("''{0}''", string.Join("','", IMSI?.Replace("'", "''''"))), null, null, null, null);
      unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-PrepareQuere", LogType.Info, instantCommissionRequestID, 0, query);
      ActivationWithOrder activationWithOrder = new ActivationWithOrder();
      DataTable dtbl = unitOfWork.ExecuteQuery(query);
      // A null table or one with no rows becomes an empty list; otherwise each row is mapped to an
      // ActivationWithOrder.
      List<ActivationWithOrder> lstCommissionData = dtbl != null && dtbl.Rows.Count > 0 ? EVBERO.Utilities.DataTableHelper.ToList<ActivationWithOrder>(dtbl).ToList() : new List<ActivationWithOrder>();
      // Only the first row is used; when nothing matched, an empty ActivationWithOrder goes on, so
      // the builder still makes one record with default fields.
      activationWithOrder = lstCommissionData != null && lstCommissionData.Count > 0 ? lstCommissionData.FirstOrDefault() : new ActivationWithOrder();
      return GetCommissionData(commissionCycleId, startDate, endDate, dealerCode, dealerPrepaidTarget, dealerSegmentID, dealerIsMonthlyCommission, activationWithOrder, unitOfWork, instantCommissionRequestID);
    }

    /// <summary>
    /// Builds the single record for one activation: merited dealer and its class, the suspension
    /// flag, and that activation's achieved events keyed by event code.
    /// </summary>
    private List<CommissionElementData> GetCommissionData(long commissionCycleId, DateTime startDate, DateTime endDate, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, ActivationWithOrder commissionData, IUnitOfWork unitOfWork, long instantCommissionRequestID)
    {
      var lstCommissionElementData = new List<CommissionElementData>();
      
      if (commissionData == null)
        return lstCommissionElementData;
      
      DateTime currentDateTime = DateTime.Now;
      unitOfWork.CommandTimeOut(900); /* increase time out befor calling stored procedure for sp performance */
      // A suspension counts only when IsActive is set and the current local time lies between
      // StartDate and EndDate, both ends inclusive; the resulting dealer codes are matched exactly
      // against the merited dealer.
      var dealerSuspensionList = Suspensions.Where(x => x.IsActive && (currentDateTime >= x.StartDate && currentDateTime <= x.EndDate)).Select(p => p.DealerCode).ToList();     

      var lstAchievedCommissionableEvents = unitOfWork.AchievedEvents.lstAchievedCommissionableEvents(commissionData.MasterDatumID);

      // Example: "Distributor" lower-cases to "distributor", so SoldTo and SoldToClassID are used,
      // while "Dealer" falls back to ActivatedBy and ActivatedByClassID; DealerCode on the record
      // is ActivatedBy either way.
      string comissionMerited = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? commissionData.SoldTo : commissionData.ActivatedBy;
      int comissionMeritedClassId = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? commissionData.SoldToClassID : commissionData.ActivatedByClassID;
      var achievedCommissionableEvents = lstAchievedCommissionableEvents.Where(p => p.MasterDatumID == commissionData.MasterDatumID).ToList();
      Dictionary<string, AchievedEvent> dicAchievedCommissionableEvent = new Dictionary<string, AchievedEvent>();
      unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-CollectAchievedCommissionableEvents", LogType.Info, instantCommissionRequestID, 0, $"Number of Achived events {achievedCommissionableEvents.Count}");
      // Only the first event of each code is kept, in the order the repository lists them, so two
      // events with the same code keep the first one's date; each kept event is also logged.
      achievedCommissionableEvents.ForEach(p =>
      {
        if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
        {
          unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-CollectAchievedCommissionableEvents", LogType.Info, instantCommissionRequestID, 0, $"Event.Code {p.EventType.Code}, DateTime = {p.EventDate}");
          dicAchievedCommissionableEvent.Add(p.EventType.Code, new AchievedEvent() { Code = p.EventType.Code, DateTime = p.EventDate });
        }
      });
      unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-CollectRequesterInfo", LogType.Info, instantCommissionRequestID, 0, $"segmentID = {dealerSegmentID};prepaidTarget = {dealerPrepaidTarget};isMonthlyCommission = {dealerIsMonthlyCommission};");
      // ID here is the activation's MasterDatumID, which the IMSI path later replaces with
      // commissionDataID.
      lstCommissionElementData.Add(new CommissionElementData
      {
        ID = commissionData.MasterDatumID
        ,
        UIdentifier = commissionData.UIdentifier
        ,
        MSISDN = commissionData.MSISDN
        ,
        ComissionMerited = comissionMerited
        ,
        ComissionMeritedClassId = comissionMeritedClassId
        ,
        IsComissionMeritedSuspended = dealerSuspensionList.Any(p => p == comissionMerited)
        ,
        ActivationDate = commissionData.ActivationDate
        ,
        AchievedCommissionableEvents = dicAchievedCommissionableEvent
        ,
        DealerCode = commissionData.ActivatedBy
        ,
        SpecialNumberCost = commissionData.SpecialNumberCost
      });
      unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-End", LogType.Info, instantCommissionRequestID, 0, $"NumberofElementData:{lstCommissionElementData.Count}");
      return lstCommissionElementData;
    }
    /// <summary>
    /// Builds one record for each activation the stored procedure returns for the period and
    /// event-type range, except activations whose activating dealer the lookup does not return.
    /// </summary>
    private async Task<List<CommissionElementData>> GetCommissionData(long commissionCycleId, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID, IUnitOfWork unitOfWork)
    {
      var lstCommissionElementData = new List<CommissionElementData>();
      DateTime currentDateTime = DateTime.Now;
      unitOfWork.CommandTimeOut(900); /* increase time out befor calling stored procedure for sp performance */
      var dealerSuspensionList = Suspensions.Where(x => x.IsActive && (currentDateTime >= x.StartDate && currentDateTime <= x.EndDate)).Select(p => p.DealerCode).ToList();

      // Same BaseQuery layout as the IMSI query, but {3} and {4} are empty and {5} and {6} carry
      // the event-type range bounds as text.
      var result = unitOfWork.ExecuteStoreProcedure(string.Format(BaseQuery, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), Query.Replace("'", "''"), null, null, from_AchievedEventTypeID.ToString(), to_AchievedEventTypeID.ToString(), null), null);
      List<ActivationWithOrder> lstCommissionData = result != null && result.Rows.Count > 0 ? EVBERO.Utilities.DataTableHelper.ToList<ActivationWithOrder>(result).ToList() : new List<ActivationWithOrder>();
      // The achieved events of all returned activations are fetched in one call and split per
      // activation inside the loop.
      List<long> lstMasterDatumID = lstCommissionData.Select(x => x.MasterDatumID).ToList();
      List<Core.Domain.AchievedEvent> lstAchievedCommissionableEvents = unitOfWork.AchievedEvents.lstMasterDatumID(lstMasterDatumID);
      // The longer timeout covers only the stored procedure and the event fetch.
      unitOfWork.CommandTimeOut(null); // reset Time Out
      // Distinct codes chosen by the same SoldTo/ActivatedBy rule, looked up as they stand at
      // endDate.
      List<string> dealerCodes = lstCommissionData.Select(item => CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldTo : item.ActivatedBy).Distinct().ToList();

      
      var requesters = await ExternalIntegrations.LopkupsIntegration.GetDirectChannelMembersByCodesAndDate(dealerCodes, endDate);
      lstCommissionData.ForEach(item =>
      {
        // The match is made on ActivatedBy whatever CommissionMerited selects, and an activation
        // without a match is skipped with no log entry.
        var requester = requesters.FirstOrDefault(x => x.Code == item.ActivatedBy);
        if (requester == null) return;

        string comissionMerited = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldTo : item.ActivatedBy;
        int comissionMeritedClassId = CommissionMerited.ToLower().Contains(distibutorMertiedFieldName) ? item.SoldToClassID : item.ActivatedByClassID;

        var achievedCommissionableEvents = lstAchievedCommissionableEvents.Where(p => p.MasterDatumID == item.MasterDatumID).ToList();
        Dictionary<string, AchievedEvent> dicAchievedCommissionableEvent = new Dictionary<string, AchievedEvent>();
        // Same first-event-per-code rule as the single builder, but without logging.
        achievedCommissionableEvents.ForEach(p =>
        {
          if (!dicAchievedCommissionableEvent.Keys.Contains(p.EventType.Code))
            dicAchievedCommissionableEvent.Add(p.EventType.Code, new AchievedEvent() { Code = p.EventType.Code, DateTime = p.EventDate });
        });

        lstCommissionElementData.Add(new CommissionElementData
        {
          ID = item.MasterDatumID
          ,
          UIdentifier = item.UIdentifier
          ,
          MSISDN = item.MSISDN
          ,
          ComissionMerited = comissionMerited
          ,
          ComissionMeritedClassId = comissionMeritedClassId
          ,
          IsComissionMeritedSuspended = dealerSuspensionList.Any(p => p == comissionMerited)
          ,
          ActivationDate = item.ActivationDate
          ,
          AchievedCommissionableEvents = dicAchievedCommissionableEvent
          ,
          DealerCode = item.ActivatedBy
          ,
          SpecialNumberCost = item.SpecialNumberCost
        });
      });
      return lstCommissionElementData;
    }
    /// <summary>
    /// Runs the elements in their configured order on one record and keeps the results of those
    /// that pass, unless an essential element does not pass, which stops the loop and discards
    /// everything. Example: A passes, non-essential B fails, C passes gives A and C; A passes, then
    /// essential B fails gives nothing. Logging happens only for instant requests, whose ID is
    /// non-zero.
    /// </summary>
    private async Task<List<Core.Domain.EvaluationResult>> EvaluateRules(CommissionElementData commissionElementData, long commCycleTransactionID, IUnitOfWork unitOfWork, long instantCommissionRequestID = 0)
    {
      InstantActivationCommissionSchemaHandler sch = this;
      List<Core.Domain.EvaluationResult> evaluationResults = new List<Core.Domain.EvaluationResult>();
      List<Core.Domain.EvaluationResult> lstEvaluationResult = new List<Core.Domain.EvaluationResult>();
      // Becomes true at a pass and false again at an essential failure; when no element passes,
      // the list is empty either way.
      bool isAllEssentialElementsExecuted = false;

      if (instantCommissionRequestID != 0) unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-EvaluateRules-Loop", LogType.Info, instantCommissionRequestID, 0, "Element:" + String.Join(",", sch.CommissionElements.Select(x => x.Name).ToArray()));
      foreach (CommissionElementHandler commElement in sch.CommissionElements)
      {
        // Shared handler state: the record must be set before the element's EvaluateRules reads
        // it, and it stays set after the loop.
        commElement.CommissionElementData = commissionElementData;
        var result = commElement.EvaluateRules(commCycleTransactionID, unitOfWork, out var returnedEvaluationResutl, false);
        if (instantCommissionRequestID != 0) unitOfWork.Logs.LogToDb(unitOfWork.Logs.SourceName + " GetCommissionData-EvaluateRules-Evaluating", LogType.Info, instantCommissionRequestID, 0, $"Element:{commElement.Name},result:{result.ToString()},IsEssential:{commElement.IsEssential}");
        if (commElement.IsEssential && result == Result.NOT_PASSED)
        {
          isAllEssentialElementsExecuted = false;
          break;
        }
        else if (result == Result.PASSED)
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
    /// Rule sets for this schema are validated against the members of CommissionElementData.
    /// </summary>
    public override System.Workflow.Activities.Rules.RuleValidation GetRuleValidation()
    {
      return new System.Workflow.Activities.Rules.RuleValidation(typeof(CommissionElementData));
    }
  }
}
