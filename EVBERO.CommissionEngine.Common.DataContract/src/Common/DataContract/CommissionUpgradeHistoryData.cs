/*
 * Commission input built from one plan-upgrade record: old and new plan, new price, upgrade date
 * and targets. The new plan, price, date and target figures are marked as condition fields.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionUpgradeHistoryData : BaseCommissionData
    {
        public string? UpgradeId { get; set; }
        /// <summary>
        /// Not marked as a condition field, so of the two plans only NewPlan is flagged for rules.
        /// </summary>
        public string? OldPlan { get; set; }
        [ConditionField]
        public string? NewPlan { get; set; }
        [ConditionField]
        public double NewPrice { get; set; }
        public string? UpgradeBy { get; set; }
        [ConditionField]
        [ComparableWithEvent]
        public DateTime UpgradeDate { get; set; }
        public string? SoldToParty { get; set; }
        public Dictionary<string, AchievedEvent>? AchievedCommissionableEvents { get; set; }
        [ConditionField]
        public decimal UpgradeHistoryTarget { get; set; }
        [ConditionField]
        public double AverageAchievedTarget { get; set; }

    }
}
