/*
 * Serves the commission payout pages and their data by calling a backend commission service. The
 * page actions fetch requester classes, areas and regions from the backend, then put them in
 * ViewBag along with enum-derived lists for the views. The POST actions turn a filter body into a
 * query string and make a GET call to the backend. They return the result either as JSON or as an
 * Excel workbook built by ExportToExcelDummy. Each export writes a temp file whose name is kept in
 * session under "FileName". Download and DeleteExportedFile read that key, so they only find a
 * file after an export has run in the same session.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    public class CommissionPayoutController : BaseController
    {
        private readonly BackendAppSettings AppSettings;
        /// <summary>
        /// Overwritten on every GetAuthorizationKey call with the current ApiKey environment value.
        /// </summary>
        private string apiKey;
        /// <summary>
        /// Builds a new one-entry dictionary per call, reading ApiKey at call time, so a changed
        /// variable is picked up without a restart; if the variable is unset the entry's value is
        /// null.
        /// </summary>
        private Dictionary<string, string> GetAuthorizationKey()
        {
            Dictionary<string, string> dictAuth = new Dictionary<string, string>();
            apiKey = System.Environment.GetEnvironmentVariable("ApiKey");
            dictAuth.Add("api-key", apiKey);
            return dictAuth;
        }
        /// <summary>
        /// Supplies the authorization argument of every RESTAPIWrapper.Call in this controller and
        /// always returns an empty string.
        /// </summary>
        private string GetAuthorization()
        {
            return "";
        }
        public CommissionPayoutController(IHostingEnvironment environment, IOptions<BackendAppSettings> appSettings) : base(environment)
        {
            AppSettings = appSettings.Value;
        }

        /// <summary>
        /// The three lookups are awaited one after another, so the page waits for all of them
        /// before rendering.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            // Get requester types
            List<LookupView> lstRequesters = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetRequesterClasses", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            List<LookupView> lstAreas = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAreas", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            List<LookupView> lstRegions = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetRegions", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            // Turns underscores into spaces for display, e.g. "A_B" becomes "A B"; this assumes
            // the list and every Name are non-null.
            lstRequesters.ForEach(r => r.Name = r.Name.Replace("_", " "));
            ViewBag.Channels = lstRequesters;
            ViewBag.Areas = lstAreas;
            ViewBag.Regions = lstRegions;
            ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));
            // Drops the list item whose Id is 2 from the cycle frequency choices.
            ViewBag.CycleFrequencies = GetIntEnumAsList(typeof(FrequencyEnum)).Where(a => a.Id != 2).ToList();
            // Enum.GetValues returns an array of the enum type itself, which is why the later cast
            // to PaymentStatusUI[] succeeds.
            Array enumVal = Enum.GetValues(typeof(PaymentStatusUI));
            List<Lookup> list = new List<Lookup>();
            List<Lookup> typeList = new List<Lookup>();
            // Display names come from GeneralResources keyed by the enum member name; GetString
            // returns null for a member with no resource entry.
            var rm = new ResourceManager(typeof(EVBERO.CommissionEngine.Resources.GeneralResources));
            for (int i = 0; i < enumVal.Length; i++)
            {
                var lookupItem = new Lookup
                {
                    Id = (int)((PaymentStatusUI[])enumVal)[i],
                    Name = rm.GetString(((PaymentStatusUI[])enumVal)[i].ToString()),

                };
                list.Add(lookupItem);
            }

            ViewBag.PaymentStatuses = list;
            return View();
        }

        /// <summary>
        /// Loads the same lookups as Index but without cycle frequencies or payment statuses.
        /// </summary>
        public async Task<ActionResult> CommissionResubmissionPayout()
        {
            List<LookupView> lstRequesters = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetRequesterClasses", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            List<LookupView> lstAreas = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetAreas", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            List<LookupView> lstRegions = await RESTAPIWrapper.Call<List<LookupView>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetRegions", GetAuthorization(), "", null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            lstRequesters.ForEach(r => r.Name = r.Name.Replace("_", " "));
            ViewBag.Channels = lstRequesters;
            ViewBag.Areas = lstAreas;
            ViewBag.Regions = lstRegions;
            ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));
            return View();
        }

        /// <summary>
        /// Has no HTTP verb attribute and returns no content; the backend's ResponseResult is
        /// awaited and discarded. An id of 15 yields the query "?payoutTransactionID=15".
        /// </summary>
        public async Task ResubmitPayoutCommission([FromBody]ResubmitPayoutCommission request)
        {
            var Params = new List<string>();
            Params.Add("payoutTransactionID=" + request.payoutTransactionID.ToString());
            string apiParams = "?" + string.Join('&', Params);
            await RESTAPIWrapper.Call<ResponseResult>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/ResubmitPayoutCommission", GetAuthorization(), apiParams, null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
        }

        [HttpPost]

        public async Task<JsonResult> GetFailedPayoutCommissions([FromBody] FailedPayoutCommissions request)
        {
            var Params = new List<string>();
            // Dates are optional and must be day/month/year; ParseExact with a null provider uses
            // the current culture and throws FormatException on any other layout.
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                // The parsed date is re-rendered with the culture's default ToString format, which
                // includes a time part, before being sent.
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString());
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString());
            }
            // The remaining filters are always sent, even when empty: a null distributor becomes
            // "distributor=".
            Params.Add("distributor=" + request.distributor);
            Params.Add("area=" + request.area);
            Params.Add("regionID=" + request.regionID.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());
            Params.Add("dealer=" + request.dealer);
            Params.Add("requesterId=" + request.requesterId.ToString());
            // For example, with no dates, distributor "D1", area "A", regionID 3, segmentId 0, no
            // dealer and requesterId 1, this gives
            // "?distributor=D1&area=A&regionID=3&segmentId=0&dealer=&requesterId=1".
            string apiParams = "?" + string.Join('&', Params);
            var result = await RESTAPIWrapper.Call<List<FailedPayoutCommissionReport>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetFailedPayoutCommissions", GetAuthorization(), apiParams, null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            return Json(result);
        }


        [HttpPost]

        public async Task<FileContentResult> ExportCommissionCycles([FromBody] EVBERO.CommissionEngine.UI.Web.Models.PayoutCommissionReport request)
        {
            var Params = new List<string>();
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString());
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString());
            }
            Params.Add("distributor=" + request.distributor);
            Params.Add("area=" + request.area);
            Params.Add("regionID=" + request.regionID.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());
            Params.Add("dealer=" + request.dealer);
            Params.Add("paymentStatus=" + request.paymentStatus.ToString());
            Params.Add("requesterId=" + request.requesterId.ToString());
            // Unlike the failed-payout filters, this set also carries paymentStatus and
            // cycleFrequencyId.
            Params.Add("cycleFrequencyId=" + request.cycleFrequencyId.ToString());
            string apiParams = "?" + string.Join('&', Params);
            var commisisonPayouts = await RESTAPIWrapper.Call<List<EVBERO.CommissionEngine.Common.DataContract.PayoutCommissionReport>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetPayoutCommissions", GetAuthorization(), apiParams, null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            // Each property name of this projection becomes a resource key "Payout_" plus the name
            // for its column header, e.g. "Payout_GrossAmount". Column order follows the order
            // reflection returns the properties.
            var listToExport = commisisonPayouts.Select(p => new
            {
                Dealer = p.DealerCode,
                Distributor = p.ParentName,
                DealerSegment = p.SegmentName,
                Region = p.RegionName,
                Area = p.AreaName,
                CycleFrequency = p.CycleFrequencyName,
                CycleDate = p.CycleDate,
                GrossAmount = p.CalculatedAmount,
                Amount = p.PayoutAmount,
                Status = p.PayoutPayoutStatus
            }).ToList();
            object[] objectToExport = listToExport.ToArray();
            // An empty or null result gives back a zero-length array, and no temp file or session
            // name is written.
            byte[] dummyBytes = ExportToExcelDummy(objectToExport, "Commission cycles");
            return File(dummyBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        [HttpPost]

        public async Task<JsonResult> PayoutCommissionReport([FromBody] EVBERO.CommissionEngine.UI.Web.Models.PayoutCommissionReport request)
        {
            var Params = new List<string>();
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString());
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString());
            }
            Params.Add("distributor=" + request.distributor);
            Params.Add("area=" + request.area);
            Params.Add("regionID=" + request.regionID.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());
            Params.Add("dealer=" + request.dealer);
            Params.Add("paymentStatus=" + request.paymentStatus.ToString());
            Params.Add("requesterId=" + request.requesterId.ToString());
            Params.Add("cycleFrequencyId=" + request.cycleFrequencyId.ToString());
            string apiParams = "?" + string.Join('&', Params);
            var commisisonPayouts = await RESTAPIWrapper.Call<List<EVBERO.CommissionEngine.Common.DataContract.PayoutCommissionReport>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetPayoutCommissions", GetAuthorization(), apiParams, null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            return Json(commisisonPayouts);
        }

        [HttpPost]
        public async Task<FileContentResult> ExportFailedPayoutCommissions([FromBody] FailedPayoutCommissions request)
        {
            var Params = new List<string>();
            if (!string.IsNullOrEmpty(request.dateFrom))
            {
                Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null).ToString());
            }
            if (!string.IsNullOrEmpty(request.dateTo))
            {
                Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null).ToString());
            }
            Params.Add("distributor=" + request.distributor);
            Params.Add("area=" + request.area);
            Params.Add("regionID=" + request.regionID.ToString());
            Params.Add("segmentId=" + request.segmentId.ToString());
            Params.Add("dealer=" + request.dealer);
            Params.Add("requesterId=" + request.requesterId.ToString());
            string apiParams = "?" + string.Join('&', Params);
            var commisisonPayouts = await RESTAPIWrapper.Call<List<FailedPayoutCommissionReport>>(System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "CommissionBackEnd/GetFailedPayoutCommissions", GetAuthorization(), apiParams, null, RESTAPIWrapper.RESTType.GET, GetAuthorizationKey(), "Basic");
            // Header keys here become, e.g., "Payout_Reason_Details" and
            // "Payout_DistributionChannel", so each projected name needs a matching resource
            // entry.
            var listToExport = commisisonPayouts.Select(p => new
            {
                Dealer = p.DealerCode,
                DistributionChannel = p.Distributor,
                GrossAmount = p.NetSales,
                Amount = p.Commission,
                Schema = p.Schema,
                Cycle = p.Cycle,
                CycleDate = p.DateTime,
                Reason = p.Message,
                Reason_Details = p.ReasonDetails
            }).ToList();
            object[] objectToExport = listToExport.ToArray();
            byte[] dummyBytes = ExportToExcelDummy(objectToExport, "Failed Payout Commissions");
            return File(dummyBytes, "multipart/mixed");
        }

        /// <summary>
        /// NonAction keeps this public helper from being routed as a controller action.
        /// </summary>
        [NonAction]
        public byte[] ExportToExcelDummy(object[] data, string _className)
        {
            if (data == null || data.Length == 0)
                return new byte[0];

            // Headers are taken from the first element's type only; rows from one Select
            // projection share that anonymous type, so the columns line up.
            Type type = data[0].GetType();
            string className = type.Name;

            IWorkbook workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();
            // The sheet takes its name from the _className argument.
            var sheet = workbook.CreateSheet(_className);
            var headerRow = sheet.CreateRow(0);
            var properties = type.GetProperties().ToArray();
            var rm = new ResourceManager(typeof(EVBERO.CommissionEngine.Resources.GeneralResources));
            // Row 0 holds the headers; a missing resource entry yields a null header text.
            for (int j = 0; j < properties.Count(); j++)
            {
                headerRow.CreateCell(j).SetCellValue(rm.GetString("Payout_" + properties[j].Name));
            }
            // Data rows start at index 1 because row 0 holds the headers, and ind keeps each cell
            // in the same column as its header.
            for (int i = 0; i < data.Length; i++)
            {
                IRow row = sheet.CreateRow(i + 1);
                int ind = 0;
                foreach (var prop in data[i].GetType().GetProperties())
                {
                    var cell = row.CreateCell(ind);

                    // When Utilities.IsNumberProperty accepts the value, its string form is parsed
                    // back to a double: a value of 12.5 becomes "12.5" and then 12.5. The parse
                    // follows the current culture's number format.
                    if (EVBERO.Utilities.Utilities.IsNumberProperty(prop, prop.GetValue(data[i])))
                    {
                        cell.SetCellValue(Double.Parse(prop.GetValue(data[i], null).ToString()));
                        cell.SetCellType(CellType.Numeric);
                    }
                    else
                    {
                        // Non-numeric nulls leave the cell empty; other values are written as
                        // their ToString text.
                        if (prop.GetValue(data[i], null) != null)
                            cell.SetCellValue(prop.GetValue(data[i], null).ToString());
                    }
                    ind++;
                }
            }
            // Each export gets a fresh GUID file name that replaces the previous one in session;
            // the earlier file stays on disk.
            HttpContext.Session.SetString("FileName", Guid.NewGuid().ToString() + ".xlsx");
            // The path is a plain concatenation, so ExportTempFolder must end with a directory
            // separator for the file to land inside it.
            FileStream sw = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            workbook.Write(sw);
            // The stream is closed before the read-back so that all workbook bytes are flushed to
            // disk. The file itself stays until DeleteExportedFile removes it.
            sw.Close();
            byte[] bytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
            return bytes;
        }

        /// <summary>
        /// Re-sends the latest export of this session, using the GUID name as the download file
        /// name; it fails if no export has set the session key yet.
        /// </summary>
        public FileContentResult Download()
        {
            string filename = ExportTempFolder + HttpContext.Session.GetString("FileName");
            byte[] bytes = System.IO.File.ReadAllBytes(filename);
            return File(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", HttpContext.Session.GetString("FileName"));
        }

        /// <summary>
        /// Removes only the file named in the current session; File.Delete does nothing if that
        /// file is already gone.
        /// </summary>
        public void DeleteExportedFile()
        {
            System.IO.File.Delete(ExportTempFolder + HttpContext.Session.GetString("FileName"));
        }
    }
}
