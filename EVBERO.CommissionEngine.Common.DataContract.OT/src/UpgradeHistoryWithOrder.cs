/*
 * Holds a flat plan upgrade row with a MasterDatumID. It has the same transaction id, Msisdn,
 * account, old and new plan fields and nullable time as CommissionUpgradeData, without achieved
 * events.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class UpgradeHistoryWithOrder
    {
        [DataMember]
        public long MasterDatumID { get; set; }
        [DataMember]
        public string TransactionID { get; set; }
        [DataMember]
        public string Msisdn { get; set; }
        [DataMember]
        public string AccountID { get; set; }
        [DataMember]
        public string OldPlanName { get; set; }
        [DataMember]
        public string OldPlanCode { get; set; }
        /// <summary>
        /// Old and new prices are separate doubles, and nothing here requires the new price to be
        /// higher than the old one.
        /// </summary>
        [DataMember]
        public double OldPlanPrice { get; set; }
        [DataMember]
        public string NewPlanName { get; set; }
        [DataMember]
        public string NewPlanCode { get; set; }
        [DataMember]
        public double NewPlanPrice { get; set; }
        [DataMember]
        public DateTime? DateTime { get; set; }
     }
}
