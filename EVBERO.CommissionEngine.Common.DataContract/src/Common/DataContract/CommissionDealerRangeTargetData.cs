/*
 * Dealer history counts and totals for orders, upgrades and payments, each marked as a rule
 * condition field.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionDealerRangeTargetData : BaseCommissionData
    {
        [ConditionField]
        public int OrderHistoryCount { get; set; }
        [ConditionField]
        public int UpgradeHistoryCount { get; set; }
        [ConditionField]
        public int PaymentHistoryCount { get; set; }
        [ConditionField]
        public double OrderHistoryTotal { get; set; }
        [ConditionField]
        public double UpgradeHistoryTotal { get; set; }
        [ConditionField]
        public double PaymentHistoryTotal { get; set; }
        public string? DealerCode { get; set; }
        /// <summary>
        /// Unlike the other commission data classes here, this class marks its achieved-events map
        /// as a condition field.
        /// </summary>
        [ConditionField]
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }
    }
}
