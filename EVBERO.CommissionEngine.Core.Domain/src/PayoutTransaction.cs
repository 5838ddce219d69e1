/*
 * Maps one payout row: net and gross amounts for a dealer and sales person, with optional links to
 * a cycle transaction, cycle, schema and instant commission request, plus a payment status, a
 * reference ID and a stored payload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("PayoutTransaction")]
    public class PayoutTransaction : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        /// <summary>
        /// Unlike the other entities here, CreatedAt has no default and may be null; CreatedDate is
        /// a separate column that is never null.
        /// </summary>
        public DateTime? CreatedAt { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public long? CycleTransactionID { get; set; }
        /// <summary>
        /// The navigation is named CommissionTransaction but is keyed by CycleTransactionID, so it
        /// loads a CycleTransaction, and a null ID leaves it empty.
        /// </summary>
        [ForeignKey("CycleTransactionID")]
        public virtual CycleTransaction CommissionTransaction { get; set; }
        public long? CycleID { get; set; }
        public long? SchemaID { get; set; }
        public long? InstantCommissionRequestID { get; set; }
        public int PaymentStatusId { get; set; }
        public string DealerCode { get; set; }
        public string SalesPersonCode { get; set; }
        public double Amount { get; set; }
        public double GrossAmount { get; set; }
        public double? SchemaVAT { get; set; }
        public string RefTrxId { get; set; }
        public string PaymentDescription { get; set; }
        public string Payload { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? LastUpdateDate { get; set; }
    }
}
