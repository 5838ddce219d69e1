/*
 * Holds per-dealer commission summary rows and a popup shape that lists IMSIs. Every numeric field
 * in CommissionSummary is nullable, so a missing figure stays distinct from zero.
 * CommissionSummaryPopup wraps an id and a name around a details object whose only content is a
 * list of IMSI strings.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionSummary
    {
        public String DealerCode { get; set; }
        public DateTime? RunDateTime { get; set; }
        /// <summary>
        /// CycleDate is text, unlike RunDateTime.
        /// </summary>
        public String  CycleDate { get; set; }
        public int? PrepaidCustomerBase { get; set; }
        public int? PostpaidCustomerBase { get; set; }
        public int? TotalCustomerBase { get; set; }
        public int? PrepaidTarget { get; set; }
        public int? PostpaidTarget { get; set; }
        public decimal? CalculatedAmount { get; set; }
        public decimal? PayoutAmount { get; set; }
    }
    public class CommissionSummaryPopup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public CommissionSummaryDetails Details { get; set; }
    }
    public class CommissionSummaryDetails
    {
        public List<string> IMSI { get; set; }
    }
}
