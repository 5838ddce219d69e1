/*
 * Defines two shapes of a commission cycle: a detailed view and a flat summary. The detailed view
 * uses Display attributes to supply the labels that DataAnnotations-aware UI code shows for each
 * column, and it holds its schemas as CommissionSchemaView items, each with its own summaries. One
 * cycle object can therefore carry the whole cycle-to-schema tree. The flat summary keeps only the
 * id, an optional run time, name, a numeric total, a count, the channel member types and the two
 * VAT rates.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    /// <summary>
    /// Represents the commission cycle run
    /// </summary>
    public class CommissionCycleView
    {
        public long CommissionCycleId { get; set; }
        [Display(Name = "Name")]
        public string Name { get; set; }
        [Display(Name = "Execution date")]
        public DateTime LastExecutionDate { get; set; }
        [Display(Name = "Next execution date")]
        public DateTime NextExecutionDate { get; set; }
        /// <summary>
        /// A TimeSpan with no Display attribute, unlike the two DateTime execution fields above it.
        /// </summary>
        public TimeSpan ExecutionDate { get; set; }
        [Display(Name = "Number of schemata")]
        public int NumberOfSchemata { get; set; }
        [Display(Name = "Approval status")]
        public String Status { get; set; }
        [Display(Name = "Total commission amount")]
        public string CommissionCycleTotal { get; set; }
        [Display(Name = "Created on")]
        public DateTime CreationDate { get; set; }
        [Display(Name = "Modified on")]
        public DateTime UpdatedOn { get; set; }
        [Display(Name = "Created by")]
        public string CreatedBy { get; set; }
        [Display(Name = "Channel Member Sales Type")]
        public string ChannelMemberSalesType { get; set; }
        [Display(Name = "Channel Member Type")]
        public string ChannelMemberType { get; set; }
        [Display(Name = "Vat")]
        public double Vat { get; set; }
        [Display(Name = "Child Vat")]
        public double ChildVat { get; set; }
        public bool IsScheduled { get; set; }
        /// <summary>
        /// Null unless assigned; each item describes one schema of this cycle, with its own nested
        /// summaries.
        /// </summary>
        public List<CommissionSchemaView> CommissionSchemas { get; set; }
    }

    /// <summary>
    /// simplified version of the Commission cycle view
    /// </summary>
    public class CommissionCycle
    {
        public long ID { get; set; }
        /// <summary>
        /// Nullable, so a cycle with no run time can still be represented.
        /// </summary>
        public DateTime? RunDateTime { get; set; }
        public String Name { get; set; }
        public double Total { get; set; }
        public long Count { get; set; }
        public string ChannelMemberSalesType { get; set; }
        public string ChannelMemberType { get; set; }
        public double Vat { get; set; }
        public double ChildVat { get; set; }
    }
}
