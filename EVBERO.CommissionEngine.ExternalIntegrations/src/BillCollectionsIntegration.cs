/*
 * Loads bill collections from the endpoint named by the FakeJsonServerUrl environment variable and
 * turns them into BillCollectionsDto records. The private helper fetches the whole list with a
 * GET. GetNewBillCollection then parses each date and applies the requested range in memory.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static EVBERO.Utilities.RESTAPIWrapper;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class BillCollectionsIntegration
    {
        public static async Task<List<BillCollectionsDto>> GetNewBillCollection(DateTime? datefrom, DateTime? dateto)
        {
            var billCollectionData = await GetNewBillCollectionByRangeDate(datefrom, dateto);
            var billCollectionDataMap = new List<BillCollectionsDto>();
            foreach (var billCollection in billCollectionData)
            {
                DateTime dateTime;
                // Each Date must be exactly yyyy-MM-dd. Any other shape throws FormatException and
                // aborts the whole load. The parsed value always has a midnight time.
                dateTime = DateTime.ParseExact(billCollection.Date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                // Both bounds are inclusive and a null bound leaves that side open. With dateto at
                // midnight of a day, that day's records still pass, because their time is also
                // midnight. A datefrom later on that same day drops them.
                if ((datefrom.HasValue && dateTime < datefrom.Value) || (dateto.HasValue && dateTime > dateto.Value))
                    continue;

                billCollectionDataMap.Add(new BillCollectionsDto
                {
                    Vat = billCollection.Vat,
                    Total = billCollection.Total,
                    BillCollectionId = billCollection.BillCollectionId,
                    CreatedBy = billCollection.CreatedBy,
                    Date = dateTime
                });
            }
            return billCollectionDataMap;
        }

        private static async Task<List<GetBillCollectionsDto>?> GetNewBillCollectionByRangeDate(DateTime? datefrom, DateTime? dateto)
        {
            var paymentsData = await RESTAPIWrapper.Call<List<GetBillCollectionsDto>>
                (Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getBillCollections", null, null, null, RESTType.GET, null, "Basic");
            return paymentsData;
        }
    }
}
