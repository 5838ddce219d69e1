/*
 * Fetches self-care onboarding details for one email with a single GET and returns the SCResponse
 * unchanged.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using EVBERO.Utilities;
using DataContract.KW;
namespace EVBERO.CommissionEngine.Integration.KW
{
    public class SelfCareIntegration
    {
        private static string GetAuthorization() { string Authorization = @""; return Authorization; }

        public static async Task<SCResponse> GetSCOnBordingDetails(string Email)
        {
            // Email fills the path-argument slot, matching the lookup calls in the other
            // integration classes.
            SCResponse SCResponse = await RESTAPIWrapper.Call<SCResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/selfCare/", GetAuthorization(), Email, null, RESTAPIWrapper.RESTType.GET, null, "Basic");

            return SCResponse;
        }

    }
}
