/*
 * Carries a paid-SIM commission row together with filter fields for querying such rows. Row labels
 * come from GeneralResources by key, so they follow the resource culture, while the filter fields
 * (date range, channel, merchant code) use fixed English labels. TotalCommissionPaid is derived on
 * each read by summing the Amount of every entry in ElementAmounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EVBERO.CommissionEngine.Resources;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionSIMPaid
    {
        /// <summary>
        /// Each Name here is a resource key looked up in GeneralResources, not literal label text.
        /// </summary>
        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_ActivationDate")]
        public DateTime ActivationDate { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_ImsiOrKitCode")]
        public string ImsiOrKitCode { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_DistributionChannel")]
        public string DistributionChannel { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_SalesChannel")]
        public string SalesChannel { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_DistributedBy")]
        public string DistributedBy { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_ActivationDealerCode")]
        public string ActivationDealerCode { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_QualityGrade")]
        public string QualityGrade { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_CommissionMerited")]
        public string CommissionMerited { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_Schema")]
        public string Schema { get; set; }

        public Dictionary<string, EvaluatedElementDetails> ElementAmounts { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "SIMPaid_TotalCommissionPaid")]
        public double TotalCommissionPaid
        {
            // Unlike CommissionSIMPack's total, this returns a raw double with no rounding or
            // formatting; a null or empty dictionary gives 0, and amounts 1.5 and 2.25 give 3.75.
            get
            {
                double totalAmount = 0;
                if (this.ElementAmounts != null && this.ElementAmounts.Count > 0)
                {
                    totalAmount = this.ElementAmounts.Sum(e => e.Value.Amount);
                }
                return totalAmount;
            }
            // Assignments through the private setter are ignored, so the value always comes from
            // ElementAmounts.
            private set { }
        }
        /// <summary>
        /// DateFrom and DateTo are nullable, so either end of the range may be absent.
        /// </summary>
        [Display(Name = "Date from")]
        public DateTime? DateFrom { get; set; }

        [Display(Name = "Date to")]
        public DateTime? DateTo { get; set; }
        /// <summary>
        /// Channel is a single string that may be null; nothing here splits or checks it.
        /// </summary>
        [Display(Name ="Channels")]
        public string? Channel { get; set; }
        [Display(Name = "Merchant code")]
        public string? MerchantCode { get; set; }

    }
}
