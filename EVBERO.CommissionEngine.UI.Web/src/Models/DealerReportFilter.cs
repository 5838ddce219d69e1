/*
 * Report filter with display labels. The dates are nullable, so either bound can be left unset
 * while the report type stays a required integer.
 */
using System;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class DealerReportFilter
    {
        [DisplayName("ReportType")]
        public int ReportType { get; set; }
        [DisplayName("Channel")]
        public string Channel { get; set; }
        [DisplayName("Dealer Code")]
        public string DealerCode { get; set; }
        [DisplayName("Date from")]
        public DateTime? DateFrom { get; set; }
        [DisplayName("Date to")]
        public DateTime? DateTo { get; set; }
    }
}
