/*
 * Fetches plan-upgrade records for a date range and turns each one into a string dictionary keyed
 * by field name. GetNewUpgrades drives the flow: GetUpgradeHistoriesByRangeDate reads either the
 * FakeJsonServerUrl endpoint or the configured API and maps the API rows to UpgradeHistoryDto. The
 * list is then sorted by its day-first upgrade date, and ConvertObjectsToDictionaryList converts
 * each record through ConvertObjectToDictionary. All settings come from environment variables read
 * on every call, and a null or non-OK HTTP response yields an empty list.
 */
using System.Data;
using System.Net;
using System.Globalization;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using Newtonsoft.Json;
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Response;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class UpgradeHistoryIntegration
    {
        public static async Task<List<Dictionary<string, string>>> GetNewUpgrades(IUnitOfWork unitOfWorkkw, DateTime? datefrom, DateTime dateto)
        {
            List<UpgradeHistoryDto> upgradesData = await GetUpgradeHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            // Dates that don't match dd.MM.yyyy sort as DateTime.MinValue, so they come first;
            // OrderBy is stable, so records with equal dates keep their fetched order.
            upgradesData = upgradesData.OrderBy(x => DateTime.TryParseExact(x.UpgradeDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue).ToList();
            return ConvertObjectsToDictionaryList(unitOfWorkkw, upgradesData);
        }

        public static async Task<List<UpgradeHistoryDto>> GetUpgradeHistoriesByRangeDate(IUnitOfWork unitOfWork, DateTime? datefrom, DateTime dateto)
        {
            // bool.Parse throws when EnableFakeServer is unset or isn't true/false text, so the
            // variable must be defined whichever branch is wanted.
            bool isEnableFakeServer = bool.Parse(Environment.GetEnvironmentVariable("EnableFakeServer"));
            List<UpgradeHistoryDto> upgradesData = new List<UpgradeHistoryDto>();
            if (isEnableFakeServer)
            {
                // In this branch the date range is not sent and the body is read straight into
                // UpgradeHistoryDto, with no field mapping.
                HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getUpgradeHistories", null, null, null, RESTAPIWrapper.RESTType.GET);
                if (resultAPI != null && resultAPI.StatusCode == HttpStatusCode.OK)
                {
                    string responseString = await resultAPI.Content.ReadAsStringAsync();
                    List<UpgradeHistoryDto> apiDataResult = JsonConvert.DeserializeObject<List<UpgradeHistoryDto>>(responseString);
                    if (apiDataResult != null)
                    {
                        upgradesData = apiDataResult;
                    }
                }
            }
            else
            {
                Dictionary<string, string> headerParam = new Dictionary<string, string>();
                headerParam.Add("api-key", Environment.GetEnvironmentVariable("SalesPointApiKey"));

                var UrlParam = "?";
                // A missing start date makes the range start at the current local date; only the
                // date part is sent.
                if (datefrom == null)
                {
                    datefrom = DateTime.Now;
                }
                // Both bounds go out as yyyy-MM-dd query parameters, in a string that already
                // begins with the question mark.
                UrlParam += "date_from=" + ((DateTime)datefrom).ToString("yyyy-MM-dd");
                UrlParam += "&date_to=" + dateto.ToString("yyyy-MM-dd");

                string salespointURL = Environment.GetEnvironmentVariable("SalesPointAlbevexApiURL");
                if (string.IsNullOrEmpty(salespointURL))
                {
                    throw new Exception("SalesPointApiURL environment variable is not defined");
                }
                string salesPointApiBearerToken = Environment.GetEnvironmentVariable("SalesPointApiBearerToken");
                if (string.IsNullOrEmpty(salesPointApiBearerToken))
                {
                    throw new Exception("salesPointApiBearerToken Env variable is not defined");
                }
                // The call carries the bearer token with the Bearer scheme, plus an api-key header
                // read from SalesPointApiKey.
                HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(salespointURL, "GetUpgradeHistory", salesPointApiBearerToken, UrlParam, null, RESTAPIWrapper.RESTType.GET, headerParam, "Bearer");

                if (resultAPI != null && resultAPI.StatusCode == HttpStatusCode.OK)
                {
                    string responseString = await resultAPI.Content.ReadAsStringAsync();
                    List<UpgradeHistoryReponse> apiDataResult = JsonConvert.DeserializeObject<List<UpgradeHistoryReponse>>(responseString);

                    // Each row is mapped on its own: a row whose mapping throws is logged to the
                    // database and skipped, and the remaining rows still load.
                    foreach (var item in apiDataResult)
                    {
                        try
                        {
                            // A null newPlanPrice becomes 0, and invariant formatting keeps a dot
                            // separator, so 12.5 is stored as the text 12.5 whatever the machine
                            // locale.
                            upgradesData.Add(new UpgradeHistoryDto
                            {
                                UpgradeId = item.transactionId,
                                NewPrice = item.newPlanPrice.GetValueOrDefault().ToString(CultureInfo.InvariantCulture),
                                NewPlan = item.newPlanCode,
                                OldPlan = item.oldPlanCode,
                                UpgradeBy = item.DealerCode,
                                UpgradeDate = item.date,
                                SoldToParty = item.accountId
                            });
                        }
                        catch (Exception ex)
                        {
                            await unitOfWork.Logs.LogToDb("Catching UpgradeHistory data Objects", LogType.INFO, $"Error While parsing UpgradeHistory data Data: {JsonConvert.SerializeObject(item)}, Error : {ex.Message} , stackTrace : {ex.StackTrace}", "");
                        }
                    }
                }
            }

            return upgradesData;
        }

        static Dictionary<string, string> ConvertObjectToDictionary(UpgradeHistoryDto upgrade)
        {
            DateTime RangeDate;
            // The parse result is not checked: an unparseable date leaves RangeDate at
            // DateTime.MinValue, which is written out as a year-one date rather than dropped.
            DateTime.TryParseExact(upgrade.UpgradeDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out RangeDate);
            // The keys match the UpgradeHistoryDto property names, and the date is rewritten from
            // day-first dotted form to year-first dashed form.
            Dictionary<string, string> parameters = new Dictionary<string, string> {
                {"UpgradeDate", RangeDate.ToString("yyyy-MM-dd")},
                {"UpgradeId", upgrade.UpgradeId },
                {"NewPrice", upgrade.NewPrice },
                {"NewPlan", upgrade.NewPlan },
                {"OldPlan", upgrade.OldPlan },
                {"UpgradeBy", upgrade.UpgradeBy },
                {"SoldToParty", upgrade.SoldToParty }
            };
            return parameters;
        }

        /// <summary>
        /// Builds one dictionary per record in input order; an empty list gives an empty result.
        /// </summary>
        public static List<Dictionary<string, string>> ConvertObjectsToDictionaryList(IUnitOfWork unitOfWorkkw, List<UpgradeHistoryDto> upgradeHistory)
        {
            List<Dictionary<string, string>> response = new List<Dictionary<string, string>>();
            foreach (var upgrade in upgradeHistory)
            {
                response.Add(ConvertObjectToDictionary(upgrade));
            }
            return response;
        }
    }
}
