// The dealer portal (its built program, started as the README starts it) against the started host: actions whose result is
// what the host stores, over the SalesPoint stand-in. The portal is built with the solution (artifacts/<slot>/bin/EVBERO.CommissionEngine.UI.Web).
using System.Diagnostics;
using System.Text.Json.Nodes;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace EVBERO.Services.Tests
{
    /// <summary>The portal on 5187, started on first use against the services fixture's host.</summary>
    public sealed class PortalProcess : IAsyncLifetime
    {
        /// <summary>
        /// This fixed loopback address is also handed to the process as its Urls, so the client and
        /// the portal agree.
        /// </summary>
        public HttpClient Client { get; } = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5187") };
        /// <summary>
        /// This stays null until Start runs. It is shared by all tests of the class through
        /// IClassFixture.
        /// </summary>
        Process portal;

        /// <summary>
        /// Each test calls Start with the host fixture, and only the first call launches the
        /// portal.
        /// </summary>
        public async Task Start(ServicesFixture fx)
        {
            if (portal != null) return;
            // The trailing separator is trimmed so that GetFileName returns the last folder and
            // not "". For example, tests in X/T/S look for
            // X/EVBERO.CommissionEngine.UI.Web/S/EVBERO.CommissionEngine.UI.Web.dll.
            string testDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string dll = Path.Combine(testDir, "..", "..", "EVBERO.CommissionEngine.UI.Web", Path.GetFileName(testDir), "EVBERO.CommissionEngine.UI.Web.dll");
            // If the portal is not built, the test fails with the expected path.
            Assert.True(File.Exists(dll), "build the portal first: " + dll);
            // The working directory is the portal's project folder, not the folder holding the
            // dll.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = ServicesFixture.ProjectFolder("EVBERO.CommissionEngine.UI.Web"), RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(dll);
            // Environment variables enter the portal's configuration. They set its listening URL,
            // the host API base with a trailing "/api/v1/", the API key, and a fresh export folder
            // per process.
            start.Environment["Urls"] = Client.BaseAddress.ToString();
            start.Environment["BackendAPIs_ServiceHost_URL"] = fx.BaseUrl + "/api/v1/";
            start.Environment["ApiKey"] = ServicesFixture.ApiKey;
            start.Environment["ExportTempFolder"] = Path.Combine(Path.GetTempPath(), "ce_svc_portal_" + Guid.NewGuid().ToString("N")) + "/";
            portal = Process.Start(start);
            // Reading both redirected streams asynchronously keeps the child from blocking on a
            // full pipe. No handler is attached, so the output is discarded.
            portal.BeginOutputReadLine();
            portal.BeginErrorReadLine();
            // This is the readiness loop. HttpRequestException, such as a refused connection
            // before the portal listens, is ignored. The test fails if the process exits or 120
            // waits of 500 ms pass.
            for (int i = 0; ; i++)
            {
                Assert.False(portal.HasExited || i > 120, "The portal did not start");
                try { if ((await Client.GetAsync("/Refresh/MasterRequestList")).IsSuccessStatusCode) break; }
                catch (HttpRequestException) { }
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// Nothing starts here, because launching needs the host fixture that Start receives.
        /// </summary>
        public Task InitializeAsync() => Task.CompletedTask;

        public Task DisposeAsync()
        {
            // Kill(true) ends the whole process tree. The wait is capped at 10 seconds.
            if (portal != null && !portal.HasExited) { portal.Kill(true); portal.WaitForExit(10000); }
            return Task.CompletedTask;
        }
    }

    [Collection("services")]
    public class PortalOnHostTests : IClassFixture<PortalProcess>
    {
        /// <summary>
        /// This is the prefix of the host's backend endpoints, which are called directly to seed
        /// data.
        /// </summary>
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;
        readonly PortalProcess portal;

        public PortalOnHostTests(ServicesFixture fixture, PortalProcess process) { fx = fixture; portal = process; }

        /// <summary>
        /// The client is a parameter so that the same check serves both the host and the portal.
        /// The URL is put in the failure message.
        /// </summary>
        async Task<string> Ok(HttpClient client, string url, object body)
        {
            var response = await client.PostAsync(url, body == null ? null : new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, url + ": " + text);
            return text;
        }

        [Fact]
        public async Task Dealer_reject_from_the_pending_page_leaves_the_results_rejected()
        {
            await portal.Start(fx);
            // The postpaid record RJ-1 for R2000 is stored directly on the host.
            await Ok(fx.Client, Api + "AddPostpaidHistoryData", new[] { new { OrderId = "RJ-1", MSISDN = "96890000021", AccountId = "A21", UserId = "R2000", PlanName = "Max", PlanCode = "M1", PlanPrice = "60", DateTime = DateTime.Today.ToString("yyyy-MM-dd") } });
            const long infoType = (long)ActivityTypeEnums.Postpaid;
            // The capture is given the Postpaid type, which the seeded cycle reads.
            await fx.Scalar($"update \"CommissionInfoCapture\" set \"CommissionInfoTypesRef\" = {infoType} where \"RecordId\" = 'RJ-1'");
            var cycle = await fx.SeedOnDemandCycle(infoType, "portal reject");
            try
            {
                // The cycle is made Scheduled in the database before NotifyActivationScheduled is
                // called for it.
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled} where \"ID\" = {cycle.ID}");
                await Ok(fx.Client, $"/api/v1/Commission/NotifyActivationScheduled?cycleid={cycle.ID}", null);
                // The cycle has one transaction and, under it, one cycle-transaction schema row.
                var ct = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransaction\" where \"CycleID\" = {cycle.ID}"));
                var cts = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransactionSchema\" where \"CycleTransactionID\" = {ct}"));

                // The portal receives the cycle transaction and the cycle-transaction schema id as
                // schemaID, not the schema's own id. The answer's flag is read as IsSuccess.
                var answer = JArray.Parse(await Ok(portal.Client, "/Commission/RejectEvaluationResults", new { cycleTransactionID = ct, schemaID = cts, dealerCodes = new[] { "R2000" } }));
                Assert.True((bool)answer.Single()["IsSuccess"], answer.ToString());
                // Assert.Equal compares boxed values, so the expected value is cast to long to
                // match what Scalar returns.
                Assert.Equal((long)StatusEnum.Rejected, await fx.Scalar("select \"StatusID\" from \"EvaluationResult\" where \"TransactionId\" = 'RJ-1'"));
            }
            finally
            {
                // The finally block runs even after a failed assertion, so the cycle and RJ-1
                // never reach other tests.
                await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}");
                // out of today's cycle lists, which other tests read (the cycle evaluated every postpaid capture), and out of later postpaid cycles
                await fx.Scalar($"delete from \"EvaluationResult\" where \"CycleID\" = {cycle.ID}; delete from \"CommissionInfoCapture\" where \"RecordId\" = 'RJ-1'");
            }
        }

        [Fact]
        public async Task Refused_payout_made_today_is_found_and_exported_with_the_pages_defaults_and_resubmitted()
        {
            await portal.Start(fx);
            // The upgrade record RF-1 for R4000 is stored on the host.
            await Ok(fx.Client, Api + "AddUpgradeHistoryData", new[] { new { TransactionId = "RF-1", MSISDN = "96890000031", AccountId = "A31", NewPlanPrice = "40", DateTime = DateTime.Today.ToString("yyyy-MM-dd"), UserId = "R4000" } });
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.Upgrade, "refused payout");
            try
            {
                // ProcessOndemand takes the record ids. The resulting evaluation row links to a
                // payout transaction, whose id is read next.
                await Ok(fx.Client, Api + "ProcessOndemand", new[] { "RF-1" });
                var payoutId = Convert.ToInt64(await fx.Scalar("select \"PayoutTransactionID\" from \"EvaluationResult\" where \"TransactionId\" = 'RF-1'"));
                // the failed-payout page's search with its defaults ("All", no dealer) and today as its "to" date
                var filter = new { dateTo = DateTime.Today.ToString("dd/MM/yyyy"), dealer = "", distributor = "", area = "0", regionID = 0, segmentId = 0, requesterId = 0 };
                // Other refused payouts may be listed, so the row is picked by this payout's id.
                var row = JArray.Parse(await Ok(portal.Client, "/CommissionPayout/GetFailedPayoutCommissions", filter)).Single(f => (long)f["PayoutTransactionID"] == payoutId);
                Assert.Equal(ServicesFixture.RefusalReason, (string)row["Message"]);
                // with an area, the distributor criterion keeps that distributor's dealers; R2000 is nobody's distributor
                var found = new List<bool>();
                // A with-expression copies the anonymous filter, changing only the distributor and
                // the area. D1000 is expected to keep the payout and R2000 to drop it.
                foreach (var distributor in new[] { "D1000", "R2000" })
                    found.Add(JArray.Parse(await Ok(portal.Client, "/CommissionPayout/GetFailedPayoutCommissions", filter with { distributor = distributor, area = "South" }))
                        .Any(f => (long)f["PayoutTransactionID"] == payoutId));
                Assert.Equal(new[] { true, false }, found);
                // The export takes the same default filter and returns an xlsx workbook, which
                // NPOI reads from the first sheet.
                var response = await portal.Client.PostAsync("/CommissionPayout/ExportFailedPayoutCommissions", new StringContent(JsonConvert.SerializeObject(filter), System.Text.Encoding.UTF8, "application/json"));
                var sheet = new XSSFWorkbook(await response.Content.ReadAsStreamAsync()).GetSheetAt(0);
                var header = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
                // Every header cell must carry a name, because columns are found by name below.
                Assert.DoesNotContain("", header);
                // LastRowNum is zero-based, so Range(1, LastRowNum) covers every data row. Single
                // needs exactly one row with the refusal reason, which the back-dating in finally
                // keeps true on later runs.
                var line = Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).Single(r => r.GetCell(header.IndexOf("Release Reason")).StringCellValue == ServicesFixture.RefusalReason);
                // The dealer and amount in the sheet must match the row on the page. Commission is
                // cast to double because numeric cells are doubles.
                Assert.Equal(("R4000", (double)row["Commission"]), (line.GetCell(header.IndexOf("Dealer")).StringCellValue, line.GetCell(header.IndexOf("Amount")).NumericCellValue));

                await Ok(portal.Client, "/CommissionPayout/ResubmitPayoutCommission", new { payoutTransactionID = payoutId });
                // Resubmitting moves the payout back to payment in progress.
                Assert.Equal((int)PaymentStatusEnum.Payment_In_progress, await fx.Scalar($"select \"PaymentStatusId\" from \"PayoutTransaction\" where \"ID\" = {payoutId}"));
            }
            finally
            {
                // The cycle is disabled and its results are moved 40 days back, so later searches
                // with today as the "to" date no longer find this payout.
                await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}");
                await fx.Scalar($"update \"EvaluationResult\" set \"CreationDate\" = \"CreationDate\" - interval '40 days' where \"CycleID\" = {cycle.ID}");
            }
        }
    }
}
