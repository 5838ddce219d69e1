/*
 * Data holder for a schema id and an include-non-achieved flag.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionSummaryColumns
    {
        public int schemaId { get; set; }
        public bool includeNonAchived { get; set; }
    }
}
