/*
 * Entity for one bill payment transaction, recording transaction id, subscriber number, dealer
 * code, amount and date, in the same shape as DMSRechargeHistory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("DMSBillPaymentHistory")]
    public class DMSBillPaymentHistory : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public string TransactionId { get; set; }
        public string SubscrNo { get; set; }
        public string DealerCode { get; set; }
        /// <summary>
        /// Non-nullable, defaulting to 0, whereas TransactionDate below is nullable and may be
        /// missing.
        /// </summary>
        public double Amount { get; set; }
        public DateTime? TransactionDate { get; set; }
    }
}
