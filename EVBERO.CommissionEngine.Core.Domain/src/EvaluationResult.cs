/*
 * Maps one evaluation outcome: an amount for a dealer, tied to the commission data that produced
 * it. It can also link to an element, schema, cycle transaction, instant commission request and
 * payout transaction. A status is required through StatusID, while the lock, VAT and
 * parent-commission fields are all optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains Commissioning Calculation Evaluation Reults
    /// Read From : Evaluation Engine, Mobile Service
    /// Write to:  Evaluation Engine
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("EvaluationResult")]
    public class EvaluationResult : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Reference to the commission data instance that lead to this evaluation result.
        /// </summary>
        [Required]
        public long CommissionInfOidRef { get; set; }

        public long? ElementID { get; set; }

        public long? SchemaID { get; set; }

        public double Amount { get; set; }

        /// <summary>
        /// Nullable, unlike Amount, so it can stay empty when no earlier amount is recorded.
        /// </summary>
        public double? OldAmount { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime? UpdateDate { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string Dealer { get; set; } = null;

        public long StatusID { get; set; }

        public long? CycleTransactionID { get; set; }

        public bool IsPaymentTransfered { get; set; }

        public string UpdatedBy { get; set; }

        public long? InstantCommissionRequestID { get; set; }

        public Guid? ReferenceId { get; set; }

        public long? PayoutTransactionID { get; set; }

        /// <summary>
        /// IsLocked and LockExpiration are both nullable, and nothing in this class requires one to
        /// be set when the other is.
        /// </summary>
        public bool? IsLocked { get; set; }

        public DateTime? LockExpiration { get; set; }

        [ForeignKey("CycleTransactionID")]
        public virtual CycleTransaction CycleTransaction { get; set; } = null;

        /// <summary>
        /// Unlike the other navigations, Element and Schema have no ForeignKey attribute. Their
        /// link to ElementID and SchemaID therefore depends on the ORM's naming conventions or on
        /// model configuration.
        /// </summary>
        public virtual Element Element { get; set; } = null;

        public virtual Schema Schema { get; set; } = null;

        [ForeignKey("InstantCommissionRequestID")]
        public virtual InstantCommissionRequest InstantCommissionRequest { get; set; }

        [ForeignKey("PayoutTransactionID")]
        public virtual PayoutTransaction PayoutTransaction { get; set; }

        /// <summary>
        /// StatusID is a non-nullable long, so every result must reference a status row.
        /// </summary>
        [ForeignKey("StatusID")]
        public virtual Status Status { get; set; }= null;

        public long? MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public virtual MasterDatum MasterDatum { get; set; }
        /// <summary>
        /// These are plain nullable columns with no navigation declared here, separate from
        /// CycleTransactionID, which backs the CycleTransaction navigation.
        /// </summary>
        public long? CycleID { get; set; }
        public long? CycleTransactionsId { get; set; }
        public long? CycleTransactionSchemasId { get; set; }
        public double? ChildVat { get; set; }
        public double? ParentVat { get; set; }
        public double? ParentCommission { get; set; }
        public string ParentDealerCode { get; set; }
        public string TransactionId { get; set; }
        public string PluginType { get; set; }
        public string ChannelMemberSalesType { get; set; }

        public string ChannelMemberType { get; set; }
    }
}
