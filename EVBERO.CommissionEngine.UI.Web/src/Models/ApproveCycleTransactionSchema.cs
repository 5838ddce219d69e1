/*
 * Data holder for a commission transaction id, a schema id and an include-non-achieved flag.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class ApproveCycleTransactionSchema
    {
        public Int64 commissionTransactionId { get; set; }
        public int schemaId { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
