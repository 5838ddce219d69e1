/*
 * Describes one prepaid order for commission work: its OrderID, Msisdn, AccountID and UserID, its
 * plan, a nullable order time, a linked bill and the bill account number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    [DataContract]
    public class CommissionPrepaidData: BaseCommissionData
    {
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string Msisdn { get; set; }
        [DataMember]
        public string AccountID { get; set; }
        [DataMember]
        public string UserID { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public string PlanName { get; set; }
        [DataMember]
        public string PlanCode { get; set; }
        /// <summary>
        /// Unlike the postpaid and broadband records, PlanPrice here carries DataMember, so
        /// DataContractSerializer includes it. Bills and BillAccountNo are still omitted.
        /// </summary>
        [DataMember]
        [ConditionFieldAttribute]
        public double PlanPrice { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        [ComparableWithEventAttribute]
        public DateTime? DateTime { get; set; }


        /// <summary>
        /// The map has no initializer and is null until something assigns it.
        /// </summary>
        [DataMember]
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }


        public Bills Bills { get; set; }

        public string BillAccountNo { get; set; }
    }
}
