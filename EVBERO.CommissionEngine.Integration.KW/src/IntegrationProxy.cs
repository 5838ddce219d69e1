/*
 * Loads every dealer from the dealer service in one GET and turns each into a RequesterDto for the
 * commission engine. Only the code, name, class id and MSISDN come from the service; every other
 * field gets the same fixed value for every dealer. An empty outcome is returned as null rather
 * than as an empty list.
 */
using DataContract.KW;
using EVBERO.Utilities;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using RequesterDto = DataContract.KW.RequesterDto;
namespace EVBERO.CommissionEngine.Integration.KW
{
    public class IntegrationProxy
    {
        private static string GetAuthorization() 
        {
            string Authorization = @"";
            return Authorization; 
        }
        public static async Task<List<RequesterDto>> GetAllRequesterDetails()
        {
            // Same dealer endpoint as the per-code lookups, but without the trailing slash, with
            // no path argument, and read as a list.
            List<DealerDetails> requesters = await RESTAPIWrapper.Call<List<DealerDetails>>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getDealerByCode", GetAuthorization(),null, null, RESTAPIWrapper.RESTType.GET, null, "Basic");

            List<RequesterDto> Allrequesters = new List<RequesterDto>();

            foreach (DealerDetails requester in requesters)
            {
                // Null entries are skipped, so three dealers with one null entry give two DTOs.
                if (requester != null)
                {
                    // The id maps to Code, and the single MSISDN fills three fields: the prepaid
                    // commission number, the e-reload account and the refill number.
                    Allrequesters.Add(new RequesterDto()
                    {
                        Code = requester.id,
                        Name = requester.Name,
                        RegionID = 1,
                        RequesterClassId = requester.RequesterClassId,
                        DistributerId = 1,
                        SegmentId = 5,
                        ProcessRequesterID = 1,
                        RequesterPayoutId = 1,
                        PostpaidTarget = 1000,
                        PrepaidTarget = 15,
                        PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                        PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                        CommissionPrepaidMSISDN = requester.MSISDN,
                        EReloadAccountNumber = requester.MSISDN,
                        RefillMSISDN = requester.MSISDN,
                        IsMonthlyCommission = true
                    });
                }
            }
            // Allrequesters is never null at this point, so this returns null exactly when no
            // non-null dealer came back. Callers must check for null, not for an empty list.
            if (Allrequesters != null && Allrequesters.Count >0)
                return Allrequesters;
            return null;
        }
    }
}
