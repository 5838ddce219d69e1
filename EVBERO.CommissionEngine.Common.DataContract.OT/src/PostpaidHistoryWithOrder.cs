/*
 * Holds a flat postpaid order row with a MasterDatumID. It has the same identifiers, plan fields
 * and nullable time as CommissionPostpaidData, without achieved events, a bill or a bill account
 * number.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class PostpaidHistoryWithOrder
    {
        [DataMember]
        public long MasterDatumID { get; set; }
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string Msisdn { get; set; }
        [DataMember]
        public string AccountID { get; set; }
        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string PlanName { get; set; }
        [DataMember]
        public string PlanCode { get; set; }
        [DataMember]
        public double PlanPrice { get; set; }
        [DataMember]
        public DateTime? DateTime { get; set; }
    }
}
