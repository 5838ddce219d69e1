/*
 * Extends the Schema contract with the extra fields the administration UI edits. These are the
 * nullable applicability date ranges, product and requester selections, the update reason, a
 * notification id and a change history. The nullable dates let either end of a range be left open.
 * Only [DataMember] members take part in data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{

    [DataContract]
    public class SchemaModel : Schema
    {
        [DataMember]
        public DateTime? ActivationApplicableFrom { get; set; }
        [DataMember]
        public DateTime? ActivationApplicableTo { get; set; }
        [DataMember]
        public DateTime? PhysicalFormApplicableFrom { get; set; }
        [DataMember]
        public DateTime? PhysicalFormApplicableTo { get; set; }
        /// <summary>
        /// Lookup here is the non-generic type, which is distinct from the generic Lookup&lt;T&gt;
        /// declared in this namespace.
        /// </summary>
        [DataMember]
        public List<Lookup> Products { get; set; }
        [DataMember]
        public List<Lookup> RequesterClasses { get; set; }
        [DataMember]
        public string UpdateReason { get; set; }
        [DataMember]
        public List<ChangeLogEntry> ChangeLogs { get; set; }
        [DataMember]
        public string NotificationId { get; set; }
    }
    /// <summary>
    /// Records one change with its time, author, reason and the list of individual change texts.
    /// </summary>
    [DataContract]
    public class ChangeLogEntry
    {
        [DataMember]
        public DateTime Time { get; set; }
        [DataMember]
        public string Reason { get; set; }
        [DataMember]
        public string ChangedBy { get; set; }
        [DataMember]
        public List<string> Changes { get; set; }
    }
}
