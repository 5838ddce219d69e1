/*
 * Sends payout messages to four service operations: balance adjustment, adding points, e-reload
 * commission credit and removing points. Each method wraps the message string in a new Payout and
 * POSTs it as the request body with no path argument; the methods differ only in endpoint. None of
 * them returns the PayoutResponse, so callers get only a Task to await.
 */
using DataContract.KW;
using EVBERO.Utilities;
using System;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Integration.KW
{
    public class PayoutIntegration
    {
        private static string GetAuthorization() 
        {
            string Authorization = @"";
            return Authorization;
        }
        public static async Task AdjustAccountBalancePGW(string message)
        {
                Payout payout=new Payout();
                payout.Message = message;
                // The Payout goes in the body slot, the fifth argument, which the GET calls in the
                // other classes leave null.
                PayoutResponse response = await RESTAPIWrapper.Call<PayoutResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/adjustAccountBalancePGW",GetAuthorization(), null, payout, RESTAPIWrapper.RESTType.POST,null,"Basic");
        }
        public static async Task AddPoints(string message)
        {
            Payout payout = new Payout();
            payout.Message = message;
            PayoutResponse response = await RESTAPIWrapper.Call<PayoutResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/addPoints", GetAuthorization(), null, payout, RESTAPIWrapper.RESTType.POST, null, "Basic");
        }
        /// <summary>
        /// The message is passed through unchanged; building and checking its content is left to
        /// the caller.
        /// </summary>
        public static async Task CreditCommissionByEReload(string message)
        {
            Payout payout = new Payout();
            payout.Message = message;
            PayoutResponse response = await RESTAPIWrapper.Call<PayoutResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/creditCommissionByEReload", GetAuthorization(), null, payout, RESTAPIWrapper.RESTType.POST, null, "Basic");
        }
        public static async Task RemovePoints(string message)
        {
            Payout payout = new Payout();
            payout.Message = message;
            PayoutResponse response = await RESTAPIWrapper.Call<PayoutResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/removePoints", GetAuthorization(), null, payout, RESTAPIWrapper.RESTType.POST, null, "Basic");
        }
    }
}
