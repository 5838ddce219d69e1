/*
 * Data holder for a cycle transaction id, a schema id and a dealer string.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionSummaryPopup
    {
        public int commissionCycleTransactionId { get; set; }
        public int schemaId { get; set; }
        public string dealer { get; set; }
    }
}
