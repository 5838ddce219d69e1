/*
 * Maps one detail row of dealer commission data. It holds an activation's date, its SIM
 * identifiers, the merited party and copied dealer settings. The optional CommissionDataId and the
 * CommissionData navigation link the row to a parent DealerCommissionDatum.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Dealer Commission Data Details records
    /// Read From : Mobile Service
    /// Write to: Mobile Service
    /// Shared with: Mobile Service
    /// </summary>
    [Table("DealerCommissionDataDetail")]
    public class DealerCommissionDataDetail : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Nullable, so a detail row can be stored without a parent commission datum.
        /// </summary>
        public long? CommissionDataId { get; set; }

        public DateTime ActivationDate { get; set; }

        public int CommissionMeritedClassId { get; set; }

        // traveser from the original cycle commission data
        public bool DealerSchedulePayment { get; set; }

        public int DealerSegment { get; set; }

        public int DealerPrepaidTarget { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string DealerCode { get; set; } = null;

        public string Imsi { get; set; } = null;

        public string Msisdn { get; set; } = null;

        public string Uidentifier { get; set; } = null;

        public string ActivationProcessName { get; set; } = null;

        public string CommissionMerited { get; set; } = null;
        /// <summary>
        /// Virtual, so the ORM can load the parent record lazily through a proxy instead of
        /// eagerly.
        /// </summary>
        public virtual DealerCommissionDatum CommissionData { get; set; }
    }
}
