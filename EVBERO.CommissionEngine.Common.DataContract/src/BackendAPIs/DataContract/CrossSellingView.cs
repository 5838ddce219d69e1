/*
 * Holds one row of cross-selling report data, plus date-range, merchant and channel fields. The
 * row columns take their labels from GeneralResources keys through Display(ResourceType, Name), so
 * the text follows the resource culture. The date and merchant fields use fixed DisplayName text
 * instead.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Resources;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;


namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    /// <summary>
    /// Represents the data used in cross selling reporting
    /// </summary>
    public class CrossSellingView
    {
        public int CommissionDataId { get; set; }
        /// <summary>
        /// Name is a resource key, not the label itself; the text is looked up in GeneralResources,
        /// so a key renamed here must also exist there.
        /// </summary>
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
        /// Nullable, so an unset bound stays distinguishable from a real date.
        /// </summary>
        [DisplayName("Date from")]
        public DateTime? DateFrom { get; set; }
        [DisplayName("Date to")]
        public DateTime? DateTo { get; set; }
        [DisplayName("Merchant code")]
        public string MerchantCode { get; set; }
        /// <summary>
        /// Carries no display attribute, unlike every other field after CommissionDataId.
        /// </summary>
        public string Channels { get; set; }

    }
}
