/*
 * Maps to the CrossSellingMapping table, where each row pairs one activator class ID with one
 * retailer class ID, plus the usual audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("CrossSellingMapping")]
    public class CrossSellingMapping : ITable
    {
        /// <summary>
        /// The database generates this key as an identity, so a new row keeps zero here until it is
        /// saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        public int ActivatorClassId { get; set; }

        public int RetailerToClassId { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}
