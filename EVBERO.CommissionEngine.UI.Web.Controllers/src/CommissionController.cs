/*
 * Serves the commission pages and passes their data requests on to the backend API. Most actions
 * build a query string of name=value pairs and call RESTAPIWrapper.Call with the host from the
 * BackendAPIs_ServiceHost_URL variable and an api-key header from ApiKey, then return JSON, a bool
 * or an Excel file. Excel exports go through ExportToExcelDummy, which reflects over the result
 * objects, or ExportDictionaryToExcel, which reads the "column:value" rows built by SummaryRows.
 * Both write the workbook under ExportTempFolder with a fresh name kept in session "FileName",
 * which Download and DeleteExportedFile read later, so those two must follow an export in the same
 * session. PostpaidSchemaIDs and TrapStatuses come from environment variables when the controller
 * is built and reach views as JSON.
 */
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using static EVBERO.Utilities.RESTAPIWrapper;
using CommissionCycleView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView;
using CommissionSummary = EVBERO.CommissionEngine.UI.Web.Models.CommissionSummary;
using CommissionSummaryPopup = EVBERO.CommissionEngine.UI.Web.Models.CommissionSummaryPopup;
using CommissionSchemaView = EVBERO.CommissionEngine.Common.DataContract.CommissionSchemaView;
using CommissionSIMPack = EVBERO.CommissionEngine.Common.DataContract.CommissionSIMPack;
using CommissionDealerData = EVBERO.CommissionEngine.Common.DataContract.CommissionDealerData;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    public class CommissionController : BaseController
    {
        /// <summary>
        /// Options value bound from BackendAppSettings, stored once by the constructor.
        /// </summary>
        private readonly BackendAppSettings AppSettings;
        /// <summary>
        /// Overwritten by every GetAuthorizationKey call with the current ApiKey value; CallAPI
        /// reads the variable into its own local instead.
        /// </summary>
        private string apiKey = null;

        /// <summary>
        /// Pairs a property's name with its header text so ExportToExcelDummy can look up the
        /// header of each plain property.
        /// </summary>
        protected class ExcelProperty
        {
            public string PropertyName { get; set; }
            public string DisplayName { get; set; }
        }


        private string GetAuthorization()
        {
            // Returns an empty string, passed as the authorization argument of every
            // RESTAPIWrapper.Call here; the api-key itself travels in the header dictionary from
            // GetAuthorizationKey.
            return "";
        }

        /// <summary>
        /// Builds a fresh header dictionary on every call, so each request reads the ApiKey
        /// environment variable again; if it is unset, the dictionary holds null under api-key.
        /// </summary>
        private Dictionary<string, string> GetAuthorizationKey()
        {
            // Create your dynamic key-value pairs here.
            var headerParameters = new Dictionary<string, string>();
            apiKey = System.Environment.GetEnvironmentVariable("ApiKey");
            headerParameters.Add("api-key", apiKey);
            return headerParameters;
        }

        // The backend sends the summary as one CommissionSumary per element with its evaluation results; the page and the
        // export read one row per dealer of "column:value" pairs under the names GetCommissionSummaryColumns gives
        // (Code, Status, <element>Total).
        private static string[] SummaryRows(List<CommissionSumary> data)
        {
            // Flattens each element's results into (element name, result) pairs, treating a null
            // EvaluationResults as empty, then makes one row per dealer in first-seen order.
            // Status is the dealer's highest StatusID cast to StatusEnum, and each element adds
            // its summed Amount with three decimals, 0.000 if the dealer has none. Example: A
            // gives D1 10 and D2 4, B gives D1 5.5, so the rows are
            // "Code:D1,Status:…,ATotal:10.000,BTotal:5.500" and
            // "Code:D2,Status:…,ATotal:4.000,BTotal:0.000".
            var results = data.SelectMany(s => (s.EvaluationResults ?? new EVBERO.CommissionEngine.Core.Domain.EvaluationResult[0]).Select(e => new { s.Name, e })).ToList();
            return results.GroupBy(r => r.e.Dealer).Select(d => "Code:" + d.Key + ",Status:" + ((StatusEnum)d.Max(r => r.e.StatusID)).ToString()
                + string.Concat(data.Select(s => "," + s.Name + "Total:" + string.Format("{0:0.000}", d.Where(r => r.Name == s.Name).Sum(r => r.e.Amount))))).ToArray();
        }

        /// <summary>
        /// Turns null into an empty string and percent-encodes the rest, so "A&amp;B" is sent as
        /// "A%26B" and cannot split into a second query parameter.
        /// </summary>
        private static string QueryValue(object value)
        {
            return Uri.EscapeDataString(value?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Parsed once per controller instance from a comma-separated variable, e.g. "3,7" gives
        /// [3, 7]; the variable must be set and hold only integers, otherwise constructing the
        /// controller throws.
        /// </summary>
        protected readonly int[] PostpaidSchemaIDs = System.Environment.GetEnvironmentVariable("PostpaidSchemaIDs").Split(',').Select(int.Parse).ToArray();
        /// <summary>
        /// Each comma-separated ID is cast to StatusEnum and turned into its member name, so views
        /// receive names, not numbers; an ID with no matching member becomes its digits as text.
        /// </summary>
        protected readonly string[] TrapStatuses = System.Environment.GetEnvironmentVariable("TrapStatuses").Split(',').Select(id => ((StatusEnum)int.Parse(id)).ToString()).ToArray();

        /// <summary>
        /// The field initializers above run before this body, so a missing PostpaidSchemaIDs or
        /// TrapStatuses variable makes every request routed here fail.
        /// </summary>
        public CommissionController(IHostingEnvironment environment, Microsoft.Extensions.Options.IOptions<BackendAppSettings> appSettings) : base(environment)
        {
            AppSettings = appSettings.Value;
        }

        /// <summary>
        /// Calls the backend with HttpClient directly rather than through RESTAPIWrapper. The URL
        /// is the host variable with url appended unchanged, and a non-success status returns an
        /// empty list after writing the status code to the console.
        /// </summary>
        async Task<List<LookupView>> CallAPI(String url)
        {
            List<LookupView> lockups = new List<LookupView>();

            string apiKey = System.Environment.GetEnvironmentVariable("ApiKey");
            string api = System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL");
            string apiUrl = api + url;

            using (HttpClientHandler httpClientHandler = new HttpClientHandler())
            {
                using (HttpClient client = new HttpClient(httpClientHandler))
                {
                    // Add your header here
                    client.DefaultRequestHeaders.Add("api-key", apiKey);

                    // Make the GET request
                    HttpResponseMessage response = await client.GetAsync(apiUrl);
                    // Check the response status code
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        lockups = JsonConvert.DeserializeObject<List<LookupView>>(responseContent);

                        // On success the whole response body is written to the console.
                        Console.WriteLine("Response: " + responseContent);
                    }
                    else
                    {
                        Console.WriteLine("Request failed with status code: " + response.StatusCode);
                    }
                }
            }

            return lockups;
        }


        /// <summary>
        /// Loads the filter lookups for the cycles page; each backend list that comes back null is
        /// replaced with an empty list, so the view always gets something to enumerate.
        /// </summary>
        public async Task<ActionResult> CommissionList()
        {

            var statuses = Enum.GetValues(typeof(StatusEnumUI));

            var headerParameters = GetAuthorizationKey();

            var Areas = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAreas", GetAuthorization(), "", null, RESTType.GET, GetAuthorizationKey(), ("Basic"));
            var Regions = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetRegions", GetAuthorization(), "", null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            var Statuses = new List<Lookup>();
            for (int i = 0; i < statuses.Length; i++)
            {
                // Each StatusEnumUI member gives a lookup whose Id is its numeric value and whose
                // Name is its member name; the inner (int) unboxes before widening to long, which
                // works only while the enum's underlying type is int.
                var lu = new Lookup()
                {
                    Id = (long)(int)statuses.GetValue(i),
                    Name = statuses.GetValue(i).ToString()
                };

                Statuses.Add(lu);
            }

            var DistributionChannels = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAllSchemas", GetAuthorization(), "", null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            ViewBag.DistributionChannels = DistributionChannels == null ? new List<LookupView>() : DistributionChannels;

            ViewBag.Statuses = Statuses;
            // Both arrays go to the view as JSON text rather than as objects.
            ViewBag.PostpaidSchemaIDs = Newtonsoft.Json.JsonConvert.SerializeObject(PostpaidSchemaIDs);
            ViewBag.TrapStatuses = Newtonsoft.Json.JsonConvert.SerializeObject(TrapStatuses);
            ViewBag.Areas = Areas == null ? new List<LookupView>() : Areas;
            ViewBag.Regions = Regions == null ? new List<LookupView>() : Regions;

            ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));

            return View();
        }

        /// <summary>
        /// Both dates are optional and must parse exactly as two-digit day, two-digit month and
        /// four-digit year; they are written back in that same form, and any other shape throws
        /// FormatException and fails the request. Numeric filters are always sent, even at default
        /// values, while free-text filters pass through QueryValue.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCommissionList([FromBody] CommissionList request)
        {
            List<string> Params = new List<string>();

            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString("dd/MM/yyyy"));
            }

            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString("dd/MM/yyyy"));
            }
            Params.Add("approvalStatus=" + request.approvalStatus.ToString());
            Params.Add("schemaIdFilter=" + request.schemaIdFilter.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params.Add("distributor=" + QueryValue(request.distributor));
            Params.Add("area=" + QueryValue(request.area));
            Params.Add("regionId=" + request.regionId.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());

            // Joins the pairs into one query string, e.g. ["approvalStatus=1", "dealerCode=A%26B"]
            // gives "?approvalStatus=1&dealerCode=A%26B".
            String apiParams = "?" + String.Join('&', Params);

            var commissionCycleTransactions = await RESTAPIWrapper.Call<List<EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionCycles", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(commissionCycleTransactions);
        }

        /// <summary>
        /// request.schemaIdFilter is sent under the backend name distributionChannelId.
        /// </summary>
        public async Task<JsonResult> GetCommissionCycleSchemata([FromBody] CommissionCycleSchemata request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionCycleId=" + request.commissionCycleId.ToString());
            Params.Add("distributionChannelId=" + request.schemaIdFilter.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var schemata = await RESTAPIWrapper.Call<List<CommissionSchemaView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAllSchemasPerCommissionCycle", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(schemata);
        }

        /// <summary>
        /// Returns the backend ElementView as JSON; GetCommissionSummary counts its Name array for
        /// columnsCount.
        /// </summary>
        public async Task<JsonResult> GetCommissionSummaryColumns([FromBody] CommissionSummaryColumns request)
        {
            List<string> Params = new List<string>();

            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var colNames = await RESTAPIWrapper.Call<ElementView>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSummaryColumns", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(colNames);
        }

        /// <summary>
        /// Makes two backend calls in order. The first fetches the column names only to send their
        /// count as columnsCount. The second fetches the per-element summary, which SummaryRows
        /// turns into one row string per dealer.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCommissionSummary([FromBody] CommissionSummary request)
        {
            List<string> Params = new List<string>();

            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ElementView>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSummaryColumns", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            List<string> Params2 = new List<string>();

            Params2.Add("schemaId=" + request.schemaId.ToString());
            Params2.Add("columnsCount=" + result.Name.Count().ToString());
            Params2.Add("commissionCycleTransactionId=" + request.commissionCycleTransactionId.ToString());
            Params2.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params2.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams2 = "?" + String.Join('&', Params2);

            var data = await RESTAPIWrapper.Call<List<CommissionSumary>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSummary", GetAuthorization(), apiParams2, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(SummaryRows(data));
        }

        public ActionResult CommissionSummaryPopup()
        {
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> CommissionSummaryPopup2([FromBody] CommissionSummaryPopup request)
        {

            List<string> Params = new List<string>();

            Params.Add("commissionCycle=" + request.commissionCycleTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("dealer=" + QueryValue(request.dealer));

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<List<EvaluationDataDetails>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionData", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));
            // elements is always an empty array; only results carries data.
            return Json(new { elements = new string[0], results = result });
        }


        /// <summary>
        /// A POST with every value in the query string and no body; approvedBy is the fixed text
        /// "Test".
        /// </summary>
        public async Task ApproveCommissionTransaction([FromBody] ApproveCommissionTransaction request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());
            Params.Add("approvedBy=Test");
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/ApproveCommissionTransaction", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        /// <summary>
        /// Rejection sends only the transaction ID, with no schema or approver.
        /// </summary>
        public async Task RejectCommissionTransaction([FromBody] RejectCommissionTransaction request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/RejectCommissionTransaction", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        /// <summary>
        /// Like ApproveCommissionTransaction, but limited to one schema of the transaction through
        /// schemaId.
        /// </summary>
        public async Task ApproveCycleTransactionSchema([FromBody] ApproveCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("approvedBy=Test");
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/ApproveCycleTransactionSchema", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        public async Task RejectCycleTransactionSchema([FromBody] RejectCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/RejectCycleTransactionSchema", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        /// <summary>
        /// Reuses the RejectCommissionTransaction request model; only its commissionTransactionId
        /// is read.
        /// </summary>
        public async Task SuspendCommissionTransaction([FromBody] RejectCommissionTransaction request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/SuspendCommissionTransaction", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        public async Task SuspendCycleTransactionSchema([FromBody] SuspendCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionTransactionId=" + request.commissionTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/SuspendCycleTransactionSchema", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));
        }

        /// <summary>
        /// Builds exactly the query of GetCommissionList and exports the cycles without the listed
        /// properties; an empty result gives a zero-length file, because ExportToExcelDummy returns
        /// no bytes for empty data.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportCommissionCycles([FromBody] CommissionList request)
        {
            List<string> Params = new List<string>();

            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString("dd/MM/yyyy"));
            }

            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString("dd/MM/yyyy"));
            }

            Params.Add("approvalStatus=" + request.approvalStatus.ToString());
            Params.Add("schemaIdFilter=" + request.schemaIdFilter.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params.Add("distributor=" + QueryValue(request.distributor));
            Params.Add("area=" + QueryValue(request.area));
            Params.Add("regionId=" + request.regionId.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var commissionCycleTransactions = await RESTAPIWrapper.Call<List<CommissionCycleView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionCycles", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));
            var ignoredProps = new List<string>() { "CommissionCycleId", "NextExecutionDate", "ExecutionDate", "CreationDate", "UpdatedOn", "CreatedBy", "CommissionSchemas" };
            var dummyBytes = ExportToExcelDummy(commissionCycleTransactions.ToArray(), "Commission cycles", null, ignoredProperties: ignoredProps);
            return File(dummyBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        /// <summary>
        /// Only dealerCode filters the pending cycles.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportPendingCommissionCycles([FromBody] PendingCommission request)
        {
            List<string> Params = new List<string>();

            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionCycleTransactions = await RESTAPIWrapper.Call<List<CommissionCycleView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetPendingCommissionCycles", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));
            var ignoredProps = new List<string>() { "CommissionCycleId", "NextExecutionDate", "ExecutionDate", "CreationDate", "UpdatedOn", "CreatedBy", "CommissionSchemas" };
            var dummyBytes = ExportToExcelDummy(commissionCycleTransactions.ToArray(), "Commission cycles", null, ignoredProperties: ignoredProps);

            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Same query as GetCommissionCycleSchemata, exported without the identifying and date
        /// properties listed below.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportSchemas([FromBody] CommissionCycleSchemata request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionCycleId=" + request.commissionCycleId.ToString());
            Params.Add("distributionChannelId=" + request.schemaIdFilter.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var schemata = await RESTAPIWrapper.Call<List<CommissionSchemaView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAllSchemasPerCommissionCycle", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));
            var ignoredProps = new List<string>() { "CommissionCycleTransactionId", "SchemaId", "BasedOn", "ApplicableFrom", "ApplicableTo", "Summaries" };
            var dummyBytes = ExportToExcelDummy(schemata.ToArray(), "Commission execution schemas", null, ignoredProperties: ignoredProps);
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Fetches columns and summary exactly as GetCommissionSummary does; the ElementView names
        /// become header cells and are searched for in each row string by ExportDictionaryToExcel.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportCommissionExecutionSummary([FromBody] CommissionSummary request)
        {
            List<string> Params = new List<string>();

            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<ElementView>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSummaryColumns", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            List<string> Params2 = new List<string>();

            Params2.Add("schemaId=" + request.schemaId.ToString());
            Params2.Add("columnsCount=" + result.Name.Count().ToString());
            Params2.Add("commissionCycleTransactionId=" + request.commissionCycleTransactionId.ToString());
            Params2.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params2.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams2 = "?" + String.Join('&', Params2);

            var data = await RESTAPIWrapper.Call<List<CommissionSumary>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSummary", GetAuthorization(), apiParams2, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            var dummyBytes = ExportDictionaryToExcel(result.Name, SummaryRows(data), "Commission execution summary");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Writes one header row, then one row per item, using the runtime type of data[0] for
        /// every row, so all items must share that type. Each plain property not in
        /// ignoredProperties gets one column, headed by DisplayAttribute.Name, else
        /// DisplayNameAttribute.DisplayName, else the property name. A Dictionary&lt;string,
        /// EvaluatedElementDetails&gt; property becomes one column per element key, plus an
        /// evaluation-date and a volume column when the flags ask for them.
        /// </summary>
        [NonAction]
        public byte[] ExportToExcelDummy(object[] data, string sheetName, String type, List<string> ignoredProperties = null, bool includeElementsDates = true, bool includeElementVolums = false)
        {
            // Null or empty data returns a zero-length array without writing a file, which leaves
            // the session FileName from any earlier export in place.
            if (data == null || data.Length == 0) { return new byte[] { }; }

            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet(sheetName);
            var header = sheet.CreateRow(0);
            var type1 = data[0].GetType();
            var properties = type1.GetProperties().ToList();
            List<ExcelProperty> propertiesMapping = type1.GetProperties().Select(p => new ExcelProperty()
            {
                PropertyName = p.Name,
                DisplayName = p.IsDefined(typeof(DisplayAttribute), false)
                            ? ((DisplayAttribute)p.GetCustomAttributes(typeof(DisplayAttribute), false).Cast<DisplayAttribute>().Single()).Name
                            : p.IsDefined(typeof(System.ComponentModel.DisplayNameAttribute), false)
                            ? ((System.ComponentModel.DisplayNameAttribute)p.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false).Cast<System.ComponentModel.DisplayNameAttribute>().Single()).DisplayName
                            : p.Name
            }).ToList();
            // Create headers
            int colIndex = 0;
            var elementKeys = new List<string>();
            for (int i = 0; i < properties.Count(); i++)
            {
                if (ignoredProperties == null || !ignoredProperties.Contains(properties[i].Name))
                {
                    if (properties[i].PropertyType == typeof(Dictionary<string, EvaluatedElementDetails>))
                    {
                        // Header keys are the union of the dictionary keys over all rows; when
                        // rows share a key, the first row's details decide where it sorts.
                        var val = data.SelectMany(d => (Dictionary<string, EvaluatedElementDetails>)properties[i].GetValue(d)).DistinctBy(e => e.Key).ToDictionary(e => e.Key, e => e.Value);
                        // If every element has Order 0, columns sort by ElementName, otherwise by
                        // Order; OrderBy is stable, so ties keep first-seen order.
                        if (val.All(e => e.Value.Order == 0))
                        {
                            val = val.OrderBy(e => e.Value.ElementName).ToDictionary(e => e.Key, e => e.Value);
                        }
                        else
                        {
                            val = val.OrderBy(e => e.Value.Order).ToDictionary(e => e.Key, e => e.Value);
                        }
                        // Each key takes one to three header cells: the key, then "<key>
                        // Evaluation Date" when includeElementsDates is set, then "<key> Volume"
                        // when includeElementVolums is set.
                        foreach (var kvp in val)
                        {
                            elementKeys.Add(kvp.Key);
                            header.CreateCell(colIndex).SetCellValue(kvp.Key);
                            colIndex++;
                            if (includeElementsDates)
                            {
                                header.CreateCell(colIndex).SetCellValue(kvp.Key + " Evaluation Date");
                                colIndex++;
                            }
                            if (includeElementVolums)
                            {
                                header.CreateCell(colIndex).SetCellValue(kvp.Key + " Volume");
                                colIndex++;
                            }
                        }
                    }
                    else
                    {
                        // Uses the header text worked out in propertiesMapping for this property.
                        header.CreateCell(colIndex).SetCellValue(propertiesMapping.ToList().Where(p => p.PropertyName == properties[i].Name).First().DisplayName);
                        colIndex++;
                    }
                }
            }

            // Create dummy data
            for (int i = 0; i < data.Length; i++)
            {
                // Data rows start at index 1 because row 0 holds the headers.
                var row = sheet.CreateRow(i + 1);
                colIndex = 0;
                foreach (var prop in properties)
                {
                    if (ignoredProperties == null || !ignoredProperties.Contains(prop.Name))
                    {
                        if (prop.PropertyType == typeof(Dictionary<string, EvaluatedElementDetails>))
                        {
                            var val = (Dictionary<string, EvaluatedElementDetails>)prop.GetValue(data[i]);
                            if (val.All(e => e.Value.Order == 0))
                            {
                                val = val.OrderBy(e => e.Value.ElementName).ToDictionary(e => e.Key, e => e.Value);
                            }
                            else
                            {
                                val = val.OrderBy(e => e.Value.Order).ToDictionary(e => e.Key, e => e.Value);
                            }
                            // each row by the header's element keys, blank where this row has none of an element
                            foreach (var key in elementKeys)
                            {
                                // Example: keys [A, B], dates on, volumes off, and a row holding
                                // only B: columns 0 and 1 for A stay empty, and B's amount and
                                // date land in columns 2 and 3.
                                if (!val.TryGetValue(key, out var details)) { colIndex += 1 + (includeElementsDates ? 1 : 0) + (includeElementVolums ? 1 : 0); continue; }
                                var kvp = new KeyValuePair<string, EvaluatedElementDetails>(key, details);
                                var valCell = row.CreateCell(colIndex);
                                valCell.SetCellValue(kvp.Value.Amount);
                                valCell.SetCellType(CellType.Numeric);
                                colIndex++;
                                if (includeElementsDates)
                                {
                                    // The "Evaluation Date" column is filled from PayoutDate.
                                    row.CreateCell(colIndex).SetCellValue(kvp.Value.PayoutDate);
                                    colIndex++;
                                }
                                if (includeElementVolums)
                                {
                                    valCell = row.CreateCell(colIndex);
                                    // Volume is cast to double so the cell can be numeric.
                                    valCell.SetCellValue((double)kvp.Value.Volume);
                                    valCell.SetCellType(CellType.Numeric);
                                    colIndex++;
                                }
                            }
                        }
                        else
                        {
                            var PropertyName = prop.GetValue(data[i]);
                            var valCell = row.CreateCell(colIndex);
                            // Properties that Utilities.IsNumberProperty accepts are parsed from
                            // their text into a numeric cell, with null becoming 0; any other
                            // property is written as text, with null becoming "N/A".
                            if (Utilities.Utilities.IsNumberProperty(prop, PropertyName))
                            {
                                // double.Parse reads the value's ToString output, and both use the
                                // current culture.
                                var value = PropertyName != null ? double.Parse(PropertyName.ToString()) : 0;
                                valCell.SetCellValue(value);
                                valCell.SetCellType(CellType.Numeric);
                            }
                            else
                            {
                                valCell.SetCellValue(PropertyName != null ? PropertyName.ToString() : "N/A");
                            }
                            colIndex++;
                        }
                    }
                }
            }
            // Each export puts a new GUID file name in the session's FileName, writes the workbook
            // under ExportTempFolder and reads it back as the returned bytes; the file stays on
            // disk for Download and DeleteExportedFile.
            HttpContext.Session.SetString("FileName", Guid.NewGuid().ToString() + ".xlsx");
            FileStream file = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            workbook.Write(file);
            file.Close();
            byte[] filebytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            return filebytes;
        }

        /// <summary>
        /// Fills the header row from colNames and each data row from a string of "name:value" pairs
        /// joined by commas, as SummaryRows builds them; each cell is found by searching the row
        /// text for its column name.
        /// </summary>
        [NonAction]
        public byte[] ExportDictionaryToExcel(string[] colNames, string[] data, string sheetName)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet(sheetName);
            var header = sheet.CreateRow(0);

            for (int i = 0; i < colNames.Length; i++)
            {
                header.CreateCell(i).SetCellValue(colNames[i].ToString());
            }

            // Create dummy data
            int rowIndex = 1;
            for (int i = 0; i < data.Length; i++)
            {
                var row = sheet.CreateRow(rowIndex);
                rowIndex++;
                for (int col = 0; col < colNames.Length; col++)
                {
                    // Example: row "Code:D1,Status:X,ATotal:10.000" and column "ATotal": no comma
                    // follows, so the tail "ATotal:10.000" splits on ':' into "10.000", which
                    // becomes the number 10. Column "Code" stops at the comma after "D1" and
                    // yields the text "D1".
                    var index = data[i].IndexOf(colNames[col]);
                    // Position of the first comma at or after the column name; -1 means the pair
                    // runs to the end of the row.
                    var colonindex = data[i].IndexOf(',', index);

                    var valCell = row.CreateCell(col);
                    if (colonindex > -1)
                    {
                        valCell.SetCellValue(data[i].Substring(index, data[i].IndexOf(',', index) - index).Split(':')[1].ToString());
                    }
                    else
                    {
                        valCell.SetCellValue(data[i].Substring(index).Split(':')[1].ToString());
                    }
                    // Text that parses as a double under the current culture becomes a numeric
                    // cell; anything else stays text.
                    if (double.TryParse(valCell.StringCellValue, out var value))
                    {
                        valCell.SetCellValue(value);
                        valCell.SetCellType(CellType.Numeric);
                    }
                }
            }
            // Same temp-file and session FileName handling as ExportToExcelDummy.
            HttpContext.Session.SetString("FileName", Guid.NewGuid().ToString() + ".xlsx");
            FileStream file = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            workbook.Write(file);
            file.Close();
            byte[] filebytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            return filebytes;
        }

        /// <summary>
        /// Serves the file named by the session's FileName from ExportTempFolder and offers it
        /// under that same name.
        /// </summary>
        public FileContentResult Download()
        {
            String filebyes = ExportTempFolder + HttpContext.Session.GetString("FileName");
            return File(System.IO.File.ReadAllBytes(filebyes), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", HttpContext.Session.GetString("FileName"));
        }

        /// <summary>
        /// Removes this session's last exported file; File.Delete does not throw when the file is
        /// already gone, and the session FileName is kept.
        /// </summary>
        public void DeleteExportedFile()
        {
            System.IO.File.Delete(ExportTempFolder + HttpContext.Session.GetString("FileName"));
        }

        /// <summary>
        /// A POST with both values in the query string; the backend's bool is returned unchanged.
        /// </summary>
        public async Task<bool> CheckCycleEligiblility([FromBody] CheckCycleEligiblility request)
        {
            List<string> Params = new List<string>();

            Params.Add("cycleTransactionID=" + request.cycleTransactionId.ToString());
            Params.Add("statusId=" + request.statusId.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/CheckCycleEligiblility", GetAuthorization(), apiParams, null, RESTType.POST, GetAuthorizationKey(), ("Basic"));

            return result;
        }

        /// <summary>
        /// Gets the same two JSON arrays as CommissionList, but no lookups.
        /// </summary>
        public ActionResult PendingCommissionList()
        {
            ViewBag.PostpaidSchemaIDs = Newtonsoft.Json.JsonConvert.SerializeObject(PostpaidSchemaIDs);
            ViewBag.TrapStatuses = Newtonsoft.Json.JsonConvert.SerializeObject(TrapStatuses);
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> GetPendingCommissions([FromBody] PendingCommission request)
        {
            List<string> Params = new List<string>();
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionCycleTransactions = await RESTAPIWrapper.Call<List<CommissionCycleView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetPendingCommissionCycles", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(commissionCycleTransactions);
        }

        [HttpPost]
        public async Task<JsonResult> GetCommissionSimsPack([FromBody] CommissionSimsPack request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionCycle=" + request.commissionCycleTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSimsPack", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            // GridHeaders is the distinct union of ElementAmounts keys across all packs in
            // first-seen order, with a null ElementAmounts counting as none; e.g. packs with {A,
            // B} and {B, C} give [A, B, C].
            return Json(new { GridHeaders = commissionSimPacks.SelectMany(cd => cd.ElementAmounts?.Keys ?? Enumerable.Empty<string>()).Distinct(), List = commissionSimPacks });
        }

        [HttpPost]
        public async Task<JsonResult> GetDealerCommissionDetails([FromBody] DealerCommissionDetails request)
        {
            List<string> Params = new List<string>();

            // This endpoint takes the IDs under the names commissionCycleTransactionID and
            // schemaID.
            Params.Add("commissionCycleTransactionID=" + request.commissionCycleTransactionId.ToString());
            Params.Add("schemaID=" + request.schemaId.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));
            Params.Add("includeNonAchived=" + request.includeNonAchived.ToString());

            String apiParams = "?" + String.Join('&', Params);

            var commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionDealerData>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetDealerCommissionDetails", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(commissionSimPacks);
        }

        [HttpPost]
        public async Task<FileContentResult> ExportCommissionSimsPack([FromBody] CommissionSimsPack request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionCycle=" + request.commissionCycleTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionSimsPack", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            // Exported with no ignored properties, evaluation dates on and volumes off.
            var dummyBytes = ExportToExcelDummy(commissionSimPacks.ToArray(), "Commission SIM Pack", "SIMPack", null, true, false);
            return File(dummyBytes, "multipart/mixed");
        }

        [HttpPost]
        public async Task<FileContentResult> ExportCommissionSimsPackWithDealer([FromBody] CommissionSummaryPopup request)
        {
            List<string> Params = new List<string>();

            Params.Add("commissionCycle=" + request.commissionCycleTransactionId.ToString());
            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("dealer=" + QueryValue(request.dealer));

            String apiParams = "?" + String.Join('&', Params);

            // Same backend query as CommissionSummaryPopup2, exported to Excel instead of returned
            // as JSON.
            var commissionSimPacks = await RESTAPIWrapper.Call<List<EvaluationDataDetails>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionData", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            var dummyBytes = ExportToExcelDummy(commissionSimPacks.ToArray(), "Commission SIM Pack", "SIMPack", null, true, false);
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Posts the dealer codes as the request body, with status fixed to 4 and changedBy "Test";
        /// the backend answers one bool for the whole batch.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ApproveEvaluationResults([FromBody] StatusEvaluationResults request)
        {
            List<string> Params = new List<string>();

            Params.Add("cycleTransactionID=" + request.cycleTransactionID.ToString());
            Params.Add("schemaID=" + request.schemaID.ToString());
            Params.Add("status=" + 4.ToString());
            Params.Add("changedBy=Test");

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/ChangeEvaluationResultStatus", GetAuthorization(), apiParams, request.dealerCodes, RESTType.POST, GetAuthorizationKey(), ("Basic"));

            bool isSuccess = result;

            // That single bool is copied to every dealer, e.g. codes ["D1", "D2"] with true give
            // [{Dealer: "D1", IsSuccess: true}, {Dealer: "D2", IsSuccess: true}].
            return Json(request.dealerCodes.Select(d => new { Dealer = d, IsSuccess = isSuccess }).ToList());
        }

        [HttpPost]
        public async Task<JsonResult> RejectEvaluationResults([FromBody] StatusEvaluationResults request)
        {
            List<string> Params = new List<string>();

            Params.Add("cycleTransactionID=" + request.cycleTransactionID.ToString());
            Params.Add("schemaID=" + request.schemaID.ToString());
            // Same as ApproveEvaluationResults, except the status sent is the numeric value of
            // StatusEnum.Rejected.
            Params.Add("status=" + ((int)StatusEnum.Rejected).ToString());
            Params.Add("changedBy=Test");

            String apiParams = "?" + String.Join('&', Params);

            var result = await RESTAPIWrapper.Call<bool>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/ChangeEvaluationResultStatus", GetAuthorization(), apiParams, request.dealerCodes, RESTType.POST, GetAuthorizationKey(), ("Basic"));

            bool isSuccess = result;

            return Json(request.dealerCodes.Select(d => new { Dealer = d, IsSuccess = isSuccess }).ToList());
        }

        /// <summary>
        /// Earnings details for one schema, cycle transaction and dealer, returned as JSON.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCommissionEarningsDetails([FromBody] CommissionEarningsDetails request)
        {
            List<string> Params = new List<string>();

            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("commissionCycleTransactionId=" + request.commissionCycleTransactionId.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionEarningsDetails = await RESTAPIWrapper.Call<List<DealerEarningDetails>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionEarningsDetails", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            return Json(commissionEarningsDetails);
        }

        [HttpPost]
        public async Task<FileContentResult> ExportEarningsDetailsToExcel([FromBody] CommissionEarningsDetails request)
        {
            List<string> Params = new List<string>();

            Params.Add("schemaId=" + request.schemaId.ToString());
            Params.Add("commissionCycleTransactionId=" + request.commissionCycleTransactionId.ToString());
            Params.Add("dealerCode=" + QueryValue(request.dealerCode));

            String apiParams = "?" + String.Join('&', Params);

            var commissionEarningsDetails = await RESTAPIWrapper.Call<List<DealerEarningDetails>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetCommissionEarningsDetails", GetAuthorization(), apiParams, null, RESTType.GET, GetAuthorizationKey(), ("Basic"));

            // Exported with every property, evaluation dates on and volumes off.
            var dummyBytes = ExportToExcelDummy(commissionEarningsDetails.ToArray(), "Commission Earnings Details", "", null, true, false);
            return File(dummyBytes, "multipart/mixed");
        }
    }
}
