/*
 * Holds one row of the dealer earnings report: last month's commission and level, the levels one
 * and two months back, and the yearly level. Levels are held as strings.
 */
using System.ComponentModel;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerEarningsReportItem
    {
        [DisplayName("Dealer Code")]
        public string DealerCode { get; set; }
        [DisplayName("Channel")]
        public string Channel {  get; set; }
        [DisplayName("Last Month's Total Commission")]
        public double LastMonthTotalCommission { get; set; }
        [DisplayName("Last Month's Level")]
        public string LastMonthLevel { get; set; }
        [DisplayName("Level - 1 Month")]
        public string PreviousMonthLevel { get; set; }
        [DisplayName("Level - 2 Month")]
        public string PrePreviousMonthLevel { get; set; }
        [DisplayName("Yearly Level")]
        public string YearlyLevel { get; set; }

        /// <summary>
        /// These two totals have no DisplayName, unlike the fields above, so they carry no header
        /// label.
        /// </summary>
        public double PreviousMonthTotalCommission { get; set; }
        public double PrePreviousMonthTotalCommission { get; set; }   
    }
}
