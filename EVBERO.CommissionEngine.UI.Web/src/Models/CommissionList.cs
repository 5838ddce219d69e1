/*
 * Filter set for listing commissions. Dates are plain strings, so their format is whatever the
 * producer sends; the ids for status, schema, region and segment are integers.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionList
    {
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
        public int approvalStatus { get; set; }
        public int schemaIdFilter { get; set; }
        public string dealerCode { get; set; }
        public string distributor { get; set; }
        public string area { get; set; }
        public int regionId { get; set; }
        public int segmentId { get; set; }
    }
}
