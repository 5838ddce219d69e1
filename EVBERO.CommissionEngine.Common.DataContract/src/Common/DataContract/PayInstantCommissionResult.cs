/*
 * Outcome of an instant commission payment. It has one completion flag per stage (data,
 * calculator, payout), a duplicate flag, a group ID, a notify date and the input fields.
 * JsonPropertyName fixes each System.Text.Json name to the current property name, so renaming a
 * property leaves its JSON name unchanged. All flags start false, and GroupId is Guid.Empty until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class PayInstantCommissionResult
    {
        [JsonPropertyName("IsSuccess")]
        public bool IsSuccess { get; set; } = false;
        [JsonPropertyName("ErrorMessage")]
        public string ErrorMessage { get; set; } = string.Empty;
        [JsonPropertyName("IsDataManagerCompleted")]
        public bool IsDataManagerCompleted { get; set; } = false;
        [JsonPropertyName("IsCalculatorManagerCompleted")]
        public bool IsCalculatorManagerCompleted { get; set; } = false;
        [JsonPropertyName("IsPayoutManagerCompleted")]
        public bool IsPayoutManagerCompleted { get; set; } = false;
        [JsonPropertyName("IsDuplicate")]
        public bool IsDuplicate { get; set; } = false;
        [JsonPropertyName("GroupId")]
        public Guid GroupId { get; set; }
        [JsonPropertyName("NotifyDate")]
        public DateTime? NotifyDate { get; set; }
        [JsonPropertyName("DataInput")]
        public Dictionary<string, string>? DataInput { get; set; }
    }
}
