/*
 * Data holder for a cycle transaction id, a schema id, a dealer code and an include-non-achieved
 * flag.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class DealerCommissionDetails
    {
        public int commissionCycleTransactionId { get; set; }
        public int schemaId { get; set; }
        public string dealerCode { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
