/*
 * Data holder for a 32-bit cycle transaction id, a schema id and a dealer code.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionSimsPack
    {
        public int commissionCycleTransactionId { get; set; }
        public int schemaId { get; set; }
        public string dealerCode { get; set; }
    }
}
