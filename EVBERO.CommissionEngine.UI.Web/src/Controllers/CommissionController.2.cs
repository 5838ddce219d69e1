/*
 * Serves the commission screens by relaying requests to a backend REST service. Each action copies
 * fields of the posted model into a query string and calls RESTAPIWrapper.Call against the host
 * named by BackendAPIs_ServiceHost_URL with an api-key header. It returns the result as JSON,
 * returns nothing, or returns an Excel file. Exports go through ExportToExcelDummy or
 * ExportDictionaryToExcel, which write an .xlsx under ExportTempFolder with a new GUID name,
 * record that name in session under FileName and return its bytes. Download and DeleteExportedFile
 * act on whichever file that key names, so they follow the session's latest export.
 */
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.BackendAPIs.DataContract.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommissionCycleView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    public class CommissionController : BaseController
    {
        private readonly BackendAppSettings AppSettings;

        /// <summary>
        /// Pairs a property name with the header text used for it in ExportToExcelDummy.
        /// </summary>
        protected class ExcelProperty
        {
            public string PropertyName { get; set; }
            public string DisplayName { get; set; }
        }

        private string GetAuthorization()
        {
            return "";
        }

        /// <summary>
        /// Read from the comma-separated PostpaidSchemaIDs environment variable when the controller
        /// is created, so 4,7 gives [4, 7]. A missing variable or a non-integer entry makes
        /// construction fail.
        /// </summary>
        protected readonly int[] PostpaidSchemaIDs = Environment.GetEnvironmentVariable("PostpaidSchemaIDs").Split(',').Select(int.Parse).ToArray();
        /// <summary>
        /// Each comma-separated id in TrapStatuses is cast to StatusEnum and stored by member name;
        /// an id with no matching member keeps its numeric text, as Enum.ToString does.
        /// </summary>
        protected readonly string[] TrapStatuses = Environment.GetEnvironmentVariable("TrapStatuses").Split(',').Select(id => ((StatusEnum)int.Parse(id)).ToString()).ToArray();
        /// <summary>
        /// Holds the api-key header sent with every backend call; it is built in the constructor
        /// and rebuilt by CommissionList.
        /// </summary>
        private Dictionary<string, string> _headerParams = new Dictionary<string, string>();

        /// <summary>
        /// Construction throws when the ApiKey environment variable is empty or absent, because
        /// GetHeaderParams runs here.
        /// </summary>
        public CommissionController(IHostingEnvironment environment, IOptions<BackendAppSettings> appSettings) : base(environment)
        {
            AppSettings = appSettings.Value;
            _headerParams = GetHeaderParams();
        }

        /// <summary>
        /// Prepares the filter page. Areas, regions and schemas come from three backend calls
        /// awaited one after another, statuses from every StatusEnumUI member, and segments from
        /// DealerSegment.
        /// </summary>
        public async Task<ActionResult> CommissionList()
        {
            _headerParams = GetHeaderParams();
            var dropleadstatus = Enum.GetValues(typeof(StatusEnumUI));

            List<LookupView> Areas = await RESTAPIWrapper.Call<List<LookupView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAreas", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            List<LookupView> Regions = await RESTAPIWrapper.Call<List<LookupView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetRegions", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            var statuses = new List<Lookup>();
            // Id is the member's numeric value and Name its identifier.
            for (int i = 0; i < dropleadstatus.Length; i++)
            {
                var Lookup = new Lookup() { Id = (int)dropleadstatus.GetValue(i), Name = dropleadstatus.GetValue(i).ToString() };
                statuses.Add(Lookup);
            }

            ViewBag.DistributionChannels = await RESTAPIWrapper.Call<List<LookupView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAllSchemas", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            ViewBag.Statuses = statuses;
            // Serialized to JSON text so the view can embed the arrays for client script.
            ViewBag.PostpaidSchemaIDs = JsonConvert.SerializeObject(PostpaidSchemaIDs);
            ViewBag.TrapStatuses = JsonConvert.SerializeObject(TrapStatuses);
            ViewBag.Areas = Areas;
            ViewBag.Regions = Regions;
            ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));
            return View();
        }

        /// <summary>
        /// Dates must arrive as dd/MM/yyyy, or ParseExact throws FormatException. Re-formatting
        /// with the same pattern forwards the value in that pattern, so the parse serves as a
        /// format check. Empty dates are left out of the query, but every other filter is always
        /// sent, even when blank.
        /// </summary>
        public async Task<JsonResult> GetCommissionList([FromBody] CommissionList request)
        {
            List<string> Params = new List<string>();
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add($"dateFrom={DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString("dd/MM/yyyy")}");
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add($"dateTo={DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString("dd/MM/yyyy")}");
            }
            Params.Add($"approvalStatus={request.approvalStatus.ToString()}");
            Params.Add($"schemaIdFilter={request.schemaIdFilter.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            Params.Add($"distributor={request.distributor}");
            Params.Add($"area={request.area}");
            Params.Add($"regionId={request.regionId.ToString()}");
            Params.Add($"segmentId={request.segmentId.ToString()}");

            // Pairs are joined with & after a leading ?, so a=1 and b=2 become ?a=1&b=2; every
            // backend call in this controller builds its query this way.
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionCycleView> commissionCycleTransactions = await RESTAPIWrapper.Call<List<CommissionCycleView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionCycles", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(commissionCycleTransactions);
        }

        /// <summary>
        /// The backend's distributionChannelId parameter is filled from request.schemaIdFilter.
        /// </summary>
        public async Task<JsonResult> GetCommissionCycleSchemata([FromBody] CommissionCycleSchemata request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleId={request.commissionCycleId.ToString()}");
            Params.Add($"distributionChannelId={request.schemaIdFilter.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionSchemaView> schemata = await RESTAPIWrapper.Call<List<CommissionSchemaView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAllSchemasPerCommissionCycle", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(schemata);
        }

        /// <summary>
        /// Returns the column definitions for one schema; GetCommissionSummary and
        /// ExportCommissionExecutionSummary make this same call before fetching rows.
        /// </summary>
        public async Task<JsonResult> GetCommissionSummaryColumns([FromBody] CommissionSummaryColumns request)
        {
            List<string> Params = new List<string>();
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            var result = await RESTAPIWrapper.Call<ElementView>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSummaryColumns", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(result);
        }

        /// <summary>
        /// Makes two backend calls in order. The column definitions are fetched first because the
        /// count of result.Name is passed as columnsCount to GetCommissionSummary; three column
        /// names, for example, send columnsCount=3. The second call returns JSON text, which is
        /// deserialized here into CommissionSumary rows.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCommissionSummary([FromBody] CommissionSummary request)
        {
            List<string> Params = new List<string>();
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            var result = await RESTAPIWrapper.Call<ElementView>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSummaryColumns", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);

            List<string> Params2 = new List<string>();
            Params2.Add($"schemaId={request.schemaId.ToString()}");
            Params2.Add($"columnsCount={result.Name.Count().ToString()}");
            Params2.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params2.Add($"dealerCode={request.dealerCode}");
            Params2.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams2 = $"?{string.Join('&', Params2)}";
            var data = await RESTAPIWrapper.Call<string>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSummary", GetAuthorization(), APIParams2, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);

            var dataJson = JsonConvert.DeserializeObject<List<CommissionSumary>>(data);

            return Json(dataJson);
        }

        /// <summary>
        /// Returns the view with no model.
        /// </summary>
        public ActionResult CommissionSummaryPopup()
        {
            return View();
        }

        /// <summary>
        /// ColumnList merges the ElementAmounts keys of all rows without duplicates in first-seen
        /// order, so rows keyed A,B and B,C give A,B,C. ColumnValue carries the rows unchanged.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> CommissionSummaryPopup2([FromBody] CommissionSummaryPopup request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"dealer={request.dealer}");
            string APIParams = $"?{string.Join('&', Params)}";
            var result = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionData", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(new
            {
                ColumnList = result.SelectMany(cd => cd.ElementAmounts.Keys).Distinct(),
                ColumnValue = result
            });
        }

        /// <summary>
        /// The approve, reject and suspend actions post their parameters in the query string with
        /// no body and discard the backend response, so the returned task carries no result.
        /// </summary>
        public async Task ApproveCommissionTransaction([FromBody] ApproveCommissionTransaction request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            Params.Add($"approvedBy=Test");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<ResponseResult>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/ApproveCommissionTransaction", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        public async Task RejectCommissionTransaction([FromBody] RejectCommissionTransaction request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<ResponseResult>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/RejectCommissionTransaction", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        public async Task ApproveCycleTransactionSchema([FromBody] ApproveCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"approvedBy=Test");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/ApproveCycleTransactionSchema", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        public async Task RejectCycleTransactionSchema([FromBody] RejectCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/RejectCycleTransactionSchema", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        /// <summary>
        /// Reuses the RejectCommissionTransaction model, since only commissionTransactionId is
        /// sent.
        /// </summary>
        public async Task SuspendCommissionTransaction([FromBody] RejectCommissionTransaction request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/SuspendCommissionTransaction", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        public async Task SuspendCycleTransactionSchema([FromBody] SuspendCycleTransactionSchema request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionTransactionId={request.commissionTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/SuspendCycleTransactionSchema", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
        }

        /// <summary>
        /// Fetches the same data as GetCommissionList, typed as the Common.DataContract
        /// CommissionCycleView rather than the aliased backend type, and leaves the listed
        /// identifier, date and audit columns out of the sheet. An empty result yields an empty
        /// byte array.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportCommissionCycles([FromBody] CommissionList request)
        {
            List<string> Params = new List<string>();
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add($"dateFrom={DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString("dd/MM/yyyy")}");
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add($"dateTo={DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString("dd/MM/yyyy")}");
            }
            Params.Add($"approvalStatus={request.approvalStatus.ToString()}");
            Params.Add($"schemaIdFilter={request.schemaIdFilter.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            Params.Add($"distributor={request.distributor}");
            Params.Add($"area={request.area}");
            Params.Add($"regionId={request.regionId.ToString()}");
            Params.Add($"segmentId={request.segmentId.ToString()}");

            string APIParams = $"?{string.Join('&', Params)}";
            List<EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView> commissionCycleTransactions = (await RESTAPIWrapper.Call<List<EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionCycles", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams));
            List<string> ignoredProps = new List<string> { "CommissionCycleId", "NextExecutionDate", "ExecutionDate", "CreationDate", "UpdatedOn", "CreatedBy" };
            // The bytes are returned with the multipart/mixed content type and no download name.
            var dummyBytes = ExportToExcelDummy(commissionCycleTransactions.ToArray(), "Commission cycles", null, ignoredProps);
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// dealerCode is bound from the form, route or query string, not from a JSON body.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportPendingCommissionCycles(string dealerCode)
        {
            List<string> Params = new List<string>();
            Params.Add($"dealerCode={dealerCode}");

            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionCycleView> commissionCycleTransactions = (await RESTAPIWrapper.Call<List<CommissionCycleView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetPendingCommissionCycles", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams));
            List<string> ignoredProps = new List<string> { "CommissionCycleId", "NextExecutionDate", "ExecutionDate", "CreationDate", "UpdatedOn", "CreatedBy" };

            var dummyBytes = ExportToExcelDummy(commissionCycleTransactions.ToArray(), "Commission cycles", null, ignoredProps);
            return File(dummyBytes, "multipart/mixed");
        }

        [HttpPost]
        public async Task<FileContentResult> ExportSchemas([FromBody] CommissionCycleSchemata request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleId={request.commissionCycleId.ToString()}");
            Params.Add($"distributionChannelId={request.schemaIdFilter.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionSchemaView> schemata = (await RESTAPIWrapper.Call<List<CommissionSchemaView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAllSchemasPerCommissionCycle", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams));
            // Schema exports leave out the listed id, basis and applicability columns.
            List<string> ignoredProps = new List<string> { "CommissionCycleTransactionId", "SchemaId", "BasedOn", "ApplicableFrom", "ApplicableTo" };
            var dummyBytes = ExportToExcelDummy(schemata.ToArray(), "Commission execution schemas", null, ignoredProps);

            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Repeats the two-call sequence of GetCommissionSummary but reads the summary as a list of
        /// strings, one per row. ExportDictionaryToExcel then parses those strings against the
        /// column names in result.Name.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportCommissionExecutionSummary([FromBody] CommissionSummary request)
        {
            List<string> Params = new List<string>();
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            var result = await RESTAPIWrapper.Call<ElementView>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSummaryColumns", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);

            List<string> Params2 = new List<string>();
            Params2.Add($"schemaId={request.schemaId.ToString()}");
            Params2.Add($"columnsCount={result.Name.Count().ToString()}");
            Params2.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params2.Add($"dealerCode={request.dealerCode}");
            Params2.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams2 = $"?{string.Join('&', Params2)}";
            var data = await RESTAPIWrapper.Call<List<string>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSummary", GetAuthorization(), APIParams2, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            var dummyBytes = ExportDictionaryToExcel(result.Name, data.ToArray(), "Commission execution summary");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Builds an .xlsx sheet from objects by reflection. Null or empty data returns an empty
        /// array without writing a file, leaving the session FileName as it was. Headers come from
        /// DisplayAttribute.Name, else DisplayNameAttribute.DisplayName, else the property name.
        /// Properties named in ignoredProperties are skipped in both header and data rows.
        /// </summary>
        public byte[] ExportToExcelDummy(object[] data, string sheetName, string type, List<string> ignoredProperties = null, bool includeElementsDates = true, bool includeElementVolums = false)
        {
            byte[] bytes;
            if (data == null || data.Length == 0)
            {
                bytes = new byte[0];
            }
            else
            {
                IWorkbook workbook = new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet(sheetName);

                IRow titleRow = sheet.CreateRow(0);

                // data[0] decides the columns. Later elements are read through the same
                // PropertyInfo list, so they must be of that type or derive from it.
                var type0 = data[0].GetType();
                var properties = type0.GetProperties().ToList();
                var ignoredPropertiesDisplayName = type0.GetProperties().Select(p => new ExcelProperty()
                {
                    PropertyName = p.Name,
                    DisplayName = p.IsDefined(typeof(DisplayAttribute), false)
                        ? p.GetCustomAttributes(typeof(DisplayAttribute), false).Cast<DisplayAttribute>().Single().Name
                        : p.IsDefined(typeof(DisplayNameAttribute), false)
                            ? p.GetCustomAttributes(typeof(DisplayNameAttribute), false).Cast<DisplayNameAttribute>().Single().DisplayName
                            : p.Name
                }).ToList();

                var cellIndex = 0;
                for (int i = 0; i < properties.Count(); i++)
                {
                    if (ignoredProperties is null || !ignoredProperties.Contains(properties[i].Name))
                    {
                        // A Dictionary<string, EvaluatedElementDetails> property expands into one
                        // column per element, plus an Evaluation Date column and a Volume column
                        // when the flags ask for them. With keys X and Y, dates on and volumes
                        // off, the headers are X, X Evaluation Date, Y, Y Evaluation Date.
                        if (properties[i].PropertyType == typeof(Dictionary<string, EvaluatedElementDetails>))
                        {
                            var value = (Dictionary<string, EvaluatedElementDetails>)properties[i].GetValue(data[0]);
                            // Elements are ordered by ElementName when every Order is 0, otherwise
                            // by Order. Data rows apply the same rule, so cells line up with
                            // headers only when every row holds the same element keys as data[0].
                            if (value.All(e => e.Value.Order == 0))
                                value = value.OrderBy(e => e.Value.ElementName).ToDictionary(e => e.Key, e => e.Value);
                            else
                                value = value.OrderBy(e => e.Value.Order).ToDictionary(e => e.Key, e => e.Value);

                            foreach (var item in value)
                            {
                                titleRow.CreateCell(cellIndex).SetCellValue(item.Key);
                                cellIndex++;
                                if (includeElementsDates)
                                {
                                    titleRow.CreateCell(cellIndex).SetCellValue(item.Key + " Evaluation Date");
                                    cellIndex++;
                                }
                                if (includeElementVolums)
                                {
                                    titleRow.CreateCell(cellIndex).SetCellValue(item.Key + " Volume");
                                    cellIndex++;
                                }
                            }
                        }
                        else
                        {
                            // Takes the display name computed above for this property; the list
                            // was built from the same property set, so a match exists.
                            titleRow.CreateCell(cellIndex).SetCellValue(ignoredPropertiesDisplayName.Where(p => p.PropertyName == properties[i].Name).First().DisplayName);
                            cellIndex++;
                        }
                    }
                }

                // Data rows start at row 1 beneath the header, walk the same property list and
                // reset cellIndex for each row.
                for (int i = 0; i < data.Length; i++)
                {
                    IRow dataRow = sheet.CreateRow(i + 1);
                    cellIndex = 0;
                    foreach (var item in properties)
                    {
                        if (ignoredProperties is null || !ignoredProperties.Contains(item.Name))
                        {
                            if (item.PropertyType == typeof(Dictionary<string, EvaluatedElementDetails>))
                            {
                                var value = (Dictionary<string, EvaluatedElementDetails>)item.GetValue(data[i]);
                                if (value.All(e => e.Value.Order == 0))
                                    value = value.OrderBy(e => e.Value.ElementName).ToDictionary(e => e.Key, e => e.Value);
                                else
                                    value = value.OrderBy(e => e.Value.Order).ToDictionary(e => e.Key, e => e.Value);
                                foreach (var element in value)
                                {
                                    ICell cell = dataRow.CreateCell(cellIndex);
                                    // Amount is written as a numeric cell. With dates on,
                                    // PayoutDate fills the next cell, and with volumes on, Volume
                                    // follows as a double.
                                    cell.SetCellValue(element.Value.Amount);
                                    cell.SetCellType(CellType.Numeric);
                                    cellIndex++;
                                    if (includeElementsDates)
                                    {
                                        dataRow.CreateCell(cellIndex).SetCellValue(element.Value.PayoutDate);
                                        cellIndex++;
                                    }
                                    if (includeElementVolums)
                                    {
                                        cell = dataRow.CreateCell(cellIndex);
                                        cell.SetCellValue((double)element.Value.Volume);
                                        cell.SetCellType(CellType.Numeric);
                                        cellIndex++;
                                    }
                                }
                            }
                            else
                            {
                                var value = item.GetValue(data[i]);
                                ICell cell = dataRow.CreateCell(cellIndex);

                                // Values that Utilities.IsNumberProperty reports as numeric are
                                // re-parsed from their text into a double, and null is written as
                                // 0. Other values are written as text, with null shown as N/A.
                                if (Utilities.Utilities.IsNumberProperty(item, value) == true)
                                {
                                    cell.SetCellValue(value != null ? double.Parse(value.ToString()) : 0);
                                    cell.SetCellType(CellType.Numeric);
                                }
                                else
                                {
                                    cell.SetCellValue(value != null ? value.ToString() : "N/A");
                                }

                                cellIndex++;
                            }
                        }
                    }
                }

                // The workbook is saved to ExportTempFolder under a fresh GUID name kept in
                // session, then read back as the returned bytes. The file stays on disk for
                // Download or DeleteExportedFile, and each export replaces the session name, so
                // only the latest file can be reached through it.
                HttpContext.Session.SetString("FileName", Guid.NewGuid().ToString() + ".xlsx");
                FileStream sw = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
                workbook.Write(sw);
                sw.Close();
                byte[] fileBytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
                bytes = fileBytes;
            }
            return bytes;
        }

        /// <summary>
        /// Builds a sheet from row strings of name:value pairs separated by commas. For each
        /// column, the first occurrence of its name in the row is located and the text up to the
        /// next comma is taken. The segment after the first colon becomes the cell. With row
        /// Dealer:D1,Total:25 and columns Dealer and Total, the cells are D1 and the number 25.
        /// </summary>
        public byte[] ExportDictionaryToExcel(string[] colNames, string[] data, string sheetName)
        {
            byte[] bytes;
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(sheetName);

            IRow titleRow = sheet.CreateRow(0);
            for (int i = 0; i < colNames.Length; i++)
            {
                titleRow.CreateCell(i).SetCellValue(colNames[i].ToString());
            }

            int dataRowsIndexCounter = 1;
            for (int i = 0; i < data.Length; i++)
            {
                IRow dataRow = sheet.CreateRow(dataRowsIndexCounter);
                dataRowsIndexCounter++;
                for (int j = 0; j < colNames.Length; j++)
                {
                    // Every column name must occur in every row: a missing name gives index -1,
                    // and IndexOf with a start of -1 throws ArgumentOutOfRangeException. A name
                    // that also appears earlier in the row, inside another name or a value, is
                    // matched at that earlier spot.
                    var colNameIndex = data[i].IndexOf(colNames[j]);
                    var commaIndex = data[i].IndexOf(',', colNameIndex);
                    ICell cell = dataRow.CreateCell(j);
                    // The last pair in a row has no trailing comma, so its value runs to the end
                    // of the string.
                    if (commaIndex > -1)
                    {
                        cell.SetCellValue(data[i].Substring(colNameIndex, data[i].IndexOf(',', colNameIndex) - colNameIndex).Split(':')[1].ToString());
                    }
                    else
                    {
                        cell.SetCellValue(data[i].Substring(colNameIndex).Split(':')[1].ToString());
                    }

                    // Text that parses as a double under the current culture is rewritten as a
                    // numeric cell.
                    if (double.TryParse(cell.StringCellValue, out double j1) == true)
                    {
                        cell.SetCellValue(j1);
                        cell.SetCellType(CellType.Numeric);
                    }
                }
            }

            // Saved and read back the same way as in ExportToExcelDummy, replacing the session
            // FileName.
            HttpContext.Session.SetString("FileName", Guid.NewGuid().ToString() + ".xlsx");
            FileStream sw = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            workbook.Write(sw);
            sw.Close();
            byte[] fileBytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            bytes = fileBytes;
            return bytes;
        }

        /// <summary>
        /// Downloads the exported Excel file.
        /// </summary>
        /// <returns></returns>
        public FileContentResult Download()
        {
            // Needs an earlier export in the same session; the stored name also becomes the
            // download file name.
            var fileName = ExportTempFolder + HttpContext.Session.GetString("FileName");
            byte[] fileBytes = System.IO.File.ReadAllBytes(fileName);
            return File(fileBytes, "multipart/mixed", HttpContext.Session.GetString("FileName"));
        }

        public void DeleteExportedFile()
        {
            // Removes the file named by the session's FileName; File.Delete does nothing when that
            // file no longer exists.
            System.IO.File.Delete(ExportTempFolder + HttpContext.Session.GetString("FileName"));
        }

        /// <summary>
        /// Posts the cycle transaction and status ids and returns the backend's bool as is.
        /// </summary>
        public async Task<bool> CheckCycleEligiblility([FromBody] CheckCycleEligiblility request)
        {
            List<string> Params = new List<string>();
            Params.Add($"cycleTransactionID={request.cycleTransactionId.ToString()}");
            Params.Add($"statusId={request.statusId.ToString()}");

            string APIParams = $"?{string.Join('&', Params)}";
            bool result = await RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/CheckCycleEligiblility", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpPost, _headerParams);
            return result;
        }

        public ActionResult PendingCommissionList()
        {
            // Only the postpaid schema ids and trap status names are passed to this view.
            ViewBag.PostpaidSchemaIDs = JsonConvert.SerializeObject(PostpaidSchemaIDs);
            ViewBag.TrapStatuses = JsonConvert.SerializeObject(TrapStatuses);
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> GetPendingCommissions([FromBody] PendingCommission request)
        {
            List<string> Params = new List<string>();
            Params.Add($"dealerCode={request.dealerCode}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionCycleView> commissionCycleTransactions = await RESTAPIWrapper.Call<List<CommissionCycleView>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetPendingCommissionCycles", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(commissionCycleTransactions);
        }

        /// <summary>
        /// Returns SIM pack rows for one cycle transaction, schema and dealer;
        /// ExportCommissionSimsPack exports the same rows.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCommissionSimsPack([FromBody] CommissionSimsPack request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionSIMPack> commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSimsPack", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(commissionSimPacks);
        }

        [HttpPost]
        public async Task<JsonResult> GetDealerCommissionDetails([FromBody] DealerCommissionDetails request)
        {
            List<string> Params = new List<string>();
            // This backend call spells its parameters with capitalized ID, unlike the SIM pack
            // calls.
            Params.Add($"commissionCycleTransactionID={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"schemaID={request.schemaId.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            Params.Add($"includeNonAchived={request.includeNonAchived.ToString()}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionDealerData> commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionDealerData>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetDealerCommissionDetails", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(commissionSimPacks);
        }

        [HttpPost]
        public async Task<FileContentResult> ExportCommissionSimsPack([FromBody] CommissionSimsPack request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionSIMPack> commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionSimsPack", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);

            // All properties of CommissionSIMPack are exported, with element dates on and volumes
            // off by default.
            var dummyBytes = ExportToExcelDummy(commissionSimPacks.ToArray(), "Commission SIM Pack", "SIMPack");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Reads from GetCommissionData with a dealer parameter, the same source as
        /// CommissionSummaryPopup2, rather than GetCommissionSimsPack.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportCommissionSimsPackWithDealer([FromBody] CommissionSummaryPopup request)
        {
            List<string> Params = new List<string>();
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"dealer={request.dealer}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<CommissionSIMPack> commissionSimPacks = await RESTAPIWrapper.Call<List<CommissionSIMPack>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionData", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);

            var dummyBytes = ExportToExcelDummy(commissionSimPacks.ToArray(), "Commission SIM Pack", "SIMPack");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Sends the dealer codes as the request body with status Approved. The backend returns one
        /// bool for the whole batch, so every code in the reply carries the same isSuccess; codes
        /// D1 and D2 with true give two entries, both true.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ApproveEvaluationResults([FromBody] StatusEvaluationResults request)
        {
            List<string> Params = new List<string>();
            Params.Add($"cycleTransactionID={request.cycleTransactionID.ToString()}");
            Params.Add($"schemaID={request.schemaID.ToString()}");
            Params.Add($"status={((int)StatusEnum.Approved).ToString()}");
            Params.Add($"changedBy=Test");
            string APIParams = $"?{string.Join('&', Params)}";
            bool result = await RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/ChangeEvaluationResultStatus", GetAuthorization(), APIParams, request.dealerCodes, RESTAPIWrapper.RESTType.HttpPost, _headerParams);

            var isSuccess = result;
            return Json(request.dealerCodes.Select(d => new { dealerCode = d, isSuccess = isSuccess }).ToList());
        }

        /// <summary>
        /// Same flow as ApproveEvaluationResults, with status Rejected.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> RejectEvaluationResults([FromBody] StatusEvaluationResults request)
        {
            List<string> Params = new List<string>();
            Params.Add($"cycleTransactionID={request.cycleTransactionID.ToString()}");
            Params.Add($"schemaID={request.schemaID.ToString()}");
            Params.Add($"status={((int)StatusEnum.Rejected).ToString()}");
            Params.Add($"changedBy=Test");
            string APIParams = $"?{string.Join('&', Params)}";
            bool result = await RESTAPIWrapper.Call<bool>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/ChangeEvaluationResultStatus", GetAuthorization(), APIParams, request.dealerCodes, RESTAPIWrapper.RESTType.HttpPost, _headerParams);

            var isSuccess = result;
            return Json(request.dealerCodes.Select(d => new { dealerCode = d, isSuccess = isSuccess }).ToList());
        }

        [HttpPost]
        public async Task<JsonResult> GetCommissionEarningsDetails([FromBody] CommissionEarningsDetails request)
        {
            List<string> Params = new List<string>();
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<DealerEarningDetails> commissionEarningsDetails = await RESTAPIWrapper.Call<List<DealerEarningDetails>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionEarningsDetails", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            return Json(commissionEarningsDetails);
        }

        /// <summary>
        /// Exports the same rows as GetCommissionEarningsDetails, with no ignored properties and
        /// the default date and volume flags.
        /// </summary>
        [HttpPost]
        public async Task<FileContentResult> ExportEarningsDetailsToExcel([FromBody] CommissionEarningsDetails request)
        {
            List<string> Params = new List<string>();
            Params.Add($"schemaId={request.schemaId.ToString()}");
            Params.Add($"commissionCycleTransactionId={request.commissionCycleTransactionId.ToString()}");
            Params.Add($"dealerCode={request.dealerCode}");
            string APIParams = $"?{string.Join('&', Params)}";
            List<DealerEarningDetails> commissionEarningsDetails = await RESTAPIWrapper.Call<List<DealerEarningDetails>>(Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetCommissionEarningsDetails", GetAuthorization(), APIParams, null, RESTAPIWrapper.RESTType.HttpGet, _headerParams);
            var dummyBytes = ExportToExcelDummy(commissionEarningsDetails.ToArray(), "Commission Earnings Details", "");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// Throws a plain Exception when ApiKey is empty or absent; otherwise it returns a single
        /// api-key header.
        /// </summary>
        private Dictionary<string, string> GetHeaderParams()
        {
            Dictionary<string, string> headerParams = new Dictionary<string, string>();
            var apiKey = Environment.GetEnvironmentVariable("ApiKey");
            if (string.IsNullOrEmpty(apiKey))
            {
                throw new Exception("API Key is not found");
            }
            headerParams.Add("api-key", apiKey);
            return headerParams;
        }
    }
}
