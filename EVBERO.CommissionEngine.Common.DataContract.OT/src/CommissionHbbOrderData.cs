/*
 * Describes one home broadband order for commission work: its OrderID, FDN, AccountID and UserID,
 * its plan, the order time, a linked bill and the bill account number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    [DataContract]
    public class CommissionHbbOrderData: BaseCommissionData
    {
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string FDN { get; set; }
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
        /// DataContractSerializer writes only the DataMember properties of a DataContract class, so
        /// PlanPrice, Bills and BillAccountNo are left out of that form.
        /// </summary>
        [ConditionFieldAttribute]
        public double PlanPrice { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        [ComparableWithEventAttribute]
        public DateTime DateTime { get; set; }


        /// <summary>
        /// The map has no initializer, so it is null until something assigns it.
        /// </summary>
        [DataMember]
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }


        public Bills Bills { get; set; }
        
        public string BillAccountNo { get; set; }
    }
}
