/*
 * Data holder with a single dealer code.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class PendingCommission
    {
        public string dealerCode { get; set; }
    }
}
