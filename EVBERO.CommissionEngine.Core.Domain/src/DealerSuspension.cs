using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Dealer Suspension records
    /// Read From : Mobile Service
    /// Write to: Mobile Service
    /// Shared with: Mobile Service
    /// </summary>
    [Table("DealerSuspension")]
    public class DealerSuspension : ITable
    {
        /// <summary>
        /// Maps a suspension of one dealer under one schema: an active flag, optional start and end
        /// dates and a reason. CreatedBy defaults to "System" when it is not set.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        public long SchemaId { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Both bounds are nullable, so a suspension can be left open-ended at either end.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; } = "System";
        public string DealerCode { get; set; } = null;

        public string Reason { get; set; } = null;

        /// <summary>
        /// Resolved from SchemaId, a non-nullable long, so every suspension row names a schema.
        /// </summary>
        [ForeignKey("SchemaId")]
        public virtual Schema Schema { get; set; } = null;
    }
}
