/*
 * Data holder for a 64-bit cycle id, a schema filter id, a dealer code and an include-non-achieved
 * flag.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionCycleSchemata
    {
        public Int64 commissionCycleId { get; set; }
        public int schemaIdFilter { get; set; }
        public string dealerCode { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
