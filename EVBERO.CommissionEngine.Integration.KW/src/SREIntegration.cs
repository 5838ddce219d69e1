/*
 * Asks the SRE service for a package price keyed by email and returns the SREResponse as
 * deserialized, with no mapping.
 */
using DataContract.KW;
using EVBERO.Utilities;
using System;
using System.Threading.Tasks;
namespace EVBERO.CommissionEngine.Integration.KW
{
    public class SREIntegration
    {
        private static string GetAuthorization()
        {
            string Authorization = @"";
            return Authorization;
        }
        public static async Task<SREResponse> GetPackagePriceFromSRE(string Email)
        {
            // Email goes in the path-argument slot, as the dealer code does in the dealer lookups.
            SREResponse SREresponse = await RESTAPIWrapper.Call<SREResponse>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getPackagePriceFromSRE/", GetAuthorization(),Email, null, RESTAPIWrapper.RESTType.GET, null,"Basic");
            return SREresponse;
        }
    }
}
