/*
 * Holds a flat payment history row for a home broadband order: plan details, bill account,
 * activation date, paid total, payment transaction ids and the commission-calculated flag, all
 * serialized.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class HbbOrderPaymentHistorySchemaWithData
    {
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string FDN { get; set; }
        [DataMember]
        public string PlanName { get; set; }
        [DataMember]
        public string PlanCode { get; set; }
        [DataMember]
        public double PlanPrice { get; set; }
        [DataMember]
        public string BillAccountNo { get; set; }

        [DataMember]
        public DateTime? ActivationDate { get; set; }
        /// <summary>
        /// A float keeps about seven significant digits, so a total of 12345.678 is stored as
        /// 12345.677734375. CommissionHbbOrderPaymentHistorySchemaData keeps this total as double.
        /// </summary>
        [DataMember]
        public float TotalPaidBillAmount { get; set; }
        [DataMember]
        public string BillPaymentTransactionIds { get; set; }
        [DataMember]
        public bool IsCommissionCalculated { get; set; }
    }
}
