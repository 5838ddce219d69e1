/*
 * Gives two shapes of a commission cycle. CommissionCycleView carries fields labelled through
 * Display attributes for listing and showing cycles, including approval status, schema count and
 * audit dates. CommissionCycle is a leaner record with a numeric total, a count and a nullable run
 * time. Neither type has behaviour; both only carry values set by their callers.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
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
        /// ExecutionDate is a TimeSpan rather than a DateTime and has no Display label, unlike the
        /// date fields around it.
        /// </summary>
        public TimeSpan ExecutionDate { get; set; }
        [Display(Name = "Number of schemata")]
        public int NumberOfSchemata { get; set; }
        [Display(Name = "Approval status")]
        public string Status { get; set; }
        /// <summary>
        /// The total is held as text, so any arithmetic on it needs parsing first;
        /// CommissionCycle.Total is a double.
        /// </summary>
        [Display(Name = "Total commission amount")]
        public string CommissionCycleTotal { get; set; }
        [Display(Name ="Created on")]
        public DateTime CreationDate {get;set;}
        [Display(Name = "Modified on")]
        public DateTime UpdatedOn { get; set; }
        [Display(Name = "Created by")]
        public string CreatedBy { get; set; }
        [Display(Name = "Channel Member Sales Type")]
        public string ChannelMemberSalesType { get; set; }
        [Display(Name = "Channel Member Type")]
        public string ChannelMemberType { get; set; }
        [Display(Name = "Vat")]
        public Double Vat { get; set; }
        [Display(Name = "Child Vat")]
        public Double ChildVat { get; set; }
    }

    public class CommissionCycle
    {
        public long ID { get; set; }
        /// <summary>
        /// RunDateTime is nullable, so a cycle can carry no run time at all.
        /// </summary>
        public DateTime? RunDateTime { get; set; }
        public string Name { get; set; }
        public double Total { get; set; }
        public long Count { get; set; }
        /// <summary>
        /// The string? marks let these two be null under nullable reference checks; Name above
        /// carries no such mark.
        /// </summary>
        public string? ChannelMemberSalesType { get; set; }
        public string? ChannelMemberType { get; set; }
        public double Vat { get; set; }
        public double ChildVat { get; set; }
    }
}
