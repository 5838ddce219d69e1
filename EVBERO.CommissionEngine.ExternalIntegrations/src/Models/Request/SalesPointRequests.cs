// Request bodies of the SalesPoint API calls made by AuthApiIntigration and NotificationIntegration.
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.ExternalIntegrations.Models.Request
{
    /// <summary>
    /// Credentials body: a login name and a password, both plain strings.
    /// </summary>
    public class LoginIntegrationRequest
    {
        public string login { get; set; }
        public string password { get; set; }
    }

    public class SendSMSRequest
    {
        /// <summary>
        /// A list, so one request carries several recipients' codes that share one template and one
        /// set of parameters.
        /// </summary>
        public List<string> channel_members { get; set; }
        public string template_id { get; set; }
        public SMSParams notification_params { get; set; }
    }

    /// <summary>
    /// Every template value is text, amount and date included, so callers format numbers and dates
    /// before they fill this object.
    /// </summary>
    public class SMSParams
    {
        public string amount { get; set; }
        public string transaction_date { get; set; }
        public string channel_member_code { get; set; }
        public string extra_val_1 { get; set; }
        public string extra_val_2 { get; set; }
        public string extra_val_3 { get; set; }
    }
}
