/*
 * Holds one row of the dealer revenue-share report: dealer code, channel, total commission,
 * customer base, cumulative recharges and per-element amounts keyed by string. Every value is set
 * by whoever fills the row, since nothing here derives one from another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerRevenueShareReportItem
    {
        [DisplayName("Dealer Code")]
        public string DealerCode { get; set; }
        [DisplayName("Channel")]
        public string Channel { get; set; }
        [DisplayName("Total Commission")]
        public Double TotalCommission { get; set; }
        [DisplayName("Customer Base")]
        public int CustomerBase { get; set; }

        [DisplayName("Cumulative Recharges")]
        public Double CumulativeRecharges { get; set; }
        
        public Dictionary<string, EvaluatedElementDetails> ElementAmounts { get; set; }

    }
}
