/*
 * Data holder with a single 64-bit commission transaction id.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class RejectCommissionTransaction
    {
        public Int64 commissionTransactionId { get; set; }
    }
}
