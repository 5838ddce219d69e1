/*
 * Resolves two dealer codes to class ids through the dealer lookup endpoint and packs them into
 * one ClassIDResponse. The dealer's own class id becomes RequesterClassId and the sold-to party's
 * class id becomes DistributerId.
 */
using System;
using System.Threading.Tasks;
using DataContract.KW;
using EVBERO.Utilities;

namespace EVBERO.CommissionEngine.Integration.KW
{
	public class ClassIdIntegration
	{
		private static string GetAuthorization() {
            string Authorization = @"";
            return Authorization; }
		public static async Task<ClassIDResponse> GetClassIdByCode (string dealercode, string soldto)
		{
			// The two lookups are awaited one after the other, not in parallel, so the total time
			// is about the sum of both calls.
			DealerDetails dealercodedetails = await RESTAPIWrapper.Call<DealerDetails>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getDealerByCode/",GetAuthorization(), dealercode, null, RESTAPIWrapper.RESTType.GET,null,"Basic");
			DealerDetails soldtodetails = await RESTAPIWrapper.Call<DealerDetails>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getDealerByCode/",GetAuthorization(), soldto, null, RESTAPIWrapper.RESTType.GET,null,"Basic");
			// A null lookup result gives 0 for that field instead of failing; for example, an
			// unknown soldto gives DistributerId 0 while RequesterClassId is still filled.
			ClassIDResponse classIDResponse = new ClassIDResponse()
			{
				DistributerId = soldtodetails == null ? 0 : soldtodetails.RequesterClassId,
				RequesterClassId = dealercodedetails == null ? 0 : dealercodedetails.RequesterClassId
			};
			return classIDResponse;
		}
	}
}
