/*
 * Commission input built from one order-history record: order and contract IDs, plan, price, order
 * date and targets. The plan, price, date and target figures are marked as condition fields.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionOrderHistoryData : BaseCommissionData
    {
        public string? OrderId { get; set; }
        public string? ContractId { get; set; }
        [ConditionField]
        public string? Plan { get; set; }
        public string? OrderBy { get; set; }
        /// <summary>
        /// OrderDate is the only property in this class marked ComparableWithEvent.
        /// </summary>
        [ConditionField]
        [ComparableWithEvent]
        public DateTime OrderDate { get; set; }
        public string? SoldToParty { get; set; }
        [ConditionField]
        public double PlanPrice { get; set; }
        public Dictionary<string, AchievedEvent>? AchievedCommissionableEvents { get; set; }
        [ConditionField]
        public decimal OrderHistoryTarget { get; set; }
        [ConditionField]
        public double AverageAchievedTarget { get; set; }

    }
}
