// What the six history plug-ins (Plugins.cs) share: the seeded specification rows 3–8 name them; their base query reads a stored
// history record ({0} the table alias, which is the code of the history's event type: PHC, OHC, UHC; {1} the record's master
// datum; {5} a condition), the record becomes the data type the rule builder offers for the specification, and the schema's
// elements run their rule sets on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.Utilities;
using Newtonsoft.Json;
using EvaluationResult = EVBERO.CommissionEngine.Core.Domain.EvaluationResult;
using Events = System.Collections.Generic.Dictionary<string, EVBERO.CommissionEngine.Common.DataContract.AchievedEvent>;

namespace EVBERO.CommissionEngine.Plugins.Calculator
{
    /// <summary>
    /// Helpers shared by the instant and scheduled history handlers: mapping records to rule data,
    /// reading records with their events, evaluating, and copying schema fields.
    /// </summary>
    internal static class HistoryRecords
    {
        /// <summary>
        /// Lenient parse with the invariant culture and NumberStyles.Any: "1,234.50" gives 1234.5,
        /// while null, empty or "abc" give 0 instead of throwing.
        /// </summary>
        static double Number(string text) => double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? value : 0;

        // each record's dealer: the order's creator, the payment's user, the upgrade's author
        internal static CommissionOrderHistoryData ToData(OrderHistory o, Events events) => new CommissionOrderHistoryData { ID = o.MasterDatumID, ComissionMerited = o.CreatedBy,
            OrderId = o.OrderId, ContractId = o.ContractId, Plan = o.ServiceType, PlanPrice = Number(o.ServicePrice), OrderBy = o.CreatedBy, OrderDate = o.StartDate, SoldToParty = o.SoldToParty, AchievedCommissionableEvents = events };

        internal static CommissionPaymentHistoryData ToData(PaymentHistory p, Events events) => new CommissionPaymentHistoryData { ID = p.MasterDatumID, ComissionMerited = p.UserId,
            PaymentId = p.PaymentId, Total = Number(p.Total), Vat = Number(p.Vat), PaymentDate = p.Date, ActivationId = p.ActivationId, UserId = p.UserId, AchievedCommissionableEvents = events };

        internal static CommissionUpgradeHistoryData ToData(UpgradeHistory u, Events events) => new CommissionUpgradeHistoryData { ID = u.MasterDatumID, ComissionMerited = u.UpgradeBy,
            UpgradeId = u.UpgradeId, OldPlan = u.OldPlan, NewPlan = u.NewPlan, NewPrice = Number(u.NewPrice), UpgradeBy = u.UpgradeBy, UpgradeDate = u.UpgradeDate, SoldToParty = u.SoldToParty, AchievedCommissionableEvents = events };

        // the stored records of one master datum, as the specification's base query gives them, with their achieved events
        internal static async Task<List<TData>> Read<TRecord, TData>(CommissionSchemaHandler schema, string eventCode, long masterDatumID, Func<TRecord, Events, TData> toData, IUnitOfWork unitOfWork)
        {
            // Placeholders {2} to {4} are null and so render empty, {5} gets the literal text
            // true, and each returned row is mapped to TRecord.
            var records = unitOfWork.ExecuteQuery(string.Format(schema.BaseQuery, eventCode, masterDatumID, null, null, null, "true")).ToList<TRecord>();
            // Events are grouped by their type's code, and only the first of each group in listing
            // order gives its date; two PHC events on different days become one PHC entry.
            var events = (await unitOfWork.AchievedEvents.ListAllAsync(p => p.MasterDatumID == masterDatumID, i => i.EventType))
                .GroupBy(p => p.EventType.Code).ToDictionary(g => g.Key, g => new AchievedEvent { Code = g.Key, DateTime = g.First().EventDate });
            // All records of this datum share one events dictionary instance, so a change made to
            // it through one record shows in all of them.
            return records.Select(record => toData(record, events)).ToList();
        }

        // the schema's elements on one record: an essential element that does not pass drops the record's results
        internal static List<EvaluationResult> Evaluate(CommissionSchemaHandler schema, BaseCommissionData data, long commCycleTransactionID, IUnitOfWork unitOfWork)
        {
            // Must run after the caller has set ComissionMerited, because the suspension is
            // matched on it; the bounds are inclusive and DateTime.Now is read on each comparison.
            data.IsComissionMeritedSuspended = schema.Suspensions.Any(x => x.IsActive && DateTime.Now >= x.StartDate && DateTime.Now <= x.EndDate && x.DealerCode == data.ComissionMerited);
            var results = new List<EvaluationResult>();
            foreach (CommissionElementHandler element in schema.CommissionElements)
            {
                element.CommissionElementData = data;
                var result = element.EvaluateRules(commCycleTransactionID, unitOfWork, out EvaluationResult evaluationResult, false);
                // Returning here discards the results of elements that already passed: A passes,
                // then essential B fails, gives an empty list, the same outcome as the activation
                // handler's EvaluateRules.
                if (element.IsEssential && result == Result.NOT_PASSED)
                    return new List<EvaluationResult>();
                if (result == Result.PASSED)
                    results.Add(evaluationResult);
            }
            return results;
        }

        /// <summary>
        /// BaseQuery is taken from the calculation specification, so
        /// Schema.CalculationSpecification must not be null or this throws.
        /// </summary>
        internal static void Init(CommissionSchemaHandler handler, Core.Domain.Schema schema)
        {
            handler.ID = schema.ID;
            handler.Name = schema.Name;
            handler.Query = schema.Query;
            handler.BaseQuery = schema.CalculationSpecification.BaseQuery;
            handler.CalculationSpecificationID = schema.CalculationSpecificationID;
            handler.BrandId = schema.BrandId;
            handler.CommissionMerited = schema.CommissionMerited;
        }
    }

