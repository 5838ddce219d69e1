/*
 * Defines CommissionSchemata, which has no members, and CommissionSchemaView, which describes one
 * schema within a cycle run: its ids, approval status, merchant count, total, applicability
 * window, payment method, VAT rates and per-item summaries. Both types only carry data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionSchemata
    {

    }

    public class CommissionSchemaView
    {
        /// <summary>
        /// The nullable CommissionCycleTransactionId and the non-null CycleTransactionId are
        /// separate properties, and nothing here keeps them in step; the same holds for SchemaId
        /// and SchemaTransactionId.
        /// </summary>
        public long? CommissionCycleTransactionId { get; set; }
        public long? SchemaId { get; set; }       
        public string Name { get; set; }
        [Display(Name = "Approval Status")]
        public string Status { get; set; }
        [Display(Name = "Number of merchants")]
        public int NumberOfMerchants { get; set; }
        /// <summary>
        /// The total is text, as in CommissionCycleView, so it needs parsing before any arithmetic.
        /// </summary>
        [Display(Name = "Total commission amount")]
        public string Total { get; set; }
        public string BasedOn { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a schema can have an open start or end.
        /// </summary>
        [Display(Name = "Applicable From")]
        public DateTime? ApplicableFrom { get; set; }
        [Display(Name = "Applicable To")]
        public DateTime? ApplicableTo { get; set; }
        [Display(Name ="Payment Method")]
        public int PaymentMethod { get; set; }
        [Display(Name = "Vat")]
        public Double Vat { get; set; }
        [Display(Name = "Child Vat")]
        public Double ChildVat { get; set; }
        public long SchemaTransactionId { get; set; }
        public long CycleTransactionId { get; set; }
        /// <summary>
        /// The element type CommissionSumary comes from the Common data contract namespace, spelled
        /// as it stands.
        /// </summary>
        public System.Collections.Generic.List<EVBERO.CommissionEngine.Common.DataContract.CommissionSumary> Summaries { get; set; }
    }
}
