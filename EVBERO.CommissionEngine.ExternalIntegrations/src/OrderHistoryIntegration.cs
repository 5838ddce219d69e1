/*
 * Fetches order histories for a date range and reshapes them for the commission engine, either as
 * OrderHistoryDto lists or as string dictionaries. Every public method goes through
 * GetOrderHistoriesByRangeDate, which picks its source from the EnableFakeServer variable. One
 * source is a JSON endpoint read without dates or credentials; the other is the SalesPoint
 * GetOrderHistory call with an API key, a bearer token and the date range. Dealer variants filter
 * the fetched list in memory by CreatedBy, and dictionary variants pass each order through
 * ConvertObjectToDictionary, which rewrites the dd.MM.yyyy start date as yyyy-MM-dd. Nothing is
 * kept between calls, so each call makes a fresh HTTP request.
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
    public class OrderHistoryIntegration
    {
        /// <summary>
        /// Returns one dictionary per order, sorted ascending by start date. A null datefrom is
        /// allowed; the live source turns it into today.
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> GetNewOrderss(IUnitOfWork unitOfWorkkw, DateTime? datefrom, DateTime dateto)
        {
            List<OrderHistoryDto> ordesData = await GetOrderHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            // Start dates that don't match dd.MM.yyyy sort as DateTime.MinValue, so they come
            // first. OrderBy is stable, so equal dates keep the order the source returned.
            ordesData = ordesData.OrderBy(x => DateTime.TryParseExact(x.StartDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue).ToList();
            List<Dictionary<string, string>> listParameters = new List<Dictionary<string, string>>();
            foreach (OrderHistoryDto order in ordesData)
            {
                DateTime RangeDate;
                var result = DateTime.TryParseExact(order.StartDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out RangeDate);
                Dictionary<string, string> parameters = ConvertObjectToDictionary(order);
                listParameters.Add(parameters);
            }

            return listParameters;
        }

        /// <summary>
        /// Returns an empty list, not an exception, when the response is null or not 200 OK. It
        /// throws only when configuration is missing.
        /// </summary>
        static async Task<List<OrderHistoryDto>> GetOrderHistoriesByRangeDate(IUnitOfWork unitOfWork, DateTime? datefrom, DateTime dateto)
        {
            // bool.Parse accepts only true or false in any letter case and throws on null or other
            // text, so EnableFakeServer must always be set.
            bool isEnableFakeServer = bool.Parse(Environment.GetEnvironmentVariable("EnableFakeServer"));
            List<OrderHistoryDto> ordersData = new List<OrderHistoryDto>();
            if (isEnableFakeServer)
            {
                HttpResponseMessage resultAPI = null;
                // The fake source gets no dates, token or headers, so it returns its whole list
                // whatever datefrom and dateto are.
                resultAPI = await RESTAPIWrapper.Call(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getOrderHistories", null, null, null, RESTAPIWrapper.RESTType.GET);
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        string responseString = await resultAPI.Content.ReadAsStringAsync();
                        List<OrderHistoryDto> apiDataResult = JsonConvert.DeserializeObject<List<OrderHistoryDto>>(responseString);
                        // A JSON body of null deserializes to null; in that case the empty list is
                        // kept.
                        if (apiDataResult != null)
                        {
                            ordersData = apiDataResult;
                        }
                    }
                }
            }
            else
            {
                Dictionary<string, string> headerParam = new Dictionary<string, string>();
                headerParam.Add("api-key", Environment.GetEnvironmentVariable("SalesPointApiKey"));

                var UrlParam = "?";
                // A null start falls back to the current local date, so the range becomes today
                // through dateto.
                if (datefrom == null)
                {
                    datefrom = DateTime.Now;
                }
                // Both bounds are sent as yyyy-MM-dd, so the time of day is dropped. The string
                // starts with ? because the whole query is passed as one URL parameter.
                UrlParam +=  "date_from=" + ((DateTime)datefrom).ToString("yyyy-MM-dd");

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
                HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(salespointURL, "GetOrderHistory", salesPointApiBearerToken, UrlParam, null, RESTAPIWrapper.RESTType.GET, headerParam, "Bearer");
                
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        string responseString = await resultAPI.Content.ReadAsStringAsync();
                        List<OrderHistoryReponse> apiDataResult = JsonConvert.DeserializeObject<List<OrderHistoryReponse>>(responseString);

                        foreach (var item in apiDataResult)
                        {
                            // Each item is mapped in its own try, so one bad record is logged and
                            // skipped instead of failing the whole batch.
                            try
                            {

                            // A missing price becomes 0 through GetValueOrDefault. StartDate is
                            // copied as raw text, and the later sorting and conversion expect it
                            // in dd.MM.yyyy form.
                            ordersData.Add(new OrderHistoryDto
                            {
                                    OrderId = item.orderId,
                                    ContractId = item.contractId,
                                    CreatedBy = item.DealerCode,
                                    ServicePrice = item.price.GetValueOrDefault(),
                                    ServiceType = item.serviceType,
                                    SoldToParty = item.soldToParty.ToString(),
                                    StartDate = item.startDate
                                }
                            );
                            }
                            catch (Exception ex)
                            {
                            // The record is logged at INFO level with the serialized item, the
                            // error message and the stack trace, then the loop goes on.
                            await unitOfWork.Logs.LogToDb("Catching OrderHistory data Objects", LogType.INFO, $"Error While parsing OrderHistory data Data: {JsonConvert.SerializeObject(item)}, Error : {ex.Message} , stackTrace : {ex.StackTrace}", "");
                            }

                        }
                    }
                }
            }

            return ordersData;

        }

        /// <summary>
        /// Fetches the full range, then keeps orders whose CreatedBy equals DealerCode exactly.
        /// String == is ordinal and case-sensitive, so the letter case must match.
        /// </summary>
        public static async Task<List<OrderHistoryDto>> GetOrderHistoriesByDealerCode(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto, string DealerCode)
        {
            List<OrderHistoryDto> ordersData = await GetOrderHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            List<OrderHistoryDto> ordersDataByDealer = ordersData.Where(x => x.CreatedBy == DealerCode).ToList();
            return ordersDataByDealer;

        }

        /// <summary>
        /// Returns the unfiltered range as fetched, in source order.
        /// </summary>
        public static async Task<List<OrderHistoryDto>> GetOrderHistories(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto, string DealerCode)
        {
            List<OrderHistoryDto> ordersData = await GetOrderHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            return ordersData;

        }

        /// <summary>
        /// Uses the same filter as GetOrderHistoriesByDealerCode, then converts each kept order to
        /// a dictionary. Unlike GetNewOrderss, the result is not sorted by date.
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> GetDealerOrderHistories(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto, string DealerCode)
        {
            List<OrderHistoryDto> OrderData = await GetOrderHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            List<OrderHistoryDto> OrderDataByDealer = OrderData.Where(x => x.CreatedBy == DealerCode).ToList();
            List<Dictionary<string, string>> listParameters = new List<Dictionary<string, string>>();
            foreach (OrderHistoryDto Order in OrderDataByDealer)
            {
                Dictionary<string, string> parameters = ConvertObjectToDictionary(Order);
                listParameters.Add(parameters);
            }

            return listParameters;

        }
        /// <summary>
        /// Builds the seven-key parameter map. If StartDate fails to parse, RangeDate keeps its
        /// default and the value becomes 0001-01-01; for input 07.02.YYYY the value is YYYY-02-07.
        /// </summary>
        static Dictionary<string, string> ConvertObjectToDictionary(OrderHistoryDto order)
        {
            DateTime RangeDate;
            var result = DateTime.TryParseExact(order.StartDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out RangeDate);
            Dictionary<string, string> parameters = new Dictionary<string, string> {
                {"StartDate", RangeDate.ToString("yyyy-MM-dd")},
                {"OrderId",order.OrderId },
                {"ContractId",order.ContractId.ToString() },
                {"ServiceType", order.ServiceType },
                {"CreatedBy", order.CreatedBy },
                {"SoldToParty",order.SoldToParty.ToString() },
                {"ServicePrice", order.ServicePrice.ToString() }

            };
            return parameters;
        }
        /// <summary>
        /// Converts a list the caller already holds, keeping its order, with no HTTP call and no
        /// sorting.
        /// </summary>
        public static List<Dictionary<string, string>> ConvertObjectsToDictionaryList(IUnitOfWork unitOfWorkkw, List<OrderHistoryDto> orderHistory)
        {
            List<Dictionary<string, string>> response = new List<Dictionary<string, string>>();
            foreach (var order in orderHistory)
            {
                response.Add(ConvertObjectToDictionary(order));
            }
            return response;
        }
    }
}
