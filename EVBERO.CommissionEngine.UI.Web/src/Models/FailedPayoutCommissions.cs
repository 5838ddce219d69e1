/*
 * Filter set for failed payouts: string dates and location fields, integer region and segment ids,
 * a dealer and a requester id.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class FailedPayoutCommissions
    {
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
        public string distributor { get; set; }
        public string area { get; set; }
        public int regionID { get; set; }
        public int segmentId { get; set; }
        public string dealer { get; set; }
        public int requesterId { get; set; }
    }
}
