/*
 * Describes one SIM pack row in a commission listing, with Display labels for its columns and a
 * per-element breakdown of evaluated amounts. TotalElementAmount is not stored. It is recomputed
 * from ElementAmounts on every read and returned as formatted text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Represents the details of the CommissionSIMPack
    /// </summary>
    public class CommissionSIMPack
    {
        [Display(Name = "Activation date")]
        public DateTime ActivationDate { get; set; }
        [Display(Name = "First Payable Event date")]
        public DateTime FirstPayableEventDate { get; set; }
        [Display(Name = "Account No")]
        public string ImsiOrKitCode { get; set; }
        [Display(Name = "Primary IMSI")]
        public string PrimaryImsi { get; set; }
        [Display(Name = "Distribution Channel")]
        public string DistributionChannel { get; set; }
        [Display(Name = "Activation Channel")]
        public string SalesChannel { get; set; }
        [Display(Name = "Distributed by")]
        public string DistributedBy { get; set; }
        [Display(Name = "Activated by")]
        public string ActivationDealerCode { get; set; }
        [Display(Name = "Quality Grade")]
        public string QualityGrade { get; set; }
        /// <summary>
        /// Keyed by element; TotalElementAmount sums the Amount of each value in this dictionary.
        /// </summary>
        public Dictionary<string, EvaluatedElementDetails> ElementAmounts { get; set; }
        [Display(Name = "MSISDN")]
        public string MSISDN { get; set; }
        [Display(Name = "Total Element Amount")]
        public string TotalElementAmount
        {
            get
            {
                double result = 0;
                // A null or empty dictionary leaves the result at 0, which is shown as 0.000.
                if (ElementAmounts != null && ElementAmounts.Count > 0)
                {
                    // Example: amounts 1.5 and 2.25 sum to 3.75.
                    result = ElementAmounts.Sum(e => e.Value.Amount);
                }
                // The 0.000 pattern always gives three decimals and rounds beyond that, so 3.75
                // becomes 3.750 and 1.23456 becomes 1.235. With no format provider given, the
                // decimal separator follows the current culture.
                return string.Format("{0:0.000}", result);
            }
            // The empty private setter discards any assigned value, so a serializer that sets this
            // property leaves the computed total unchanged.
            private set { }
        }
    }
}
