/*
 * Maps the calculation specification that a schema points to: a name, a handler type, a base
 * query, and a class name with base and assembly paths, all stored as plain strings beside the
 * usual identity key and audit columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("SchemaCalculationSpecification")]
    public class SchemaCalculationSpecification : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public string Name { get; set; }
        public string SchemaHandlerType { get; set; }
        public string BaseQuery { get; set; }
        public string ClassName { get; set; }
        public string BasePath { get; set; }
        public string AssemblyPath { get; set; }
    }
}
