using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Dealer Commission Data records
    /// Read From : Evaluation Engine
    /// Write to: Evaluation Engine
    /// Shared with: Evaluation Engine
    /// </summary>
    [Table("DealerCommissionDatum")]
    public class DealerCommissionDatum : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string ModifiedBy { get; set; } = null;

        public string DealerCode { get; set; } = null;

        public decimal TotalRecharges { get; set; }

        public int CustomerBase { get; set; }

        public decimal AverageRecharges { get; set; }

        public int PrepaidTarget { get; set; }

        public int PostpaidTarget { get; set; }

        public int Segment { get; set; }

        public long? CommissionTransactionId { get; set; }

        public long? SchemaId { get; set; }
        /// <summary>
        /// Reference to the MasterDatum table where the Content object containing the CommissionData object is stored.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public MasterDatum MasterDatum { get; set; }

        public DealerCommissionDatum()
        {
            this.DealerCommissionDataDetails = new HashSet<DealerCommissionDataDetail>();
        }

        public virtual ICollection<DealerCommissionDataDetail> DealerCommissionDataDetails { get; set; }
    }
}
