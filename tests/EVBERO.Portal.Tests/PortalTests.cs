/*
 * Runs the portal in-process through WebApplicationFactory against a FakeBackend. Each test sets
 * the JSON the backend answers for an action, calls a portal page or endpoint, and checks both the
 * portal's reply and the method, query and body the backend recorded, read back through Last.
 * PortalFixture sets the environment variables the portal's configuration reads before any client
 * is created, because the factory builds the host on the first CreateClient. All tests of the
 * class share one fixture, one backend and its Answers dictionary, so an answer set by one test
 * stays for the next, and each test overwrites the actions it relies on. Exports are posted and
 * then fetched again through Download, and the two byte arrays must match.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using EVBERO.CommissionEngine.UI.Web.Controllers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace EVBERO.Portal.Tests;

/// <summary>The portal as its Program builds it, against the fake backend on port 5191.</summary>
public sealed class PortalFixture : IAsyncLifetime
{
    /// <summary>
    /// This root is used twice: to start the fake backend and to build the portal's backend URL.
    /// The unreachable-backend test also restores the portal's URL from it.
    /// </summary>
    public const string BackendRoot = "http://127.0.0.1:5191";
    public FakeBackend Backend;
    public WebApplicationFactory<Program> Factory;

    public Task InitializeAsync()
    {
        // The base URL ends in "/api/v1/", the prefix under which FakeBackend maps its route. The
        // FakeBackend answers 401 to any request whose api-key header differs from
        // FakeBackend.ApiKey, so that same value is what the portal is given.
        Environment.SetEnvironmentVariable("BackendAPIs_ServiceHost_URL", BackendRoot + "/api/v1/");
        Environment.SetEnvironmentVariable("ApiKey", FakeBackend.ApiKey);
        Environment.SetEnvironmentVariable("PostpaidSchemaIDs", "5,6");
        Environment.SetEnvironmentVariable("TrapStatuses", "3");
        // Each fixture gets its own export folder, made unique by a Guid in "N" form (32 hex
        // digits, no dashes), with a trailing slash.
        Environment.SetEnvironmentVariable("ExportTempFolder", Path.Combine(Path.GetTempPath(), "portal-tests-" + Guid.NewGuid().ToString("N")) + "/");
        // the refresh page's master requests, in a data file of the portal-framework stand-in
        var masterRequests = Path.Combine(Path.GetTempPath(), "portal-tests-dms-" + Guid.NewGuid().ToString("N") + ".json");
        // These five rows feed the refresh list test. The keyword, the date range and the schedule
        // flag each drop different rows, so a wrong filter changes the counts that test checks.
        File.WriteAllText(masterRequests, "{\"MasterRequestView\":[{\"ID\":1,\"Name\":\"Refresh North\",\"RequestDate\":\"2024-02-01\"},{\"ID\":2,\"Name\":\"Refresh Capital\",\"RequestDate\":\"2024-02-10\"}," +
            "{\"ID\":3,\"Name\":\"Refresh nightly\",\"RequestDate\":\"2024-02-12\",\"IsSchedule\":true},{\"ID\":4,\"Name\":\"Refresh South\",\"RequestDate\":\"2024-03-05\"},{\"ID\":5,\"Name\":\"Other\",\"RequestDate\":\"2024-02-05\"}]}");
        // The double underscore is the .NET configuration separator, so this value is read as
        // DmsPortal:DataFile.
        Environment.SetEnvironmentVariable("DmsPortal__DataFile", masterRequests);
        // The FakeBackend constructor blocks until its server is listening, so the backend is
        // ready before any page asks for lookups. Rendered pages request these lookups, and an
        // action with no answer gets a 404 from the backend.
        Backend = new FakeBackend(BackendRoot);
        foreach (var lookup in new[] { "GetAreas", "GetRegions", "GetAllSchemas" })
            Backend.Answers[lookup] = "[{\"Id\":1,\"Name\":\"North_Zone\"}]";
        // The payout pages test expects this name rendered as "Retail Shop".
        Backend.Answers["GetRequesterClasses"] = "[{\"Id\":2,\"Name\":\"Retail_Shop\"}]";
        // Test-only controller on BaseController, for the validation-error path.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureServices(s =>
            s.AddControllersWithViews().AddApplicationPart(typeof(ValidationProbeController).Assembly)));
        return Task.CompletedTask;
    }

    /// <summary>
    /// The portal host is disposed before the fake backend it calls.
    /// </summary>
    public async Task DisposeAsync()
    {
        await Factory.DisposeAsync();
        await Backend.DisposeAsync();
    }
}

/// <summary>
/// Its only action always adds a validation error and then returns a JSON result. The last test of
/// the class checks how BaseController turns that error into a response: a full error page for a
/// normal request and a 400 for an XMLHttpRequest. It is found at /ValidationProbe/Index because
/// the fixture adds this assembly as an application part.
/// </summary>
public class ValidationProbeController : BaseController
{
    public ValidationProbeController(IHostingEnvironment environment) : base(environment) { }

    public ActionResult Index()
    {
        // The test asserts only on this message, never on the Saved object returned below.
        AddValidationError("Dealer code is required");
        return Json(new { Saved = true });
    }
}

public partial class PortalTests : IClassFixture<PortalFixture>
{
    private readonly PortalFixture fx;
    private readonly HttpClient client;

    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets a fresh client from the
    /// shared factory while still sharing the backend.
    /// </summary>
    public PortalTests(PortalFixture fixture)
    {
        fx = fixture;
        client = fx.Factory.CreateClient();
    }

    /// <summary>
    /// Serializes with Newtonsoft as a UTF-8 application/json body, the form every POST helper
    /// below sends.
    /// </summary>
    private static StringContent Json(object body) => new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    /// <summary>
    /// Fails with the URL and response text when the status is not a success. An empty body returns
    /// null instead of reaching JToken.Parse, which throws on empty input.
    /// </summary>
    private async Task<JToken> Post(string url, object body)
    {
        var response = await client.PostAsync(url, Json(body));
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, url + ": " + text);
        return text.Length == 0 ? null : JToken.Parse(text);
    }

    /// <summary>
    /// Each URL is paired with text only that page renders. Every page must also carry the layout's
    /// menu entry and site.js.
    /// </summary>
    [Theory]
    [InlineData("/", "Registration guideline")]
    [InlineData("/Commission/CommissionList", "North_Zone")]
    [InlineData("/Commission/PendingCommissionList", "jqTableCommissionCycle")]
    [InlineData("/Commission/CommissionSummaryPopup", "CommissionSummaryPopup2")]
    [InlineData("/CommissionPayout/Index", "Retail Shop")]
    [InlineData("/CommissionPayout/CommissionResubmissionPayout", "Retail Shop")]
    [InlineData("/Redeem/Index", "RejectRedemptionRequest")]
    [InlineData("/Refresh/Index", "MasterRequestList")]
    public async Task EachPageRendersWithItsMenuAndBackendLookups(string url, string expected)
    {
        var html = await client.GetStringAsync(url);
        Assert.Contains(expected, html);
        Assert.Contains("Failed payouts</span>", html);
        Assert.Contains("/js/site.js", html);
    }

    [Fact]
    public async Task EveryScriptAndStyleThePendingPageLoadsIsServed()
    {
        var html = await client.GetStringAsync("/Commission/PendingCommissionList");
        // Captures the path of each src or href attribute that starts with /js/, /lib/ or /css/.
        // For example, src="/lib/jquery.jqgrid.min.js" yields "/lib/jquery.jqgrid.min.js". Any
        // other path is not requested.
        var urls = Regex.Matches(html, "(?:src|href)=\"(/(?:js|lib|css)/[^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
        Assert.Contains("/lib/jquery.jqgrid.min.js", urls);
        Assert.Contains("/js/jquery.validate.unobtrusive.js", urls);
        foreach (var url in urls)
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(url)).StatusCode);
    }

    [Fact]
    public async Task CycleSearchSendsTheFiltersAndReturnsTheBackendRows()
    {
        fx.Backend.Answers["GetCommissionCycles"] = "[{\"Name\":\"Weekly cycle\",\"NumberOfSchemata\":2}]";
        // The dates go in day/month/year form and must reach the backend unchanged. The space in
        // "D 1" checks that the dealer code is URL-encoded.
        var rows = await Post("/Commission/GetCommissionList", new { dateFrom = "01/02/2024", dateTo = "29/02/2024", approvalStatus = 1, dealerCode = "D 1" });
        Assert.Equal("Weekly cycle", (string)rows[0]["Name"]);
        var call = fx.Backend.Last("GetCommissionCycles");
        Assert.Equal("GET", call.Method);
        Assert.Contains("dateFrom=01/02/2024&dateTo=29/02/2024&approvalStatus=1", call.Query);
        // "D 1" becomes "D%201" in the query the backend received.
        Assert.Contains("dealerCode=D%201", call.Query);
    }

    [Fact]
    public async Task PendingCommissionsAreTheDealersPendingCycles()
    {
        fx.Backend.Answers["GetPendingCommissionCycles"] = "[{\"Name\":\"Monthly cycle\"}]";
        var rows = await Post("/Commission/GetPendingCommissions", new { dealerCode = "D1" });
        Assert.Equal("Monthly cycle", (string)rows[0]["Name"]);
        Assert.Equal("?dealerCode=D1", fx.Backend.Last("GetPendingCommissionCycles").Query);
    }

    [Fact]
    public async Task CycleSchemataComeFromTheBackend()
    {
        fx.Backend.Answers["GetAllSchemasPerCommissionCycle"] = "[{\"SchemaId\":2,\"Name\":\"Activation\",\"BasedOn\":\"Activation\"}]";
        // The posted schemaIdFilter reaches the backend as distributionChannelId.
        // includeNonAchived is not posted and arrives as False.
        var rows = await Post("/Commission/GetCommissionCycleSchemata", new { commissionCycleId = 11, schemaIdFilter = 3, dealerCode = "D1" });
        Assert.Equal("Activation", (string)rows[0]["BasedOn"]);
        Assert.Equal("?commissionCycleId=11&distributionChannelId=3&dealerCode=D1&includeNonAchived=False", fx.Backend.Last("GetAllSchemasPerCommissionCycle").Query);
    }

    [Fact]
    public async Task SummaryGridGetsTheColumnsAndOneColumnValueRowPerDealer()
    {
        // The column names decide the summary's width: three names here produce columnsCount=3 in
        // the summary query checked below.
        fx.Backend.Answers["GetCommissionSummaryColumns"] = "{\"Name\":[\"Code\",\"Status\",\"BonusTotal\"]}";
        fx.Backend.Answers["GetCommissionSummary"] = "[{\"Name\":\"Bonus\",\"EvaluationResults\":[{\"Dealer\":\"D1\",\"StatusID\":7,\"Amount\":2},{\"Dealer\":\"D1\",\"StatusID\":7,\"Amount\":3}]}]";
        var columns = await Post("/Commission/GetCommissionSummaryColumns", new { schemaId = 2 });
        Assert.Equal(3, columns["Name"].Count());
        var rows = await Post("/Commission/GetCommissionSummary", new { schemaId = 2, commissionCycleTransactionId = 7, dealerCode = "" });
        // The two results of D1, with amounts 2 and 3, fold into one row. The row holds the total
        // 2 + 3 = 5 written with three decimals, and status 7 shown as Approved.
        Assert.Equal("Code:D1,Status:Approved,BonusTotal:5.000", (string)rows[0]);
        Assert.Contains("columnsCount=3&commissionCycleTransactionId=7", fx.Backend.Last("GetCommissionSummary").Query);
    }

    [Fact]
    public async Task SummaryPopupAndSimPackShowTheElementsOfTheSims()
    {
        var sims = "[{\"MSISDN\":\"96891234567\",\"ElementAmounts\":{\"Bonus\":{\"Amount\":2.5}}}]";
        fx.Backend.Answers["GetCommissionData"] = "[{\"code\":\"D1\",\"msisdn\":\"96891234567\",\"commissionAmount\":\"2.500\"}]";
        fx.Backend.Answers["GetCommissionSimsPack"] = sims;
        // The backend's lowercase keys (code, msisdn, commissionAmount) come back under results as
        // CommissionAmount and MSISDN. The transaction id travels as commissionCycle, and the
        // dealer as "dealer" here but as "dealerCode" for the SIM pack.
        var popup = await Post("/Commission/CommissionSummaryPopup2", new { commissionCycleTransactionId = 7, schemaId = 2, dealer = "D1" });
        Assert.Equal("2.500", (string)popup["results"][0]["CommissionAmount"]);
        Assert.Equal("96891234567", (string)popup["results"][0]["MSISDN"]);
        Assert.Equal("?commissionCycle=7&schemaId=2&dealer=D1", fx.Backend.Last("GetCommissionData").Query);
        var pack = await Post("/Commission/GetCommissionSimsPack", new { commissionCycleTransactionId = 7, schemaId = 2, dealerCode = "D1" });
        // GridHeaders are the element names found in ElementAmounts, here the single "Bonus".
        Assert.Equal("Bonus", (string)pack["GridHeaders"][0]);
        Assert.Equal(2.5, (double)pack["List"][0]["ElementAmounts"]["Bonus"]["Amount"]);
        Assert.Equal("?commissionCycle=7&schemaId=2&dealerCode=D1", fx.Backend.Last("GetCommissionSimsPack").Query);
    }

    [Theory]
    [InlineData("ApproveCommissionTransaction", "?commissionTransactionId=7&approvedBy=Test&includeNonAchived=True")]
    [InlineData("RejectCommissionTransaction", "?commissionTransactionId=7")]
    [InlineData("SuspendCommissionTransaction", "?commissionTransactionId=7")]
    [InlineData("ApproveCycleTransactionSchema", "?commissionTransactionId=7&schemaId=2&approvedBy=Test&includeNonAchived=True")]
    [InlineData("RejectCycleTransactionSchema", "?commissionTransactionId=7&schemaId=2")]
    [InlineData("SuspendCycleTransactionSchema", "?commissionTransactionId=7&schemaId=2")]
    public async Task StatusChangesOfACycleAndItsSchemasArePostedToTheBackend(string action, string query)
    {
        // The backend answers each with one ResponseResult.
        fx.Backend.Answers[action] = "{}";
        // Every action receives the same body. The query strings in the data show the cycle-level
        // actions drop schemaId, and only the approvals add approvedBy and includeNonAchived.
        await Post("/Commission/" + action, new { commissionTransactionId = 7, schemaId = 2, includeNonAchived = true });
        var call = fx.Backend.Last(action);
        Assert.Equal("POST", call.Method);
        Assert.Equal(query, call.Query);
    }

    [Fact]
    public async Task DealersEvaluationResultsAreApprovedAndRejectedWithTheirCodes()
    {
        fx.Backend.Answers["ChangeEvaluationResultStatus"] = "true";
        var approved = await Post("/Commission/ApproveEvaluationResults", new { cycleTransactionID = 7, schemaID = 2, dealerCodes = new[] { "D1", "D2" } });
        // The answer holds one row per posted dealer code, in order. Each row's IsSuccess is the
        // backend's bare boolean, true here and false for the rejection below.
        Assert.Equal(new[] { "D1", "D2" }, approved.Select(r => (string)r["Dealer"]));
        Assert.True((bool)approved[0]["IsSuccess"]);
        var call = fx.Backend.Last("ChangeEvaluationResultStatus");
        Assert.Equal("?cycleTransactionID=7&schemaID=2&status=4&changedBy=Test", call.Query);
        // The dealer codes are sent as a JSON array in the body, not in the query.
        Assert.Equal("[\"D1\",\"D2\"]", call.Body);
        fx.Backend.Answers["ChangeEvaluationResultStatus"] = "false";
        var rejected = await Post("/Commission/RejectEvaluationResults", new { cycleTransactionID = 7, schemaID = 2, dealerCodes = new[] { "D1" } });
        Assert.False((bool)rejected[0]["IsSuccess"]);
        Assert.Contains("status=5", fx.Backend.Last("ChangeEvaluationResultStatus").Query); // StatusEnum.Rejected
    }

    [Fact]
    public async Task EligibilityIsCheckedForTheCycleTransactionAndStatus()
    {
        fx.Backend.Answers["CheckCycleEligiblility"] = "true";
        // The backend's bare true is passed through as a JSON boolean. The posted
        // cycleTransactionId arrives as cycleTransactionID.
        Assert.True((bool)await Post("/Commission/CheckCycleEligiblility", new { cycleTransactionId = 7, statusId = 4 }));
        Assert.Equal("?cycleTransactionID=7&statusId=4", fx.Backend.Last("CheckCycleEligiblility").Query);
    }

    [Fact]
    public async Task EarningsDetailsAreTheDealersEarnings()
    {
        fx.Backend.Answers["GetCommissionEarningsDetails"] = "[{\"DealerCode\":\"D1\",\"CommissionAmount\":12.5}]";
        var rows = await Post("/Commission/GetCommissionEarningsDetails", new { schemaId = 2, commissionCycleTransactionId = 7, dealerCode = "D1" });
        Assert.Equal(12.5, (double)rows[0]["CommissionAmount"]);
    }

    /// <summary>
    /// Download takes no parameters, so it must return the file of the export just posted.
    /// Comparing its bytes with the export's own reply checks that. NPOI then reads the bytes as an
    /// xlsx workbook.
    /// </summary>
    private async Task<XSSFWorkbook> ExportAndDownload(string controller, string action, object body)
    {
        var export = await client.PostAsync($"/{controller}/{action}", Json(body));
        Assert.True(export.IsSuccessStatusCode, await export.Content.ReadAsStringAsync());
        var bytes = await client.GetByteArrayAsync($"/{controller}/Download");
        Assert.Equal(await export.Content.ReadAsByteArrayAsync(), bytes);
        return new XSSFWorkbook(new MemoryStream(bytes));
    }

    [Fact]
    public async Task CycleExportWritesTheBackendRowsToTheDownloadedWorkbook()
    {
        fx.Backend.Answers["GetCommissionCycles"] = "[{\"Name\":\"Weekly cycle\",\"CommissionSchemas\":[]},{\"Name\":\"Monthly cycle\"}]";
        var sheet = (await ExportAndDownload("Commission", "ExportCommissionCycles", new { dateFrom = "01/02/2024", dateTo = "29/02/2024" })).GetSheetAt(0);
        // The Name column is located by its header text, so the test does not depend on column
        // order.
        var nameColumn = sheet.GetRow(0).Cells.First(c => c.StringCellValue == "Name").ColumnIndex;
        // The first row carries a nested list and the second does not. No header or cell may name
        // that list or hold a "System." type name, which is what ToString of a list object gives.
        Assert.DoesNotContain(sheet.GetRow(0).Cells.Concat(sheet.GetRow(1).Cells), c => c.ToString().Contains("CommissionSchemas") || c.ToString().StartsWith("System."));
        Assert.Equal(new[] { "Weekly cycle", "Monthly cycle" }, new[] { 1, 2 }.Select(i => sheet.GetRow(i).GetCell(nameColumn).StringCellValue));
        Assert.Contains("dateFrom=01/02/2024&dateTo=29/02/2024", fx.Backend.Last("GetCommissionCycles").Query);
    }

    [Fact]
    public async Task SchemaExportHasNoColumnOfTheSummaryList()
    {
        fx.Backend.Answers["GetAllSchemasPerCommissionCycle"] = "[{\"Name\":\"Activation\",\"Summaries\":[]}]";
        var sheet = (await ExportAndDownload("Commission", "ExportSchemas", new { commissionCycleId = 11 })).GetSheetAt(0);
        // Only the plain Name value has to appear in the data row.
        Assert.Contains(sheet.GetRow(1).Cells, c => c.ToString() == "Activation");
        Assert.DoesNotContain(sheet.GetRow(0).Cells.Concat(sheet.GetRow(1).Cells), c => c.ToString().Contains("Summaries") || c.ToString().StartsWith("System."));
    }

    [Fact]
    public async Task ExecutionSummaryExportHasTheColumnsAndValuesOfTheSummary()
    {
        fx.Backend.Answers["GetCommissionSummaryColumns"] = "{\"Name\":[\"Code\",\"Status\",\"BonusTotal\"]}";
        fx.Backend.Answers["GetCommissionSummary"] = "[{\"Name\":\"Bonus\",\"EvaluationResults\":[{\"Dealer\":\"D1\",\"StatusID\":7,\"Amount\":2},{\"Dealer\":\"D1\",\"StatusID\":7,\"Amount\":3}]}]";
        var sheet = (await ExportAndDownload("Commission", "ExportCommissionExecutionSummary", new { schemaId = 2, commissionCycleTransactionId = 7 })).GetSheetAt(0);
        // The header is the column list from GetCommissionSummaryColumns, in order.
        Assert.Equal(new[] { "Code", "Status", "BonusTotal" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
        Assert.Equal("D1", sheet.GetRow(1).GetCell(0).StringCellValue);
        // Unlike the grid's "5.000" text, the export writes the total 2 + 3 as the number 5.
        Assert.Equal(5, sheet.GetRow(1).GetCell(2).NumericCellValue);
    }

    [Fact]
    public async Task SimPackExportHasAColumnPerElementOfAnyRowAndARowLackingOneKeepsItsColumns()
    {
        // The first SIM has only Extra, while the second has Bonus and Extra, so the header must
        // hold a column for each element seen in any row.
        fx.Backend.Answers["GetCommissionSimsPack"] = "[{\"MSISDN\":\"96891234568\",\"ElementAmounts\":{\"Extra\":{\"Amount\":4,\"Order\":2}}}," +
            "{\"MSISDN\":\"96891234567\",\"ElementAmounts\":{\"Bonus\":{\"Amount\":2.5,\"Order\":1},\"Extra\":{\"Amount\":1,\"Order\":2}}}]";
        var sheet = (await ExportAndDownload("Commission", "ExportCommissionSimsPack", new { commissionCycleTransactionId = 7, schemaId = 2, dealerCode = "D1" })).GetSheetAt(0);
        var header = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
        Assert.Contains("MSISDN", header);
        Assert.Equal(2.5, sheet.GetRow(2).GetCell(header.IndexOf("Bonus")).NumericCellValue);
        // Row 1 is the first SIM, which has no Bonus, so its Bonus cell is never created and stays
        // null; the other columns stay where the header puts them.
        Assert.Null(sheet.GetRow(1).GetCell(header.IndexOf("Bonus")));
        Assert.Equal(4, sheet.GetRow(1).GetCell(header.IndexOf("Extra")).NumericCellValue);
        // The MSISDN is written as a numeric cell, not as text.
        Assert.Equal(96891234568, sheet.GetRow(1).GetCell(header.IndexOf("MSISDN")).NumericCellValue);
    }

    [Fact]
    public async Task PayoutReportAndItsExportAreTheBackendPayouts()
    {
        // the host's report row (the services' GetPayoutCommissions fills these fields)
        fx.Backend.Answers["GetPayoutCommissions"] = "[{\"DealerCode\":\"D1\",\"AreaName\":\"North\",\"CycleDate\":\"2024-02-01\",\"CalculatedAmount\":45.5,\"PayoutAmount\":40.0,\"PayoutPayoutStatus\":\"Paid\"}]";
        // The same filter object goes to the report and to its export. The query check starts at
        // dealer and leaves out how dateFrom is passed.
        var filter = new { dateFrom = "01/02/2024", dealer = "D1", paymentStatus = 2, requesterId = 2, cycleFrequencyId = 3 };
        var rows = await Post("/CommissionPayout/PayoutCommissionReport", filter);
        Assert.Equal("D1", (string)rows[0]["DealerCode"]);
        Assert.Contains("dealer=D1&paymentStatus=2&requesterId=2&cycleFrequencyId=3", fx.Backend.Last("GetPayoutCommissions").Query);
        var sheet = (await ExportAndDownload("CommissionPayout", "ExportCommissionCycles", filter)).GetSheetAt(0);
        // Maps each header text to the data row's cell text, with null for a missing cell.
        // ToDictionary would throw if two headers had the same text.
        var cells = Enumerable.Range(0, sheet.GetRow(0).LastCellNum).ToDictionary(i => sheet.GetRow(0).GetCell(i).StringCellValue, i => sheet.GetRow(1).GetCell(i)?.ToString());
        // The export renames fields: DealerCode becomes Dealer, AreaName becomes Area,
        // CalculatedAmount becomes Total Gross Amount, PayoutAmount becomes Amount and
        // PayoutPayoutStatus becomes Status. 40.0 reads as "40" because it is a numeric cell.
        Assert.Equal(("D1", "North", "2024-02-01", "45.5", "40", "Paid"), (cells["Dealer"], cells["Area"], cells["Cycle Date"], cells["Total Gross Amount"], cells["Amount"], cells["Status"]));
    }

    [Fact]
    public async Task FailedPayoutsAreListedExportedAndResubmitted()
    {
        fx.Backend.Answers["GetFailedPayoutCommissions"] = "[{\"DealerCode\":\"D9\",\"Commission\":15.0,\"Message\":\"Invalid account\"}]";
        var rows = await Post("/CommissionPayout/GetFailedPayoutCommissions", new { dealer = "D9", requesterId = 2 });
        Assert.Equal("Invalid account", (string)rows[0]["Message"]);
        // The first column of the failed-payout export holds the dealer code.
        var sheet = (await ExportAndDownload("CommissionPayout", "ExportFailedPayoutCommissions", new { dealer = "D9" })).GetSheetAt(0);
        Assert.Equal("D9", sheet.GetRow(1).GetCell(0).StringCellValue);
        fx.Backend.Answers["ResubmitPayoutCommission"] = "{}";
        await Post("/CommissionPayout/ResubmitPayoutCommission", new { payoutTransactionID = 31 });
        Assert.Equal("?payoutTransactionID=31", fx.Backend.Last("ResubmitPayoutCommission").Query);
    }

    [Fact]
    public async Task PointRedemptionsAreListedApprovedAndRejected()
    {
        fx.Backend.Answers["GetRequestedToRedeemPointsList"] = "[{\"ID\":4,\"DealerCode\":\"D1\"}]";
        var pending = await Post("/Redeem/GetPendingRequests", new { });
        Assert.Equal(4, (int)pending[0]["ID"]);
        fx.Backend.Answers["SubmitPointRedemption"] = "true";
        // The approval posts the request list as a JSON body to SubmitPointRedemption, with
        // agent=T in the query. The answer's rows use lowercase isSuccess.
        var approved = await Post("/Redeem/ApproveRedemptionRequest", new { reqIDs = new[] { 4 }, product = "Voucher", refId = "R1" });
        Assert.True((bool)approved[0]["isSuccess"]);
        var call = fx.Backend.Last("SubmitPointRedemption");
        Assert.Equal(("POST", "?agent=T"), (call.Method, call.Query));
        Assert.True((bool)JArray.Parse(call.Body)[0]["IsApproved"]);
        // Rejection goes to the same backend action, with the reason and IsApproved false in each
        // item.
        await Post("/Redeem/RejectRedemptionRequest", new { reqIDs = new[] { 4 }, reason = "Duplicate" });
        var rejected = JArray.Parse(fx.Backend.Last("SubmitPointRedemption").Body);
        Assert.Equal(("Duplicate", false), ((string)rejected[0]["Reason"], (bool)rejected[0]["IsApproved"]));
    }

    [Fact]
    public async Task HomeServesTheGuidelineAndTransfersToAnAction()
    {
        var guideline = await client.GetAsync("/Home/Download?fileName=guide.pdf");
        Assert.Equal("application/pdf", guideline.Content.Headers.ContentType.MediaType);
        // The body must begin with the "%PDF" marker, not an HTML error page.
        Assert.StartsWith("%PDF", await guideline.Content.ReadAsStringAsync());
        // Redirects are not followed, so the Location header can be read as sent.
        var noRedirect = fx.Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var transfer = await noRedirect.PostAsync("/Home/TempActionRedirection", new FormUrlEncodedContent(new Dictionary<string, string> { ["ActionUrl"] = "/Redeem/Index" }));
        Assert.Equal("/Redeem/Index", transfer.Headers.Location.OriginalString);
    }

    [Fact]
    public async Task RefreshListFiltersSortsAndPagesTheStandInsMasterRequests()
    {
        // A worked case: the keyword, February range and isSchedule=false keep only IDs 1 and 2.
        // ID 3 is scheduled, ID 4 falls in March and ID 5 has no "Refresh". Sorted by Name
        // descending, the order is Refresh North then Refresh Capital. With one row per page that
        // makes 2 pages, and page 2 is Refresh Capital. The uppercase keyword matching "Refresh"
        // shows the search ignores case.
        var page = JToken.Parse(await client.GetStringAsync("/Refresh/MasterRequestList?page=2&rows=1&searchKeyword=REFRESH&fromDate=2024-02-01&toDate=2024-02-28&isSchedule=false&sortColumn=Name&ascending=false"));
        Assert.Equal((2, 2, 2), ((int)page["page"], (int)page["records"], (int)page["total"]));
        Assert.Equal("Refresh Capital", (string)page["rows"].Single()["Name"]);
        // Only ID 3 is scheduled, so isSchedule=true with no other filter returns it alone.
        page = JToken.Parse(await client.GetStringAsync("/Refresh/MasterRequestList?page=1&rows=10&isSchedule=true"));
        Assert.Equal(3, (int)page["rows"].Single()["ID"]);
    }

    [Theory]
    [InlineData("/CommissionPayout/Index")]
    [InlineData("/CommissionPayout/CommissionResubmissionPayout")]
    public async Task PayoutPagesSendTheBackendsAllAreaZero(string url)
    {
        // Both payout pages must start their area list with an "All" option of value 0.
        Assert.Contains("<select id=\"area\"><option value=\"0\">All</option>", await client.GetStringAsync(url));
    }

    [Fact]
    public async Task AnUnreachableBackendGivesAServerErrorNotAPage()
    {
        // The portal must pick this URL up while running, since the host is already built. The
        // port is one the fake backend does not listen on. xUnit runs the tests of a class one at
        // a time, and the finally block restores the URL for the tests after this one.
        Environment.SetEnvironmentVariable("BackendAPIs_ServiceHost_URL", "http://127.0.0.1:5199/api/v1/");
        try
        {
            // A page and an AJAX endpoint must each answer 500, not render or return data.
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync("/Commission/CommissionList")).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.PostAsync("/Commission/GetPendingCommissions", Json(new { dealerCode = "D1" }))).StatusCode);
        }
        finally
        {
            Environment.SetEnvironmentVariable("BackendAPIs_ServiceHost_URL", PortalFixture.BackendRoot + "/api/v1/");
        }
    }

    [Fact]
    public async Task ValidationErrorsShowTheErrorPageOrFailTheAjaxCall()
    {
        // A normal request gets the error text inside the full layout, menu included.
        var page = await client.GetStringAsync("/ValidationProbe/Index");
        Assert.Contains("Dealer code is required", page);
        Assert.Contains("Failed payouts</span>", page);
        // The X-Requested-With header marks the request as AJAX, which must turn the same error
        // into a 400 carrying the message.
        var ajax = new HttpRequestMessage(HttpMethod.Get, "/ValidationProbe/Index");
        ajax.Headers.Add("X-Requested-With", "XMLHttpRequest");
        var response = await client.SendAsync(ajax);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("Dealer code is required", await response.Content.ReadAsStringAsync());
    }
}
