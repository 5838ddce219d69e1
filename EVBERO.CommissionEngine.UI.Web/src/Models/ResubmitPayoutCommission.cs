/*
 * Data holder with a single 64-bit payout transaction id.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class ResubmitPayoutCommission
    {
        public Int64 payoutTransactionID { get; set; }
    }
}
