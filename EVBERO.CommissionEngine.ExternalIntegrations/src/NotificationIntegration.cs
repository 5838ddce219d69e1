/*
 * Sends an SMS notification to one channel member through the Sales Point SendNotification
 * endpoint. SendSMS first obtains a session from AuthApiIntigration.AuthAPI, then posts the
 * request with the API key and that session_id cookie as headers.
 */
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Request;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static EVBERO.Utilities.RESTAPIWrapper;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class NotificationIntegration
    {
        /// <summary>
        /// Returns false when login yields no session or when any exception is thrown, including
        /// missing environment variables during login. True only means the POST finished without
        /// throwing, since the reply is not examined.
        /// </summary>
        public static async Task<bool> SendSMS(string dealerCode, double amount, string transactionDate, string notificationId)
        {
            try
            {
                var SessionId = await AuthApiIntigration.AuthAPI();
                if (!string.IsNullOrEmpty(SessionId))
                {
                    Dictionary<string, string> headerParam = new Dictionary<string, string>
                    {
                        { "api-key", Environment.GetEnvironmentVariable("SalesPointApiKey") },
                        { "Cookie", SessionId }
                    };
                    // notificationId is sent as template_id, and dealerCode appears both as the
                    // only recipient and as a parameter. amount is formatted with the current
                    // culture, so 12.5 may read 12,5 where the decimal separator is a comma. The
                    // three extra values are sent as empty strings.
                    SendSMSRequest body = new SendSMSRequest()
                    {
                        channel_members = new List<string> { dealerCode },
                        template_id = notificationId,
                        notification_params = new SMSParams
                        {
                            amount = amount.ToString(),
                            transaction_date = transactionDate,
                            channel_member_code = dealerCode,
                            extra_val_1 = "",
                            extra_val_2 = "",
                            extra_val_3 = ""
                        }
                    };
                    await RESTAPIWrapper.Call(Environment.GetEnvironmentVariable("SalesPointApiURL"), "SendNotification", null, null, body,
                    RESTType.POST, headerParam, "Basic");
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