    /// <summary>An instant history plug-in: the record stored with the request (or the trial's record), for the requester.</summary>
    public abstract class InstantHistorySchemaHandler<TRecord, TData> : InstantSchemaHandler where TData : BaseCommissionData
    {
        /// <summary>
        /// Passed to Read as the {0} alias and, in the scheduled handler, used to pick the achieved
        /// events.
        /// </summary>
        readonly string eventCode;
        /// <summary>
        /// Maps one stored record and its events to the rule data type.
        /// </summary>
        readonly Func<TRecord, Events, TData> toData;

        protected InstantHistorySchemaHandler(Core.Domain.Schema schema, string eventCode, Func<TRecord, Events, TData> toData)
        {
            HistoryRecords.Init(this, schema);
            this.eventCode = eventCode;
            this.toData = toData;
        }

        /// <summary>
        /// commissionDataID is read as the master datum; every stored record for it is evaluated
        /// with the requester's dealerCode as merited dealer in place of the record's own, and the
        /// results are concatenated.
        /// </summary>
        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string PrimaryInput, string dealerCode, int? inputInt1, int? inputInt2, bool? inputBool1, IUnitOfWork unitOfWork, long instantCommissionRequestID, long commissionDataID, string dealerParentCode, double dealerParentPercentage)
        {
            var results = new List<EvaluationResult>();
            foreach (var data in await HistoryRecords.Read(this, eventCode, commissionDataID, toData, unitOfWork))
            {
                data.ComissionMerited = dealerCode;
                results.AddRange(HistoryRecords.Evaluate(this, data, commissionCycleId, unitOfWork));
            }
            return results;
        }

        public override async Task<List<EvaluationResult>> ProcessInstantCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string PrimaryInput, string dealerCode, int? inputInt1, int? inputInt2, bool? inputBool1, IUnitOfWork unitOfWork, long instantCommissionRequestID, string data)
        {
            // The trial record comes only from the JSON and gets an empty events dictionary, so
            // rules that test achieved events see none.
            var commissionData = toData(JsonConvert.DeserializeObject<TRecord>(data), new Events());
            commissionData.ComissionMerited = dealerCode;
            return HistoryRecords.Evaluate(this, commissionData, commissionCycleId, unitOfWork);
        }

        // the records of the master data that the achieved-event repository lists for the range (GetlstMasterDataIDs)
        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID, IUnitOfWork unitOfWork)
        {
            var results = new List<EvaluationResult>();
            // Distinct stops a master datum that is listed more than once from being read and
            // evaluated again; here the records keep their own merited dealer.
            foreach (long masterDatumID in unitOfWork.AchievedEvents.GetlstMasterDataIDs(from_AchievedEventTypeID, to_AchievedEventTypeID).Distinct())
                foreach (var data in await HistoryRecords.Read(this, eventCode, masterDatumID, toData, unitOfWork))
                    results.AddRange(HistoryRecords.Evaluate(this, data, commissionCycleId, unitOfWork));
            return results;
        }

        /// <summary>
        /// Rule sets are validated against the plug-in's data type instead of
        /// CommissionElementData.
        /// </summary>
        public override System.Workflow.Activities.Rules.RuleValidation GetRuleValidation() => new System.Workflow.Activities.Rules.RuleValidation(typeof(TData));
    }

    /// <summary>A scheduled history plug-in: the records whose achieved event of the history's type falls in the cycle's period, each for its dealer, when that dealer is one of the schema's valid channels.</summary>
    public abstract class ScheduledHistorySchemaHandler<TRecord, TData> : ScheduledSchemaHandler where TData : BaseCommissionData
    {
        readonly string eventCode;
        readonly Func<TRecord, Events, TData> toData;

        protected ScheduledHistorySchemaHandler(Core.Domain.Schema schema, string eventCode, Func<TRecord, Events, TData> toData)
        {
            HistoryRecords.Init(this, schema);
            this.eventCode = eventCode;
            this.toData = toData;
        }

        public override async Task<List<EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels)
        {
            // Half-open window: an event at startDate counts and one exactly at endDate does not,
            // so with monthly bounds at midnight an event at the next month's first midnight
            // belongs to the next run.
            var events = await unitOfWork.AchievedEvents.ListAllAsync(p => p.EventType.Code == eventCode && p.EventDate >= startDate && p.EventDate < endDate);
            var results = new List<EvaluationResult>();
            // Each master datum is read once; records whose own merited dealer matches no valid
            // channel code exactly are skipped, and the merited dealer is never overridden on this
            // path.
            foreach (long masterDatumID in events.Select(p => p.MasterDatumID).Distinct())
                foreach (var data in (await HistoryRecords.Read(this, eventCode, masterDatumID, toData, unitOfWork)).Where(d => validChannels.Any(c => c.Code == d.ComissionMerited)))
                    results.AddRange(HistoryRecords.Evaluate(this, data, commissionCycleId, unitOfWork));
            return results;
        }

        /// <summary>
        /// Validates against TData, as the instant history handler does.
        /// </summary>
        public override System.Workflow.Activities.Rules.RuleValidation GetRuleValidation() => new System.Workflow.Activities.Rules.RuleValidation(typeof(TData));
    }
}
