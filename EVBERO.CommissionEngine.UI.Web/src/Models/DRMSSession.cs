/*
 * Per-user session data: identity, privileges as integer ids, menu and theme strings, a balance
 * kept as text, and a category id.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class DRMSSession
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public List<int> UserPrivilages { get; set; }
        public string UserMenu { get; set; }
        public string Theme { get; set; }
        public string Balance { get; set; }
        public int CategoryId { get; set; }
    }
}
