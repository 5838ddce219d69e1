using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Earning Commission Data records
    /// Read From : Mobile Service
    /// Write to: Mobile Service
    /// Shared with: Mobile Service
    /// </summary>
    [Table("EarningCommissionDatum")]
    public class EarningCommissionDatum : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public decimal Amount { get; set; }

        public long SchemaId { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string DealerCode { get; set; } = null;
        /// <summary>
        /// Reference to the MasterDatum table where the Content object containing the commission information is stored.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public MasterDatum MasterDatum { get; set; }

        [ForeignKey("SchemaId")]
        public virtual Schema Schema { get; set; } = null;
    }
}
