using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Schemas that will be used to Evaluate Commissioning Calculation Results
    /// Read From : Evaluation Engine, Mobile Service
    /// Write to:  Evaluation Engine, Mobile Service
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("CycleTransactionSchema")]
    public class CycleTransactionSchema : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        public long? SchemaID { get; set; }

        public int NumberOfElements { get; set; }

        public double Total { get; set; }

        public long? CycleTransactionID { get; set; }
        public DateTime CreatedAt { get; set; }  = DateTime.Now;

        public virtual CycleTransaction CycleTransaction { get; set; } = null;
        public virtual Schema Schema { get; set; }  = null;
    }
}
