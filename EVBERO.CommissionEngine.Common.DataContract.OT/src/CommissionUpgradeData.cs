/*
 * Describes one plan upgrade for commission work, identified by TransactionID, Msisdn and
 * AccountID. It holds the old and new plan name, code and price, a nullable time, and achieved
 * events. Unlike the order records, it has no UserID, Bills or BillAccountNo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    [DataContract]
    public class CommissionUpgradeData : BaseCommissionData
    {
        [DataMember]
        public string TransactionID { get; set; }
        [DataMember]
        public string Msisdn { get; set; }
        [DataMember]
        public string AccountID { get; set; }

        /// <summary>
        /// The old plan fields are serialized but not marked with ConditionFieldAttribute. Only the
        /// new plan fields and the time carry that mark.
        /// </summary>
        [DataMember]
        public string OldPlanName { get; set; }

        [DataMember]
        public string OldPlanCode { get; set; }

        [DataMember]
        public double OldPlanPrice { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public string NewPlanName { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public string NewPlanCode { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public double NewPlanPrice { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        [ComparableWithEventAttribute]
        public DateTime? DateTime { get; set; }


        /// <summary>
        /// The map has no initializer and is null until something assigns it.
        /// </summary>
        [DataMember]
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }

    }
}
