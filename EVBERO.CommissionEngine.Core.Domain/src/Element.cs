/*
 * Maps one commission term that belongs to a schema: its weight, rule texts, ordinal, notification
 * settings and type. It has navigation properties to its schema, its notification message and its
 * evaluation results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Represents a commission term that will be evaluated by Evaluation Engine.
    /// Read From : Evaluation Engine, Mobile Service
    /// Write to: Retailer App DataFrame Configurator (internal), Evaluation Engine, Mobile Service
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("Element")]
    public class Element : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string ModifiedBy { get; set; } = null;

        public string Name { get; set; }  = null;

        public string ForeignName { get; set; }

        public double Weight { get; set; }

        public string Rules { get; set; }  = null;

        public bool IsEssential { get; set; }

        public string RulesQueries { get; set; }

        public long SchemaId { get; set; }

        public int Ordinal { get; set; }

        public bool EnableNotifications { get; set; }

        public long? NotificationEventId { get; set; }

        public long? NotificationMessageId { get; set; }

        /// <summary>
        /// Nullable, so visibility can be left unset as well as set to true or false.
        /// </summary>
        public bool? IsHidden { get; set; }

        [ForeignKey("NotificationMessageId")]
        public virtual NotificationMessage NotificationMessage { get; set; }

        public string RuleBuilderData { get; set; }

        public bool AllowMultiEvaluation { get; set; }

        /// <summary>
        /// Stored as a string, unlike the double Weight, so any numeric use has to parse it first.
        /// </summary>
        public string MaxWeight { get; set; }

        public string UpdateReason { get; set; }
        public int ElementTypeID { get; set; }
        public long? CalculatorConfigOidRef { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Resolved from SchemaId, a non-nullable long, so every element belongs to exactly one
        /// schema.
        /// </summary>
        [ForeignKey("SchemaId")]
        public virtual Schema Schema { get; set; } = null;
        /// <summary>
        /// The constructor seeds EvaluationResults with an empty set, so results can be added to a
        /// new element without a null check.
        /// </summary>
        public Element()
        {
            this.EvaluationResults = new HashSet<EvaluationResult>();
        }

        public virtual ICollection<EvaluationResult> EvaluationResults { get; set; }
    }
}
