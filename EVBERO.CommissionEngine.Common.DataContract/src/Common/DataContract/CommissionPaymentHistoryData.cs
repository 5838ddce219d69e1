/*
 * Commission input built from one payment-history record. Its total, payment date and target
 * figures are marked as rule condition fields, while VAT, the IDs and the achieved events are left
 * unmarked.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionPaymentHistoryData : BaseCommissionData
    {
        public string? PaymentId { get; set; }
        [ConditionField]
        public double Total { get; set; }
        [ConditionField]
        [ComparableWithEvent]
        public DateTime PaymentDate { get; set; }
        /// <summary>
        /// Not marked as a condition field, unlike Total.
        /// </summary>
        public double Vat { get; set; }
        public string? ActivationId { get; set; }
        public string? UserId { get; set; }
        public Dictionary<string, AchievedEvent>? AchievedCommissionableEvents { get; set; }
        [ConditionField]
        public decimal PaymentHistoryTarget { get; set; }
        [ConditionField]
        public double AverageAchievedTarget { get; set; }
    }
}
