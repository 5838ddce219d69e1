/*
 * Tracks the payment state of a home broadband order for commission work. It holds plan details,
 * the bill account, the activation date, the summed paid amount with its payment transaction ids,
 * and a flag saying whether commission has been calculated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class CommissionHbbOrderPaymentHistorySchemaData : BaseCommissionData
    {
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string FDN { get; set; }
        [DataMember]
        public string PlanName { get; set; }
        [DataMember]
        public string PlanCode { get; set; }

        [ConditionFieldAttribute]
        public double PlanPrice { get; set; }
        [DataMember]
        public string BillAccountNo { get; set; }
        /// <summary>
        /// Nullable, so a record without an activation date carries null here.
        /// </summary>
        [DataMember]
        [ConditionFieldAttribute]
        [ComparableWithEventAttribute]
        public DateTime? ActivationDate { get; set; }
        /// <summary>
        /// Kept as double here, while HbbOrderPaymentHistorySchemaWithData holds the same total as
        /// float.
        /// </summary>
        [DataMember]
        public double TotalPaidBillAmount { get; set; }
        [DataMember]
        public string BillPaymentTransactionIds { get; set; }

        /// <summary>
        /// This flag has no DataMember mark, unlike the matching property on
        /// HbbOrderPaymentHistorySchemaWithData.
        /// </summary>
        public bool IsCommissionCalculated { get; set; }


        [DataMember]
        public Dictionary<string, AchievedEvent> AchievedCommissionableEvents { get; set; }


    }
}
