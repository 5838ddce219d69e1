/*
 * Represents a cross-selling activation row plus the filters used to query such rows. The row
 * fields take labels from GeneralResources keys through Display, while the filter fields use fixed
 * DisplayName text. Display and DisplayName are different attributes, so a consumer that reads
 * only one of them sees only that set of labels.
 */
using EVBERO.CommissionEngine.Resources;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CrossSellingView
    {
        /// <summary>
        /// CommissionDataId is an int, while most identifiers in this namespace are long.
        /// </summary>
        public int CommissionDataId { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_ActivationDate")]
        public DateTime ActivationDate { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_IMSI")]
        public string IMSI { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_DistributionChannel")]
        public string DistributionChannel { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_SalesChannel")]
        public string SalesChannel { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_DistributedBy")]
        public string DistributedBy { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_ActivatedBy")]
        public string ActivatedBy { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_Brand")]
        public string Brand { get; set; }

        [Display(ResourceType = typeof(GeneralResources), Name = "CrossSelling_SubscriptionType")]
        public string SubscriptionType { get; set; }
        /// <summary>
        /// DisplayName gives a fixed label that does not follow the resource culture.
        /// </summary>
        [DisplayName("Date from")]
        public DateTime? DateFrom { get; set; }
        [DisplayName("Date to")]
        public DateTime? DateTo { get; set; }
        [DisplayName("Merchant code")]
        public string? MerchantCode { get; set; }
        /// <summary>
        /// Channels has no label, unlike the other filter fields; CommissionSIMPaid names the
        /// matching field Channel and marks it nullable.
        /// </summary>
        public string Channels { get; set; }
    }
}
