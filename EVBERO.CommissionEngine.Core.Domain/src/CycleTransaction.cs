using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Represents a time period that will be used by The Ops Plugin to group Commissioning and Payment events that occured in this time
    /// Each Cycle can have multiple Commission Transactions
    /// Read From : Evaluation Engine, Mobile Service
    /// Write to:  Evaluation Engine, Mobile Service
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("CycleTransaction")]
    public class CycleTransaction : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public long CycleID { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; } = "System"; 

        /// <summary>
        /// Reference to the MasterDatum table where the Content object containing the commission period is stored.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        public DateTime? ModifiedAt { get; set; }

        public string ModifiedBy { get; set; } = null;

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
        public bool IsCompleted { get; set; }

        public DateTime? RunDateTime { get; set; }

        public bool? CommissionLock { get; set; }

        public bool? PayoutLock { get; set; }

        [ForeignKey("CycleID")]
        public virtual Cycle Cycle { get; set; }
        public CycleTransaction()
        {
            this.CycleTransactionSchemas = new HashSet<CycleTransactionSchema>();
            this.EvaluationResults = new HashSet<EvaluationResult>();
            this.PayoutTransactions = new HashSet<PayoutTransaction>();
        }

        public virtual ICollection<CycleTransactionSchema> CycleTransactionSchemas { get; set; }
        public virtual ICollection<EvaluationResult> EvaluationResults { get; set; }
        public virtual ICollection<PayoutTransaction> PayoutTransactions { get; set; }
    }
}
