/*
 * Per-dealer commission input: activation counts, revenue, targets, team totals, segment and
 * salary, plus the events the dealer has achieved. Properties marked ConditionField are the ones
 * flagged for use in rule conditions. DealerCode, LeaderCode and the event dictionary carry no
 * such mark.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionDealerData : BaseCommissionData
    {
        /// <summary>
        /// Keyed by string. This map is not marked as a condition field here, while
        /// CommissionDealerRangeTargetData marks its own.
        /// </summary>
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }
        public string DealerCode { get; set; }
        [ConditionField]
        public Int64 NumberOfActivation { get; set; }
        [ConditionField]
        public Decimal TotalRevenue { get; set; }
        [ConditionField]
        public Decimal ActivationTarget { get; set; }
        [ConditionField]
        public Decimal RevenueTarget { get; set; }
        [ConditionField]
        public Decimal AverageAchievedTarget { get; set; }
        [ConditionField]
        public int Segment { get; set; }
        [ConditionField]
        public Decimal TargetExceedDifference { get; set; }
        [ConditionField]
        public bool TargetExceed { get; set; }
        [ConditionField]
        public Decimal TeamActivationTarget { get; set; }
        [ConditionField]
        public Decimal TeamRevenueTarget { get; set; }
        [ConditionField]
        public Decimal TotalTeamActivation { get; set; }
        [ConditionField]
        public Decimal TotalTeamRevenue { get; set; }
        [ConditionField]
        public Decimal Salary { get; set; }
        public string LeaderCode { get; set; }
    }
}
