using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// A log is used to store invalid instant commission request, the log reason is stored on <see cref="Text"/>
    /// Read From : Evaluation Engine
    /// Write to:  Evaluation Engine
    /// Shared with: Evaluation Engine
    /// </summary>
    [Table("InstantCommissionRequestLog")]
    public class InstantCommissionRequestLog : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        public long InstantCommissionRequestID { get; set; }

        public long MasterDatumID { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public DateTime CreationDate { get; set; }

        public string Type { get; set; } = null;

        public string Text { get; set; } = null;
        public string Description { get; set; }
    }
}
