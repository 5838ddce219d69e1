/*
 * Entity for one payment attached to a MasterDatum, with payment id, total, VAT, activation id,
 * user id and date, mapped to the PaymentHistories table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("PaymentHistories")]
    public class PaymentHistory : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Required key into MasterDatum, wired to the navigation below by the ForeignKey
        /// attribute.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public virtual MasterDatum MasterDatum { get; set; }
        public string PaymentId { get; set; }
        /// <summary>
        /// Total and Vat are strings, so summing or comparing them needs parsing.
        /// </summary>
        public string Total { get; set; }
        public string Vat { get; set; }
        public string ActivationId { get; set; }
        public string UserId { get; set; }
        public DateTime Date { get; set; }
    }
}
