using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Represents an SIM activation event
    /// Read From : Evaluation Engine
    /// Write to:  Evaluation Engine
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("Activation")]
    public class Activation : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Reference to the MasterDatum table where the Event object containing the achieved event is stored.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public MasterDatum MasterDatum { get; set; }

        [StringLength(15)]
        public string IMSI { get; set; }

        [StringLength(16)]
        public string MSISDN { get; set; }

        /// <summary>
        /// The SIM activation data.
        /// </summary>
        public DateTime ActivationDate { get; set; }


        /// <summary>
        /// The dealer who activated the SIM.
        /// </summary>
        [StringLength(100)]
        public string ActivatedBy { get; set; }

        public int ActivatedByClassID { get; set; }

        /// <summary>
        /// The dealer to which the SIM was sold.
        /// </summary>
        [StringLength(100)]
        public string SoldTo { get; set; }

        public int SoldToClassID { get; set; }

        public bool IsEligibleForCrossSelling { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
