/*
 * Serves the commission payout pages. Index and CommissionResubmissionPayout fill ViewBag with
 * lookup lists from the backend for their views. The POST actions turn a filter model into a query
 * string, call the backend and return either JSON or an Excel file. Every backend call goes
 * through RESTAPIWrapper.Call with the host from the BackendAPIs_ServiceHost_URL environment
 * variable, the header dictionary built in the constructor and "Basic". ExportToExcelDummy writes
 * the workbook under ExportTempFolder and keeps its file name in the session key "FileName".
 * Download and DeleteExportedFile read that same key, so they act on the latest export of the
 * session and only work after one.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.BackendAPIs.DataContract.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Microsoft.Identity.Web;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using EVBERO.CommissionEngine.Resources;
using Microsoft.AspNetCore.Hosting;
using static EVBERO.Utilities.RESTAPIWrapper;
using System.Reflection;
using Lookup = EVBERO.CommissionEngine.Common.DataContract.Lookup;

#endregion

namespace EVBERO.CommissionEngine.UI.Web.Controllers;

public class CommissionPayoutController : BaseController
{
    private readonly BackendAppSettings AppSettings;
  
    /// <summary>
    /// Supplies the authorization argument of every backend call in this class; it returns a
    /// constant and reads nothing from the request.
    /// </summary>
    private string GetAuthorization()
    {
        return "";
    }

    /// <summary>
    /// Replaced in the constructor by GetHeaderParams, then shared by every call this controller
    /// instance makes; ASP.NET Core builds a controller per request, so the environment variable is
    /// read again for each request.
    /// </summary>
    Dictionary<string, string> _headerParams = new Dictionary<string, string>();

    public CommissionPayoutController(IHostingEnvironment environment,
        IOptions<BackendAppSettings> appSettings) : base(environment)
    {
        AppSettings = appSettings.Value;
        // Must run after the base constructor and before any action, because each action passes
        // this dictionary straight to RESTAPIWrapper.Call.
        _headerParams = GetHeaderParams();
    }

    public async Task<ActionResult> Index()
    {

        // The three lookups are awaited one after another, so the page waits for the sum of the
        // three round trips.
        var lstRequesters = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetRequesterClasses",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        var lstAreas = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAreas",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        var lstRegions = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetRegions",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        // Underscores become spaces for display only, so "A_B" is shown as "A B". A null list or a
        // null Name raises NullReferenceException here.
        lstRequesters.ForEach(r => { r.Name = r.Name.Replace("_", " "); });

        ViewBag.Channels = lstRequesters;
        ViewBag.Areas = lstAreas;
        ViewBag.Regions = lstRegions;
        ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));

        // Drops the frequency whose Id is 2 from the list shown in the cycle-frequency filter.
        ViewBag.CycleFrequencies = GetIntEnumAsList(typeof(FrequencyEnum)).Where(a => a.Id != 2)
            .ToList();

        var SelectPaymentStatus = Enum.GetValues(typeof(PaymentStatusUI));
        var lstPaymentStatus = new List<Lookup>();
        var lookup = new Lookup();
        // Display names come from GeneralResources keyed by the enum member name;
        // ResourceManager.GetString returns null for a missing key, so such an entry gets a null
        // Name.
        var resourceManager = new System.Resources.ResourceManager(typeof(GeneralResources));
        
        for (int i = 0; i < SelectPaymentStatus.Length; i++)
        {

                // For a member X with value 3 this adds Id 3 and Name GetString("X"); the list
                // keeps the enum's value order.
                lookup = new Lookup { Id = (int)SelectPaymentStatus.GetValue(i), Name = resourceManager.GetString(SelectPaymentStatus.GetValue(i).ToString()) };
                lstPaymentStatus.Add(lookup);        
        }

        ViewBag.PaymentStatuses = lstPaymentStatus;

        return View();
    }

    /// <summary>
    /// Builds the same channel, area, region and segment lookups as Index, without payment statuses
    /// or cycle frequencies.
    /// </summary>
    public async Task<ActionResult> CommissionResubmissionPayout()
    {
        var lstRequesters = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetRequesterClasses",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        var lstAreas = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetAreas",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        var lstRegions = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.LookupView>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"), "Commission/GetRegions",
            GetAuthorization(), "", null, RESTType.GET, _headerParams, "Basic");

        lstRequesters.ForEach(r => { r.Name = r.Name.Replace("_", " "); });

        ViewBag.Channels = lstRequesters;
        ViewBag.Areas = lstAreas;
        ViewBag.Regions = lstRegions;
        ViewBag.Segment = GetIntEnumAsList(typeof(DealerSegment));

        return View();
    }

    /// <summary>
    /// Sends the transaction id as a GET query parameter; the ResponseResult is not read, and the
    /// action returns no content to the caller.
    /// </summary>
    public async Task ResubmitPayoutCommission([FromBody] ResubmitPayoutCommission request)
    {
        var Params = new List<string>();
        Params.Add("payoutTransactionID=" + EncodeQueryValue(request.payoutTransactionID));

        string apiParams = "?" + String.Join('&', Params);

        await RESTAPIWrapper.Call<ResponseResult>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
            "Commission/ResubmitPayoutCommission", GetAuthorization(), apiParams, null, RESTType.GET, _headerParams, "Basic");
    }

    [HttpPost]
    public async Task<JsonResult> GetFailedPayoutCommissions([FromBody] FailedPayoutCommissions request)
    {
        List<string> Params = new List<string>();
        if (!String.IsNullOrEmpty(request.dateFrom))
        {
            // ParseExact needs the text in exactly two-digit day, two-digit month, four-digit year
            // order with slashes, or it throws FormatException. The parsed value is then appended
            // in DateTime's default current-culture text form.
            Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null));
        }

        if (!String.IsNullOrEmpty(request.dateTo))
        {
            Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null));
        }

        // These filters are always sent, even when empty: a null value is encoded as an empty
        // string, giving "distributor=".
        Params.Add("distributor=" + EncodeQueryValue(request.distributor));
        Params.Add("area=" + EncodeQueryValue(request.area));
        Params.Add("regionID=" + EncodeQueryValue(request.regionID));
        Params.Add("segmentId=" + EncodeQueryValue(request.segmentId));
        Params.Add("dealer=" + EncodeQueryValue(request.dealer));
        Params.Add("requesterId=" + EncodeQueryValue(request.requesterId));

        // The parts are joined with '&' behind a leading '?', for example
        // "?distributor=&area=3&regionID=".
        string apiParams = "?" + String.Join('&', Params);

        var result = await RESTAPIWrapper.Call<List<FailedPayoutCommissionReport>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
            "Commission/GetFailedPayoutCommissions", GetAuthorization(), apiParams, null, RESTType.GET,
            _headerParams, "Basic");

        return Json(result);
    }

    /// <summary>
    /// Uses the same query and endpoint as PayoutCommissionReport. Each row is read as dynamic,
    /// copied into a fixed anonymous shape and exported.
    /// </summary>
    [HttpPost]
    public async Task<FileContentResult> ExportCommissionCycles([FromBody] Models.PayoutCommissionReport request)
    {
        List<string> Params = new List<string>();
        if (!String.IsNullOrEmpty(request.dateFrom))
        {
            Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null));
        }

        if (!String.IsNullOrEmpty(request.dateTo))
        {
            Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null));
        }

        Params.Add("distributor=" + EncodeQueryValue(request.distributor));
        Params.Add("area=" + EncodeQueryValue(request.area));
        Params.Add("regionID=" + EncodeQueryValue(request.regionID));
        Params.Add("segmentId=" + EncodeQueryValue(request.segmentId));
        Params.Add("dealer=" + EncodeQueryValue(request.dealer));
        Params.Add("paymentStatus=" + EncodeQueryValue(request.paymentStatus));
        Params.Add("requesterId=" + EncodeQueryValue(request.requesterId));
        Params.Add("cycleFrequencyId=" + EncodeQueryValue(request.cycleFrequencyId));

        string apiParams = "?" + String.Join('&', Params);

        var commisisonPayouts = await RESTAPIWrapper.Call<List<dynamic>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
            "Commission/GetPayoutCommissions", GetAuthorization(), apiParams, null, RESTType.GET, _headerParams, "Basic");

        // The property order of this anonymous type sets the column order. Each property name,
        // prefixed with "Payout_", is the resource key of its header, so renaming StaatusTitle
        // changes which header text is looked up.
        var listToExport = commisisonPayouts.Select(p => new
        {
            Dealer = p.Dealer,
            DistributionChannel = p.DistributionChannel,
            GrossAmount = p.GrossAmount,
            Amount = p.Amount,
            Schema = p.Schema,
            Cycle = p.Cycle,
            CycleDate = p.CycleDate,
            StaatusTitle = p.Status
        }).ToList();

        object[] ListToExport = listToExport.ToArray();

        // A zero-length array comes back when the backend returns no rows, and File then sends an
        // empty body.
        var dummyBytes = ExportToExcelDummy(ListToExport, "Commission cycles");
        return File(dummyBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
    }
    
    /// <summary>
    /// Same query as ExportCommissionCycles, returning the typed rows as JSON.
    /// </summary>
    [HttpPost]
    public async Task<JsonResult> PayoutCommissionReport([FromBody] Models.PayoutCommissionReport request)
    {
        List<string> Params = new List<string>();
        if (!String.IsNullOrEmpty(request.dateFrom))
        {
            Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null));
        }

        if (!String.IsNullOrEmpty(request.dateTo))
        {
            Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null));
        }

        Params.Add("distributor=" + EncodeQueryValue(request.distributor));
        Params.Add("area=" + EncodeQueryValue(request.area));
        Params.Add("regionID=" + EncodeQueryValue(request.regionID));
        Params.Add("segmentId=" + EncodeQueryValue(request.segmentId));
        Params.Add("dealer=" + EncodeQueryValue(request.dealer));
        Params.Add("paymentStatus=" + EncodeQueryValue(request.paymentStatus));
        Params.Add("requesterId=" + EncodeQueryValue(request.requesterId));
        Params.Add("cycleFrequencyId=" + EncodeQueryValue(request.cycleFrequencyId));

        string apiParams = "?" + String.Join('&', Params);

        var commisisonPayouts = await RESTAPIWrapper.Call<List<BackendAPIs.DataContract.PayoutCommissionReport>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
            "Commission/GetPayoutCommissions", GetAuthorization(), apiParams, null, RESTType.GET, _headerParams, "Basic");

        return Json(commisisonPayouts);
    }

    [HttpPost]
    public async Task<FileContentResult> ExportFailedPayoutCommissions([FromBody] FailedPayoutCommissions request)
    {
        List<string> Params = new List<string>();
        if (!String.IsNullOrEmpty(request.dateFrom))
        {
            Params.Add("dateFrom=" + DateTime.ParseExact(request.dateFrom, "dd/MM/yyyy", null));
        }

        if (!String.IsNullOrEmpty(request.dateTo))
        {
            Params.Add("dateTo=" + DateTime.ParseExact(request.dateTo, "dd/MM/yyyy", null));
        }

        Params.Add("distributor=" + EncodeQueryValue(request.distributor));
        Params.Add("area=" + EncodeQueryValue(request.area));
        Params.Add("regionID=" + EncodeQueryValue(request.regionID));
        Params.Add("segmentId=" + EncodeQueryValue(request.segmentId));
        Params.Add("dealer=" + EncodeQueryValue(request.dealer));
        Params.Add("requesterId=" + EncodeQueryValue(request.requesterId));

        string apiParams = "?" + String.Join('&', Params);

        var commisisonPayouts = await RESTAPIWrapper.Call<List<FailedPayoutCommissionReport>>(
            Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
            "Commission/GetFailedPayoutCommissions", GetAuthorization(), apiParams, null, RESTType.GET,
            _headerParams, "Basic");

        // Adds Reason and ReasonDetails columns; their headers are looked up under Payout_Reason
        // and Payout_ReasonDetails.
        var listToExport = commisisonPayouts.Select(p => new
        {
            Dealer = p.Dealer,
            DistributionChannel = p.DistributionChannel,
            GrossAmount = p.GrossAmount,
            Amount = p.Amount,
            Schema = p.Schema,
            Cycle = p.Cycle,
            CycleDate = p.CycleDate,
            Reason = p.Reason,
            ReasonDetails = p.ReasonDetails
        }).ToList();

        object[] ListToExport = listToExport.ToArray();

        var dummyBytes = ExportToExcelDummy(ListToExport, "Failed Payout Commissions");
        return File(dummyBytes, "multipart/mixed");
    }

    /// <summary>
    /// On null or empty input it returns an empty array and leaves the session and disk untouched.
    /// A later Download therefore still serves the previous file.
    /// </summary>
    public byte[] ExportToExcelDummy(object[] data, string _className)
    {
        if (data == null || data.Length == 0)
        {
            return new byte[0];
        }

        // Headers come from the first element's type; each row below reads the properties of its
        // own element, so mixed types would misalign columns.
        Type t = data[0].GetType();
        String Name = t.Name;

        IWorkbook workbook = new XSSFWorkbook();
        ISheet sheet1 = workbook.CreateSheet(_className);
        IRow row0 = sheet1.CreateRow(0);

        PropertyInfo[] myPropertyInfo;

        myPropertyInfo = t.GetProperties();

        var resourceManager = new System.Resources.ResourceManager(typeof(GeneralResources));


        for (int j = 0; j < myPropertyInfo.Count(); j++)
        {
            row0.CreateCell(j).SetCellValue(resourceManager.GetString("Payout_" + myPropertyInfo[j].Name));
        }

        for (int i = 0; i < data.Length; i++)
        {
            // Data rows start at index 1 because row 0 holds the headers; three items fill rows 1
            // to 3.
            IRow row = sheet1.CreateRow(i + 1);
            int count = 0;
            foreach (PropertyInfo p in data[i].GetType().GetProperties())
            {
                ICell cell1 = row.CreateCell(count);

                // Values the utility treats as numbers are re-parsed from their text into double
                // cells. Everything else is written as text, and a null leaves the cell blank.
                if (EVBERO.Utilities.Utilities.IsNumberProperty(p, p.GetValue(data[i])))
                {
                    cell1.SetCellValue(Double.Parse(p.GetValue(data[i], null).ToString()));
                    cell1.SetCellType(CellType.Numeric);
                }
                else
                {
                    if (p.GetValue(data[i], null) != null)
                        cell1.SetCellValue(p.GetValue(data[i], null).ToString());
                }

                count++;
            }
        }


        // Each export gets a new GUID name and overwrites the session key. An earlier file stays
        // on disk unless DeleteExportedFile ran before this export.
        HttpContext.Session.SetString("FileName", Guid.NewGuid() + ".xlsx");
        // Folder and file name are joined by plain concatenation, so ExportTempFolder must end
        // with a path separator for the file to land inside it.
        FileStream sw = System.IO.File.Create(ExportTempFolder + HttpContext.Session.GetString("FileName"));
        workbook.Write(sw);
        // The stream is closed before the file is read back, so all written bytes are on disk.
        sw.Close();

        var dummyBytes = System.IO.File.ReadAllBytes(ExportTempFolder + HttpContext.Session.GetString("FileName"));
        return dummyBytes;
    }

    /// <summary>
    /// Serves the file named in the session under that same name, so it must follow an export in
    /// the same session.
    /// </summary>
    public FileContentResult Download()
    {
        string fullPath = ExportTempFolder + HttpContext.Session.GetString("FileName");
        byte[] dummyBytes = System.IO.File.ReadAllBytes(fullPath);
        return File(dummyBytes, "multipart/mixed", HttpContext.Session.GetString("FileName"));
    }

    public void DeleteExportedFile()
    {
        System.IO.File.Delete(ExportTempFolder + HttpContext.Session.GetString("FileName"));
    }


    /// <summary>
    /// Convert.ToString turns null into an empty string, and EscapeDataString percent-encodes
    /// reserved characters, so "A&amp;B" becomes "A%26B" and cannot split the query.
    /// </summary>
    private static string EncodeQueryValue(object value)
    {
        return Uri.EscapeDataString(Convert.ToString(value) ?? string.Empty);
    }

    /// <summary>
    /// The value of the ApiKey environment variable is sent as the "api-key" header. If the
    /// variable is unset, the entry holds null.
    /// </summary>
    private Dictionary<string, string> GetHeaderParams()
    {
        Dictionary<string, string> Params = new Dictionary<string, string>();

        string ApiKeyValue = System.Environment.GetEnvironmentVariable("ApiKey");
        Params.Add("api-key", ApiKeyValue);
        return Params;
    }
}
