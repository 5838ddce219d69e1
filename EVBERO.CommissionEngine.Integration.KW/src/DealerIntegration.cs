/*
 * Thin pass-throughs to the dealer service: each method sends one GET with the given code as the
 * path argument and returns the deserialized DealerDetails or TeamDetails unchanged, null
 * included.
 */
using System;
using System.Threading.Tasks;
using EVBERO.Utilities;
using DataContract.KW;


namespace EVBERO.CommissionEngine.Integration.KW
{
    public class DealerIntegration
    {
        private static string GetAuthorization() { 
            string Authorization = @"";
            return Authorization; }
        public static async Task<DealerDetails> GetDealerByCode(string DealerCode)
        {
                // Uses the same endpoint and arguments as ClassIdIntegration, so both see the same
                // dealer data.
                DealerDetails dealerDetails = await RESTAPIWrapper.Call<DealerDetails>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getDealerByCode/", GetAuthorization(),DealerCode, null, RESTAPIWrapper.RESTType.GET,null,"Basic");
                return dealerDetails;
        }
        public static async Task<TeamDetails> GetTeamDetails(string LeaderCode)
        {
            // LeaderCode selects the team; nothing here maps or checks it.
            TeamDetails TeamDetails = await RESTAPIWrapper.Call<TeamDetails>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getTeamDetails/", GetAuthorization(), LeaderCode, null, RESTAPIWrapper.RESTType.GET,null,"Basic");
            return TeamDetails;
        }

    }
}
