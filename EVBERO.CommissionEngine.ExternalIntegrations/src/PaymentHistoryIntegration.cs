/*
 * Fetches payment histories for a date range and reshapes them for the commission engine, either
 * as PaymentHistoryDto lists or as string dictionaries. Every public method goes through
 * GetPaymentHistoriesByRangeDate, which picks its source from the EnableFakeServer variable. One
 * source is a JSON endpoint read without dates or credentials; the other is the SalesPoint
 * GetBillPaymentHistory call with an API key, a bearer token and the date range. Dealer variants
 * filter in memory by UserId, which the live source fills from each record's DealerCode.
 * ConvertObjectToDictionary rewrites PaymentDate from dd.MM.yyyy to yyyy-MM-dd. Nothing is cached,
 * so each call makes a fresh request.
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
    public class PaymentHistoryIntegration
    {

        /// <summary>
        /// Returns one dictionary per payment, sorted ascending by payment date. A null datefrom is
        /// allowed; the live source turns it into today.
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> GetNewPaymentss(IUnitOfWork unitOfWorkkw, DateTime? datefrom, DateTime dateto)
        {
            List<PaymentHistoryDto> ordesData = await GetPaymentHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            // Payment dates that don't match dd.MM.yyyy, including the empty text the live mapping
            // uses for a missing date, sort as DateTime.MinValue and come first. Equal dates keep
            // source order.
            ordesData = ordesData.OrderBy(x => DateTime.TryParseExact(x.PaymentDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue).ToList();
            List<Dictionary<string, string>> listParameters = new List<Dictionary<string, string>>();
            foreach (PaymentHistoryDto Payment in ordesData)
            {
                DateTime RangeDate;
                var result = DateTime.TryParseExact(Payment.PaymentDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out RangeDate);
                Dictionary<string, string> parameters = ConvertObjectToDictionary(Payment);
                listParameters.Add(parameters);
            }

            return listParameters;
        }

        /// <summary>
        /// Returns an empty list when the response is null or not 200 OK. It throws only when
        /// configuration is missing.
        /// </summary>
        static async Task<List<PaymentHistoryDto>> GetPaymentHistoriesByRangeDate(IUnitOfWork unitOfWork, DateTime? datefrom, DateTime dateto)
        {
            // EnableFakeServer must hold true or false in any letter case; bool.Parse throws on
            // null or any other value.
            bool isEnableFakeServer = bool.Parse(Environment.GetEnvironmentVariable("EnableFakeServer"));
            List<PaymentHistoryDto> paymentsData = new List<PaymentHistoryDto>();
            if (isEnableFakeServer)
            {
                HttpResponseMessage resultAPI = null;
                // The fake source receives no dates, token or headers, so its whole list comes
                // back whatever range is asked for.
                resultAPI = await RESTAPIWrapper.Call(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getPaymentHistories", null, null, null, RESTAPIWrapper.RESTType.GET);
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        string responseString = await resultAPI.Content.ReadAsStringAsync();
                        List<PaymentHistoryDto> apiDataResult = JsonConvert.DeserializeObject<List<PaymentHistoryDto>>(responseString);
                        // A JSON body of null deserializes to null, which leaves the empty list in
                        // place.
                        if (apiDataResult != null)
                        {
                            paymentsData = apiDataResult;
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
                // Both bounds are sent as yyyy-MM-dd, so any time of day is dropped.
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
                HttpResponseMessage resultAPI = await RESTAPIWrapper.Call(salespointURL, "GetBillPaymentHistory", salesPointApiBearerToken, UrlParam, null, RESTAPIWrapper.RESTType.GET, headerParam, "Bearer");
                
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        string responseString = await resultAPI.Content.ReadAsStringAsync();
                        List<PaymentHistoryReponse> apiDataResult = JsonConvert.DeserializeObject<List<PaymentHistoryReponse>>(responseString);

                        foreach (var item in apiDataResult)
                        {
                            // Each record is mapped in its own try, so one bad record is logged
                            // and skipped while the rest are kept.
                            try
                            {
                                // Null text fields become empty strings, so later string work does
                                // not meet null. Vat is always 0 from this source because the
                                // response gives no VAT value.
                                PaymentHistoryDto paymentHistory = new PaymentHistoryDto
                                {
                                    ActivationId = item.activationId ?? "",
                                    PaymentDate = item.date ?? "",
                                    PaymentId = item.paymentId ?? "",
                                    Vat = 0,
                                    UserId = item.DealerCode ?? ""
                                };
                                // An empty or missing total counts as 0. Text that double.Parse
                                // rejects throws FormatException, and the catch below drops that
                                // record.
                                paymentHistory.Total = String.IsNullOrEmpty(item.total) ? 0 : double.Parse(item.total);
                                paymentsData.Add(paymentHistory
                                );
                            }
                            catch (Exception ex)
                            {
                                // The record is logged at INFO level with the serialized item, the
                                // error message and the stack trace.
                                await unitOfWork.Logs.LogToDb("Catching PaymentHistory data Objects", LogType.INFO, $"Error While parsing PaymentHistory data Data: {JsonConvert.SerializeObject(item)}, Error : {ex.Message} , stackTrace : {ex.StackTrace}", "");
                            }

                        }
                    }
                }
            }

            return paymentsData;

        }

        /// <summary>
        /// Fetches the full range, then keeps payments whose UserId equals DealerCode exactly; the
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public static async Task<List<PaymentHistoryDto>> GetPaymentHistoriesByDealerCode(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto, string DealerCode)
        {
            List<PaymentHistoryDto> paymentData = await GetPaymentHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            List<PaymentHistoryDto> paymentDataByDealer = paymentData.Where(x => x.UserId == DealerCode).ToList();
            return paymentDataByDealer;

        }

        /// <summary>
        /// Returns the unfiltered range in source order.
        /// </summary>
        public static async Task<List<PaymentHistoryDto>> GetPaymentHistories(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto)
        {
            List<PaymentHistoryDto> paymentData = await GetPaymentHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            return paymentData;

        }

        /// <summary>
        /// Uses the same UserId filter as GetPaymentHistoriesByDealerCode, then converts each kept
        /// payment to a dictionary. The list is not sorted by date.
        /// </summary>
        public static async Task<List<Dictionary<string, string>>> GetDealerPaymentHistories(IUnitOfWork unitOfWorkkw, DateTime datefrom, DateTime dateto, string DealerCode)
        {
            List<PaymentHistoryDto> paymentData = await GetPaymentHistoriesByRangeDate(unitOfWorkkw, datefrom, dateto);
            List<PaymentHistoryDto> PaymentDataByDealer = paymentData.Where(x => x.UserId == DealerCode).ToList();
            List<Dictionary<string, string>> listParameters = new List<Dictionary<string, string>>();
            foreach (PaymentHistoryDto payment in PaymentDataByDealer)
            {
                Dictionary<string, string> parameters = ConvertObjectToDictionary(payment);
                listParameters.Add(parameters);
            }

            return listParameters;

        }
        /// <summary>
        /// Builds the six-key parameter map. An unparseable PaymentDate leaves RangeDate at its
        /// default, giving 0001-01-01; for input 07.02.YYYY the value is YYYY-02-07.
        /// </summary>
        static Dictionary<string, string> ConvertObjectToDictionary(PaymentHistoryDto paymentHistory)
        {
            DateTime RangeDate;
            var result = DateTime.TryParseExact(paymentHistory.PaymentDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out RangeDate);
            Dictionary<string, string> parameters = new Dictionary<string, string> {
                { "Date", RangeDate.ToString("yyyy-MM-dd") },
                { "PaymentId",paymentHistory.PaymentId },
                { "Total",paymentHistory.Total.ToString() },
                { "ActivationId", paymentHistory.ActivationId },
                { "UserId", paymentHistory.UserId },
                { "Vat",paymentHistory.Vat.ToString() }
            };
            return parameters;
        }
        /// <summary>
        /// Converts a list the caller already holds, keeping its order, with no HTTP call.
        /// </summary>
        public static List<Dictionary<string, string>> ConvertObjectsToDictionaryList(IUnitOfWork unitOfWorkkw, List<PaymentHistoryDto> paymentHistory)
        {
            List<Dictionary<string, string>> response = new List<Dictionary<string, string>>();
            foreach (var payment in paymentHistory)
            {
                response.Add(ConvertObjectToDictionary(payment));
            }
            return response;
        }
    }
}
