/*
 * Central entity that activation, commission and history records hang from: one optional
 * Activation, DealerCommissionDatum, OrderHistory, PaymentHistory and UpgradeHistory each, plus a
 * collection of EarningCommissionDatum rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("MasterDatum")]
    public class MasterDatum : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public string Name { get; set; }
        public virtual Activation Activation { get; set; }
        public virtual DealerCommissionDatum DealerCommissionData { get; set; }
        /// <summary>
        /// These three history references mirror the required MasterDatumID keys on OrderHistory,
        /// PaymentHistory and UpgradeHistory.
        /// </summary>
        public virtual OrderHistory OrderHistory { get; set; }
        public virtual PaymentHistory PaymentHistory { get; set; }
        public virtual UpgradeHistory UpgradeHistory { get; set; }
        /// <summary>
        /// Starts as an empty HashSet, so a new object never needs a null check before adding.
        /// </summary>
        public virtual ICollection<EarningCommissionDatum> EarningCommissionData { get; set; } = new HashSet<EarningCommissionDatum>();
    }
}
