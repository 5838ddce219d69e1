/*
 * Data holder for a 64-bit transaction id and a schema id.
 */
using System;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class SuspendCycleTransactionSchema
    {
        public Int64 commissionTransactionId { get; set; }
        public int schemaId { get; set; }
    }
}
