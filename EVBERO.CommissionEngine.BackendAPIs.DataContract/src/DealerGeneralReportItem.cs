/*
 * Holds one row of the dealer general report: dealer code, channel, total commission and
 * per-element amounts keyed by string. Nothing here ties TotalCommission to the sum of
 * ElementAmounts.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
        public class DealerGeneralReportItem
        {
            [DisplayName("Dealer Code")]
            public string DealerCode { get; set; }
            [DisplayName("Channel")]
            public string Channel { get; set; }

        [DisplayName("Total Commission")]
        public double TotalCommission { get; set; }
        
        public Dictionary<string, EvaluatedElementDetails> ElementAmounts { get; set; }
    }
}
