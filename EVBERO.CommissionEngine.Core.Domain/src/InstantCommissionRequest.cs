/*
 * Maps one instant commission request for a SIM, identified by MSISDN and IMSI. It holds flags for
 * event registration, evaluation and payment transfer, a type, a details text and optional log and
 * commission data IDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("InstantCommissionRequest")]
    public class InstantCommissionRequest : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string MSISDN { get; set; } = null;

        public string IMSI { get; set; } = null;

        /// <summary>
        /// These three flags are independent booleans, and this class enforces no order in which
        /// they become true.
        /// </summary>
        public bool EventRegistered { get; set; }

        public bool Evaluated { get; set; }

        public bool IsPaymentTransferred { get; set; }

        public DateTime CreationDate { get; set; }

        public string InstantCommissionType { get; set; } = null;

        public string RequestDetails { get; set; } = null;

        /// <summary>
        /// Plain nullable IDs with no navigation properties declared for them here.
        /// </summary>
        public long? LogId { get; set; }

        public long? CommissionDataId { get; set; }

        /// <summary>
        /// Seeds both collections with empty sets, so a new request can collect results and payouts
        /// without null checks.
        /// </summary>
        public InstantCommissionRequest()
        {
            this.EvaluationResults = new HashSet<EvaluationResult>();
            this.PayoutTransactions = new HashSet<PayoutTransaction>();
        }

        public virtual ICollection<EvaluationResult> EvaluationResults { get; set; }
        public virtual ICollection<PayoutTransaction> PayoutTransactions { get; set; }
    }
}
