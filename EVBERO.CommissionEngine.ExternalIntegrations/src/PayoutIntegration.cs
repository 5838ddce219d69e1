/*
 * Asks the SalesPoint GetCommissionPayout endpoint to pay a commission to a channel member. Both
 * overloads first get a session from AuthApiIntigration.AuthAPI and send it as a Cookie header
 * next to the API key; an empty session means no payout call is made. The four-argument overload
 * returns the whole CommissionPayoutReponse and sends a reference transaction id. The
 * three-argument overload returns only the response message and wraps any failure in one
 * exception.
 */
using System.Net;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using Newtonsoft.Json;
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Response;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class PayoutIntegration
    {

        /// <summary>
        /// Never returns null. With no session it returns an empty response without calling the
        /// API, and a null body also gives an empty response. A non-OK status gives a response
        /// whose message is the status name, or null when no response came back.
        /// </summary>
        public static async Task<CommissionPayoutReponse> CommissionPayout(string code, string value, string schemaId, string refTrxId)
        {
            string SessionId = await AuthApiIntigration.AuthAPI();
            if (string.IsNullOrEmpty(SessionId))
            {
                return new CommissionPayoutReponse();
            }
            Dictionary<string, string> headerParam = new Dictionary<string, string>();
            headerParam.Add("api-key", Environment.GetEnvironmentVariable("SalesPointApiKey"));
            headerParam.Add("Cookie", SessionId);

            string salespointURL = Environment.GetEnvironmentVariable("SalesPointAlbevexApiURL");
            if (string.IsNullOrEmpty(salespointURL))
            {
                throw new Exception("SalesPointApiURL environment variable is not defined");
            }
            // Only code is URL-escaped, with null sent as an empty string. value, schemaId and
            // refTrxId are inserted as given.
            string parametters = string.Format("?channel_member_code={0}&value={1}&process_type={2}&ref_trx_id={3}", Uri.EscapeDataString(code ?? ""), value, schemaId, refTrxId);
            HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(salespointURL, "GetCommissionPayout", null, parametters, null, RESTAPIWrapper.RESTType.GET, headerParam);
            if (resultAPI != null && resultAPI.StatusCode == HttpStatusCode.OK)
            {
                string responseString = await resultAPI.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<CommissionPayoutReponse>(responseString) ?? new CommissionPayoutReponse();
            }
            return new CommissionPayoutReponse { message = resultAPI?.StatusCode.ToString() };
        }

        /// <summary>
        /// Returns the response message, or an empty string when there is no session, no response,
        /// or a status other than OK.
        /// </summary>
        public static async Task<string> CommissionPayout(string code, string value, string schemaName)
        {
            string result = "";
            // Any exception, including the missing-URL one below, is rethrown as Commission payout
            // call failed, with the original kept as the inner exception.
            try
            {
                string SessionId = await AuthApiIntigration.AuthAPI();
                if (!string.IsNullOrEmpty(SessionId))
                {
                    Dictionary<string, string> headerParam = new Dictionary<string, string>();
                    headerParam.Add("api-key", Environment.GetEnvironmentVariable("SalesPointApiKey"));
                    headerParam.Add("Cookie", SessionId);

                    string salespointURL = Environment.GetEnvironmentVariable("SalesPointAlbevexApiURL");
                    if (string.IsNullOrEmpty(salespointURL))
                    {
                        throw new Exception("SalesPointApiURL environment variable is not defined");
                    }
                    // Sends no ref_trx_id, unlike the four-argument overload.
                    string parametters = string.Format("?channel_member_code={0}&value={1}&process_type={2}", code, value, schemaName);
                    HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(salespointURL, "GetCommissionPayout", null, parametters, null, RESTAPIWrapper.RESTType.GET, headerParam);

                    if (resultAPI != null)
                    {
                        if (resultAPI.StatusCode == HttpStatusCode.OK)
                        {
                            string responseString = await resultAPI.Content.ReadAsStringAsync();
                            CommissionPayoutReponse apiDataResult = JsonConvert.DeserializeObject<CommissionPayoutReponse>(responseString);
                             result = apiDataResult.message;
                            return result;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Commission payout call failed", ex);
            }
        }

    }
}
