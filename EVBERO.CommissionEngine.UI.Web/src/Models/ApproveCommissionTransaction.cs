/*
 * Data holder for a commission transaction id (64-bit) and an include-non-achieved flag.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class ApproveCommissionTransaction
    {
        public Int64 commissionTransactionId { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
