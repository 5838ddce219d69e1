/*
 * Data holder for a list of request ids and a reason string.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class RejectRedemptionRequest
    {
        public List<int> reqIDs { get; set; }
        public string reason { get; set; }
    }
}
