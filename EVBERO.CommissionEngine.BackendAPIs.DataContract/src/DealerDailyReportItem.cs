/*
 * Holds one row of the dealer daily report, with totals of earned and redeemed points. Region is a
 * string here, although the matching filter DealerDailyReportData takes it as an int.
 */
using System;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerDailyReportItem
    {
        [DisplayName("Dealer Code")]
        public string DealerCode { get; set; }
        [DisplayName("Region")]
        public string Region { get; set; }
        [DisplayName("Distributor")]
        public string Distributor { get; set; }
        [DisplayName("Area ")]
        public string Area { get; set; }
        [DisplayName("Total Earned Points")]
        public Double TotalEarnedPoints { get; set; }
        [DisplayName("Total Redeemed Points")]
        public Double TotalRedeemedPoints { get; set; }
    }
}
