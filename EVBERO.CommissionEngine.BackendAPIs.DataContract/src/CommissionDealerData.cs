/*
 * Extends BaseCommissionData with dealer-level inputs: achieved events keyed by string, customer
 * base and recharge figures, prepaid and postpaid targets, segment, and whether the target was
 * exceeded and by how much.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionDealerData : BaseCommissionData
    {
        public Dictionary<string, AchievedCommissionableEvent> AchievedCommissionableEvents { get; set; }
        public String DealerCode { get; set; }
        public Int32 CustomerBaseCount { get; set; }
        public Double TotalRecharges { get; set; }
        /// <summary>
        /// AverageRecharges and TargetExceedDifference are decimal while TotalRecharges is double,
        /// so mixing them needs an explicit conversion.
        /// </summary>
        public decimal AverageRecharges { get; set; }
        public int PrepaidTarget { get; set; }
        public int PostpaidTarget { get; set; }
        public int Segment { get; set; }
        public bool IsMonthlyCommission { get; set; }
        public decimal TargetExceedDifference { get; set; }
        public bool TargetExceed { get; set; }
    }
}
