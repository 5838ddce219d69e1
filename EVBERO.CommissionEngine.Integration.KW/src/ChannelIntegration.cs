/*
 * Fetches the dealer class list from the service at the FakeJsonServerUrl base address and turns
 * each entry into a common Lookup, with ID becoming Id and Code becoming Name, kept in the order
 * received.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using EVBERO.Utilities;
using DataContract.KW;
namespace EVBERO.CommissionEngine.Integration.KW
{
    public class ChannelIntegration
    {
        private static string GetAuthorization() 
        { 
            string Authorization = @"";
            return Authorization; 
        }
        public static async Task<List<EVBERO.CommissionEngine.Common.DataContract.Lookup>> GetChannelsType()
        {
            // This is a GET with no path argument and no body. The environment variable is read
            // again on every call, so a changed value is used by the next request.
            List<Channels> channels = await RESTAPIWrapper.Call<List<Channels>>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getDealerClassess", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.GET, null, "Basic");
            List<EVBERO.CommissionEngine.Common.DataContract.Lookup> lookups=new List<EVBERO.CommissionEngine.Common.DataContract.Lookup>();
            foreach (var channel in channels)
            {
                lookups.Add(new EVBERO.CommissionEngine.Common.DataContract.Lookup() {
                    Id = channel.ID, Name = channel.Code
                });
            }
            return lookups;
        }
    }
}
