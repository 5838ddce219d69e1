/*
 * Entity listing rule operations, each as a code with a description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("CommissionRulesOperations")]
    public class CommissionRulesOperations : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// No uniqueness or required attribute is declared, so duplicate or null codes are not
        /// rejected at this level.
        /// </summary>
        public string OperationsCode { get; set; }
        public string OperationsDescription { get; set; }
    }
}
