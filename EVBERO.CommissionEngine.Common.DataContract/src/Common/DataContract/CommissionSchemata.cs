/*
 * Declares an empty CommissionSchemata type and the schema view nested inside a commission cycle.
 * The view carries the schema's approval status, merchant count, total as text, an optional
 * validity window, payment method, VAT rates and a list of summaries.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Represents the CommissionSchemata
    /// </summary>
    public class CommissionSchemata
    {

    }
    /// <summary>
    /// Represents the Commission Schemata Details
    /// </summary>
    public class CommissionSchemaView
    {
        /// <summary>
        /// Both ids are nullable, so a view can exist with no transaction or schema id set.
        /// </summary>
        public long? CommissionCycleTransactionId { get; set; }
        public long? SchemaId { get; set; }
        public string Name { get; set; }
        [Display(Name = "Approval Status")]
        public string Status { get; set; }
        [Display(Name = "Number of merchants")]
        public int NumberOfMerchants { get; set; }
        /// <summary>
        /// Text, like CommissionCycleView.CommissionCycleTotal, so any formatting is applied before
        /// assignment.
        /// </summary>
        [Display(Name = "Total commission amount")]
        public string Total { get; set; }
        public string BasedOn { get; set; }
        [Display(Name = "Applicable From")]
        public DateTime? ApplicableFrom { get; set; }
        [Display(Name = "Applicable To")]
        public DateTime? ApplicableTo { get; set; }
        [Display(Name = "Payment Method")]
        public int PaymentMethod { get; set; }
        [Display(Name = "Vat")]
        public double Vat { get; set; }
        [Display(Name = "Child Vat")]
        public double ChildVat { get; set; }
        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public List<CommissionSumary> Summaries { get; set; }
    }
}
