/*
 * Data holder for a schema id, a 64-bit cycle transaction id, a dealer code and an
 * include-non-achieved flag.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionSummary
    {
        public int schemaId { get; set; }
        public Int64 commissionCycleTransactionId { get; set; }
        public string dealerCode { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
