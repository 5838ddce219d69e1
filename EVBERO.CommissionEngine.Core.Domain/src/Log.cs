using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// A log that the program could write to for save record of something happening
    /// Read From : Evaluation Engine
    /// Write to:  Evaluation Engine
    /// Shared with: Evaluation Engine
    /// </summary>
    [Table("Log")]
    public class Log : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }

        public DateTime? ModifiedAt { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string CreatedBy { get; set; } = "System";

        public string Description { get; set; }

        public DateTime DateTime { get; set; }

        public string Source { get; set; } = null;

        public string Type { get; set; } = null;

        public string Text { get; set; } = null;
    }
}
