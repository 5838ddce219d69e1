/*
 * Maps a row that ties a dealer to a cycle transaction and a commission datum. It also records an
 * activation order and the dealer's segment, prepaid target and monthly-commission flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Dealer Cycle Transaction Activation Data records
    /// Read From : Mobile Service
    /// Write to: Mobile Service
    /// Shared with: Mobile Service
    /// </summary>
    [Table("DealerCycleTransactionActivationDatum")]
    public class DealerCycleTransactionActivationDatum : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// These are plain IDs. This class declares no navigation properties or foreign-key
        /// attributes, so related rows cannot be loaded through it.
        /// </summary>
        public long CycleTransactionId { get; set; }

        public long CommissionDataId { get; set; }

        public long ActivationOrder { get; set; }

        public int DealerSegmantId { get; set; }

        public int DealerPrepaidTarget { get; set; }

        public bool DealerIsMonthlyCommission { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string DealerCode { get; set; } = null;
    }
}
