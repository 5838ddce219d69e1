/*
 * Data holder for a list of request ids plus product and reference strings.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class ApproveRedemptionRequest
    {
        public List<int> reqIDs { get; set; }
        public string product { get; set; }
        public string refId { get; set; }
    }
}
