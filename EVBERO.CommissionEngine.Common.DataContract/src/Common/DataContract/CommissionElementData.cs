/*
 * Per-activation commission input identified by MSISDN and activation date, with special-number
 * cost and channel as condition fields.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionElementData : BaseCommissionData
    {

        public string? UIdentifier { get; set; }
        [ConditionField]
        public string? MSISDN { get; set; }
        /// <summary>
        /// Carries both ConditionField and ComparableWithEvent. Both are empty markers, so only
        /// their presence on the property is recorded.
        /// </summary>
        [ConditionField]
        [ComparableWithEvent]
        public DateTime ActivationDate { get; set; }
        public Dictionary<string, AchievedEvent>? AchievedCommissionableEvents { get; set; }
        public Guid? ReferenceID { get; set; }
        public string? DealerCode { get; set; }
        [ConditionField]
        public decimal SpecialNumberCost {get;set;}
        [ConditionField]
        public int SpecialNumberChannel { get; set; }
    }

}
