/*
 * Records one distributor order with its identifiers, plan and timestamp. Unlike the other order
 * records, it does not derive from BaseCommissionData and has no achieved events map.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class CommissionDistributorData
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

        [ConditionFieldAttribute]
        public double PlanPrice { get; set; }

        /// <summary>
        /// DateTime is non-nullable here, so an unset value stays at DateTime.MinValue.
        /// </summary>
        [DataMember]
        [ConditionFieldAttribute]
        [ComparableWithEventAttribute]
        public DateTime DateTime { get; set; }
        

    }
}
