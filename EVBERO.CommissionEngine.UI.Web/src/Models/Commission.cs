/*
 * Form model for commission filters; DisplayName attributes supply the labels shown for each field
 * instead of the property names.
 */
using System;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class Commission
    {
        [DisplayName("Date from")]
        public DateTime DateFrom { get; set; }
        [DisplayName("Date to")]
        public DateTime DateTo { get; set; }
        public string Schema { get; set; }
        [DisplayName("Approval Status")]
        public string Status { get; set; }
        /// <summary>
        /// DistributionChannel is labeled "Schema", while the Schema property has no attribute and
        /// shows its own name.
        /// </summary>
        [DisplayName("Schema")]
        public string DistributionChannel { get; set; }
        [DisplayName("Dealer Code")]
        public string DealerCode { get; set; }
        [DisplayName("Distributor Code")]
        public string Distributor { get; set; }
        [DisplayName("Region")]
        public string Region { get; set; }
        [DisplayName("Area")]
        public string Area { get; set; }
        [DisplayName("Dealer Segment")]
        public string Segment { get; set; }
        /// <summary>
        /// Kept as a string rather than bool, so the value is passed as text.
        /// </summary>
        [DisplayName("Include Non Achived")]
        public string IncludeNonAchived { get; set; }
    }
}
