/*
 * Data holder for a schema id, a 64-bit cycle transaction id and a dealer code.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionEarningsDetails
    {
        public int schemaId { get; set; }
        public Int64 commissionCycleTransactionId { get; set; }
        public string dealerCode { get; set; }
    }
}
