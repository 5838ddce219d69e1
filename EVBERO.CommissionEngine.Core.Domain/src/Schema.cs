/*
 * Maps a commission schema: a named, activatable rule set tied to one Cycle and one
 * SchemaCalculationSpecification, holding its query, brand, payment method, date window,
 * notification ID and change log, and owning its Elements and DealerSuspensions. IsApplicable is
 * computed in memory from Active and the window and is not stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("Schema")]
    public class Schema : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public bool Active { get; set; }
        public long CycleID { get; set; }
        /// <summary>
        /// Both keys are non-nullable longs, so EF Core treats the Cycle and
        /// CalculationSpecification links as required.
        /// </summary>
        [ForeignKey("CycleID")]
        public virtual Cycle Cycle { get; set; }
        public long CalculationSpecificationID { get; set; }
        [ForeignKey("CalculationSpecificationID")]
        public virtual SchemaCalculationSpecification CalculationSpecification { get; set; }
        public string Query { get; set; }
        public int BrandId { get; set; }
        public string CommissionMerited { get; set; }
        public string CommissionMeritedClassId { get; set; }
        public int? PaymentMethod { get; set; }
        /// <summary>
        /// Either bound may be null to leave that side open. For example, with Active true,
        /// ApplicableFrom at 09:00 on a day and ApplicableTo null, IsApplicable is false at 08:59
        /// and true from 09:00 onward; both bounds are compared with local DateTime.Now.
        /// </summary>
        public DateTime? ApplicableFrom { get; set; }
        public DateTime? ApplicableTo { get; set; }
        public string NotificationID { get; set; }
        public string UpdateReason { get; set; }
        /// <summary>The schema's change log: a JSON list of change-log entries.</summary>
        public string ChangeLog { get; set; }
        /// <summary>
        /// Both collections start empty, so navigation code can enumerate them on a new schema
        /// without null checks.
        /// </summary>
        public virtual ICollection<Element> Elements { get; set; } = new HashSet<Element>();
        public virtual ICollection<DealerSuspension> DealerSuspensions { get; set; } = new HashSet<DealerSuspension>();
        /// <summary>An inactive schema is never applicable; the set bounds add the date limits (both ends inclusive).</summary>
        [NotMapped]
        public bool IsApplicable => Active && (!ApplicableFrom.HasValue || DateTime.Now >= ApplicableFrom) && (!ApplicableTo.HasValue || DateTime.Now <= ApplicableTo);
    }
}
