/*
 * Holds filter criteria for the dealer daily report: distributor, dealer and area as text, numeric
 * region and segment, and a summary flag.
 */
using System;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerDailyReportData
    {
        public String Distributor { get; set; }
        public String Dealer { get; set; }
        public String Area { get; set; }
        public int Region { get; set; }
        public int Segment { get; set; }
        public bool Summary { get; set; }
    }
}
