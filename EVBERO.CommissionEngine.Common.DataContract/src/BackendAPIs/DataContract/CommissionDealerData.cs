/*
 * Adds per-dealer commission inputs to BaseCommissionData: customer-base and recharge figures,
 * prepaid and postpaid targets, segment, target-exceed results and the dealer's achieved
 * commissionable events.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionDealerData : BaseCommissionData
    {
        /// <summary>
        /// Keyed by string, so the dictionary holds at most one event per key.
        /// </summary>
        public Dictionary<string, AchievedCommissionableEvent> AchievedCommissionableEvents { get; set; }
        public string DealerCode { get; set; }
        public int CustomerBaseCount { get; set; }
        public double TotalRecharges { get; set; }
        /// <summary>
        /// A decimal while TotalRecharges is a double, so arithmetic mixing the two needs an
        /// explicit conversion.
        /// </summary>
        public decimal AverageRecharges { get; set; }
        public int PrepaidTarget { get; set; }
        public int PostpaidTarget { get; set; }
        public int Segment { get; set; }
        public bool IsMonthlyCommission { get; set; }
        public decimal TargetExceedDifference { get; set; }
        public bool TargetExceed { get; set; }
    }

    public class AchievedCommissionableEvent
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public DateTime DateTime { get; set; }
    }
}
