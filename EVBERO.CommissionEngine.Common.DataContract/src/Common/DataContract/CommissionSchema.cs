/*
 * Extends Schema with activation and physical-form date windows, requester classes, an update
 * reason, a notification ID and a structured change log. ChangeLogEntry records who changed what,
 * when and why.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class SchemaModel: Schema
    {
        /// <summary>
        /// Schema.IsApplicable reads only ApplicableFrom and ApplicableTo, so these windows do not
        /// affect it.
        /// </summary>
        public DateTime? ActivationApplicableFrom { get; set; }
        public DateTime? ActivationApplicableTo { get; set; }
        public DateTime? PhysicalFormApplicableFrom { get; set; }
        public DateTime? PhysicalFormApplicableTo { get; set; }
        public List<Lookup> RequesterClasses { get; set; }
        public string? UpdateReason { get; set; }
        public List<ChangeLogEntry>? ChangeLogs { get; set; }
        public string NotificationId { get; set; }

    }

    public class ChangeLogEntry
    {
        public DateTime Time { get; set; }
        public string? Reason { get; set; }
        public string? ChangedBy { get; set; }
        public List<string>? Changes { get; set; }
    }
}
