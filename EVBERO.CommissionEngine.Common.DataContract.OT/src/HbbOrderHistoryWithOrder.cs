/*
 * Holds a flat home broadband order row with a MasterDatumID. It has the same order, plan and bill
 * account fields as CommissionHbbOrderData, without achieved events or a linked bill.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class HbbOrderHistoryWithOrder
    {
        [DataMember]
        public long MasterDatumID { get; set; }
        [DataMember]
        public String OrderID { get; set; }
        [DataMember]
        public string FDN { get; set; }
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
        /// <summary>
        /// Nullable here, while CommissionHbbOrderData.DateTime is non-nullable, so a null value
        /// here has no counterpart there.
        /// </summary>
        [DataMember]
        public DateTime? DateTime { get; set; }
        public string BillAccountNo { get; set; }
    }
}
