// The backend API's jobs (CommissionBackEndController over CommissionServiesBackEndAPI) through HTTP on the started host.
using System.Net.Http.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// The class joins the xUnit collection named "services": its tests share that collection's
    /// ServicesFixture and do not run in parallel with other classes in the same collection.
    /// </summary>
    [Collection("services")]
    public class BackendJobsTests
    {
        /// <summary>
        /// Every action name that Post and Get receive is appended to this prefix, so callers pass
        /// only the action name and its query string.
        /// </summary>
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;
        /// <summary>
        /// xUnit builds a new instance for each test, so the guard and cycleId are static and
        /// shared by every test in the class; this lets PaidScenario run its work once.
        /// </summary>
        static readonly SemaphoreSlim once = new(1, 1);
        /// <summary>
        /// Zero means the scenario has not finished yet. Once it is set, the tests use it in SQL to
        /// reach the cycle's transactions and schema.
        /// </summary>
        static long cycleId;

        public BackendJobsTests(ServicesFixture fixture) { fx = fixture; }

        /// <summary>The host answers camel-case names: read them in the contracts' own (Pascal) case.</summary>
        static JToken Json(string text) => Pascal(JToken.Parse(text));
        /// <summary>
        /// Rebuilds the token recursively and upper-cases only the first character of each property
        /// name. For example, "isSuccess" becomes "IsSuccess" and "cycleTransactionId" becomes
        /// "CycleTransactionId". An empty name is kept as it is, because indexing its first
        /// character would throw. Values that are neither objects nor arrays are deep-cloned into
        /// the new tree.
        /// </summary>
        static JToken Pascal(JToken t) => t switch
        {
            JObject o => new JObject(o.Properties().Select(p => new JProperty(p.Name.Length > 0 ? char.ToUpperInvariant(p.Name[0]) + p.Name[1..] : p.Name, Pascal(p.Value)))),
            JArray a => new JArray(a.Select(Pascal)),
            _ => t.DeepClone()
        };

        /// <summary>
        /// Returns the response without checking its status, so tests can assert on refusals. A
        /// null body is serialized by Newtonsoft as the JSON text "null" and sent with a JSON
        /// content type.
        /// </summary>
        async Task<HttpResponseMessage> Post(string action, object body) =>
            await fx.Client.PostAsync(Api + action, new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json"));

        async Task<JToken> Get(string actionAndQuery)
        {
            var response = await fx.Client.GetAsync(Api + actionAndQuery);
            var text = await response.Content.ReadAsStringAsync();
            // Only successful responses are parsed, and the body text becomes the assertion
            // message on failure.
            Assert.True(response.IsSuccessStatusCode, text);
            return Json(text);
        }

        /// <summary>Captures two prepaid records of dealer R2000 (50 and 3), seeds the on-demand cycle and runs ProcessOndemand once.</summary>
        async Task PaidScenario()
        {
            // Tests that call this at the same time wait here, so only the first one captures and
            // seeds; the others see cycleId set and return.
            await once.WaitAsync();
            try
            {
                // cycleId is assigned only after seeding succeeds. If any step before that throws,
                // it stays zero and the next test runs the whole scenario again.
                if (cycleId != 0) return;
                // Both rows belong to dealer R2000, carry their prices as strings and are dated
                // today, so the date-bounded browsing queries below find them.
                var capture = await Post("AddPrepaidHistoryData", new[]
                {
                    new { OrderId = "PRE-1", MSISDN = "96890000001", AccountId = "A1", UserId = "R2000", PlanName = "Plus", PlanCode = "P1", PlanPrice = "50", DateTime = DateTime.Today.ToString("yyyy-MM-dd"), SubscrNo = "S1" },
                    new { OrderId = "PRE-2", MSISDN = "96890000002", AccountId = "A2", UserId = "R2000", PlanName = "Lite", PlanCode = "L1", PlanPrice = "3", DateTime = DateTime.Today.ToString("yyyy-MM-dd"), SubscrNo = "S2" },
                });
                Assert.True(capture.IsSuccessStatusCode, await capture.Content.ReadAsStringAsync());
                // The info type is read back from the stored PRE-1 row, so the cycle is seeded on
                // the same type the capture assigned.
                var infoType = Convert.ToInt64(await fx.Scalar("select \"CommissionInfoTypesRef\" from \"CommissionInfoCapture\" where \"RecordId\" = 'PRE-1'"));
                cycleId = (await fx.SeedOnDemandCycle(infoType)).ID;
                var ondemand = await Post("ProcessOndemand", new[] { "PRE-1", "PRE-2" });
                string output;
                // The fixture's output buffer is copied under a lock on itself. The copy is added
                // to the failure message so a failing ProcessOndemand call shows the host's log.
                lock (fx.Output) output = fx.Output.ToString();
                Assert.True(ondemand.IsSuccessStatusCode, await ondemand.Content.ReadAsStringAsync() + output);
            }
            finally { once.Release(); }
        }

        [Fact]
        public async Task Capture_stores_the_posted_rows()
        {
            await PaidScenario();
            // count(*) comes back as a long, hence 2L: one row for each posted record.
            Assert.Equal(2L, await fx.Scalar("select count(*) from \"CommissionInfoCapture\" where \"RecordId\" in ('PRE-1','PRE-2') and \"DealerCode\" = 'R2000'"));
        }

        [Fact]
        public async Task OnDemand_calculation_writes_evaluations_by_the_rule_and_pays_them()
        {
            await PaidScenario();
            // the rule (Amount > 5, pays 10%) evaluates PRE-1 only
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"EvaluationResult\" where \"TransactionId\" in ('PRE-1','PRE-2')"));
            // 10% of PRE-1's 50 gives 5, compared to three decimal places.
            Assert.Equal(5.0, Convert.ToDouble(await fx.Scalar("select \"Amount\" from \"EvaluationResult\" where \"TransactionId\" = 'PRE-1'")), 3);
            // the payout is posted to SalesPoint and the statuses follow
            var refTrx = (string)await fx.Scalar("select \"RefTrxId\" from \"PayoutTransaction\" where \"DealerCode\" = 'R2000'");
            // The payout's reference id must appear in the text of the file at fx.SalesPointData.
            Assert.Contains(refTrx, File.ReadAllText(fx.SalesPointData));
            Assert.Equal(2, Convert.ToInt32(await fx.Scalar("select \"PaymentStatusId\" from \"PayoutTransaction\" where \"DealerCode\" = 'R2000'")));
            Assert.Equal(true, await fx.Scalar("select \"IsPaymentTransfered\" from \"EvaluationResult\" where \"TransactionId\" = 'PRE-1'"));
        }

        [Fact]
        public async Task Browsing_and_reports_return_the_paid_rows()
        {
            await PaidScenario();
            var day = DateTime.Today.ToString("yyyy-MM-dd");
            var cycles = await Get($"GetCommissionCycles?dateFrom={day}&dateTo={day}&area=0");
            // The cycle list is matched by name, and First takes the earliest match.
            var prepaid = cycles.First(c => (string)c["Name"] == "Prepaid on demand");
            // The recursive JSONPath searches every nesting level for Summaries arrays. Single
            // fails if R2000 has no summary or more than one.
            var summary = prepaid.SelectTokens("$..Summaries[*]").Single(s => (string)s["Code"] == "R2000");
            // The total comes back as text with three decimals, so it is compared as the string
            // "5.000".
            Assert.Equal("5.000", (string)summary["Total Commisssion Amount"]);
            var cycleTransaction = (long)prepaid["CommissionCycleId"];
            var schemas = await Get($"GetAllSchemasPerCommissionCycle?commissionCycleId={cycleTransaction}&distributionChannelId=0&dealerCode=R2000&includeNonAchived=false");
            Assert.Equal("5.000", (string)schemas.Single()["Total"]);
            var schemaTransaction = (long)schemas.Single()["CommissionCycleTransactionId"];
            var sims = await Get($"GetCommissionSimsPack?commissionCycle={cycleTransaction}&schemaId={schemaTransaction}&dealerCode=R2000");
            // Pascal turns a host key "msisdn" into "Msisdn", so the lookup ignores case to find
            // it.
            Assert.Equal("96890000001", (string)((JObject)sims.Single()).GetValue("MSISDN", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(5.0, (double)sims.Single()["ElementAmounts"]["Prepaid 10%"]["Amount"], 3);
            var payouts = await Get($"GetPayoutCommissions?dateFrom={day}&dateTo={day}&dealer=R2000&area=0");
            Assert.Contains(payouts, p => (string)p["DealerCode"] == "R2000");
        }

        [Fact]
        public async Task Reject_and_suspend_change_the_statuses_and_an_unknown_status_is_refused()
        {
            await PaidScenario();
            // The ids are followed from the seeded cycle to its cycle transaction and then to that
            // transaction's schema row.
            var cycleTransaction = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransaction\" where \"CycleID\" = {cycleId}"));
            var schemaTransaction = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransactionSchema\" where \"CycleTransactionID\" = {cycleTransaction}"));
            var unknown = await Post($"ChangeEvaluationResultStatus?cycleTransactionID={cycleTransaction}&schemaID={schemaTransaction}&status=999&changedBy=test", new[] { "R2000" });
            // An unknown status does not fail the request; the body is the bare text "false".
            Assert.Equal("false", await unknown.Content.ReadAsStringAsync());

            // The null body is sent as the JSON text "null".
            var suspend = await Post($"SuspendCommissionTransaction?commissionTransactionId={cycleTransaction}", null);
            Assert.True((bool)Json(await suspend.Content.ReadAsStringAsync())["IsSuccess"]);
            // The order matters: the highest StatusID must read 3 after the suspension and then 5
            // after the rejection of the same transaction.
            Assert.Equal(3L, await fx.Scalar($"select max(\"StatusID\") from \"EvaluationResult\" where \"CycleTransactionsId\" = {cycleTransaction}"));
            var reject = await Post($"RejectCommissionTransaction?commissionTransactionId={cycleTransaction}", null);
            Assert.True((bool)Json(await reject.Content.ReadAsStringAsync())["IsSuccess"]);
            Assert.Equal(5L, await fx.Scalar($"select max(\"StatusID\") from \"EvaluationResult\" where \"CycleTransactionsId\" = {cycleTransaction}"));
        }

        [Fact]
        public async Task ProcessHistoryData_answers_the_missing_keys()
        {
            // Only TransactionId is given, so the answer is a JSON array of strings naming each
            // missing key.
            var response = await Post("ProcessHistoryData?commissionType=ClawBack", new[] { new Dictionary<string, string> { ["TransactionId"] = "T-1" } });
            var errors = Json(await response.Content.ReadAsStringAsync()).Select(e => (string)e).ToList();
            Assert.Contains("AccountId Key is missing", errors);
            Assert.Contains("TerminationDateTime Key is missing", errors);
            // A request with missing keys must not capture the row.
            Assert.Equal(0L, await fx.Scalar("select count(*) from \"CommissionInfoCapture\" where \"RecordId\" = 'T-1'"));
        }

        [Fact]
        public async Task Suspension_takes_only_known_dealers_and_lists_the_schema_suspensions()
        {
            const string admin = "/api/v1/CommissionAdministration/";
            // These calls run before PaidScenario, so whether R2000 is accepted does not depend on
            // the scenario having run.
            var unknown = Json(await (await fx.Client.PostAsync(admin + "AddDealerCode?code=NOPE", null)).Content.ReadAsStringAsync());
            Assert.False((bool)unknown["IsSuccess"]);
            var known = Json(await (await fx.Client.PostAsync(admin + "AddDealerCode?code=R2000", null)).Content.ReadAsStringAsync());
            Assert.True((bool)known["IsSuccess"]);

            await PaidScenario();
            var schemaId = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"Schema\" where \"CycleID\" = {cycleId}"));
            var add = await fx.Client.PostAsync(admin + "AddSuspensionList", new StringContent(JsonConvert.SerializeObject(new[]
                { new { SchemaId = schemaId, DealerCode = "R2000", IsActive = true, Reason = "audit" } }), System.Text.Encoding.UTF8, "application/json"));
            Assert.True(add.IsSuccessStatusCode, await add.Content.ReadAsStringAsync());
            // The suspension list is read with a POST that carries the schema id in the query
            // string.
            var list = Json(await (await fx.Client.PostAsync(admin + $"GetDealerSuspensionList?schemaId={schemaId}", null)).Content.ReadAsStringAsync());
            Assert.Equal("R2000", (string)list.Single()["DealerCode"]);
        }

        [Fact]
        public async Task Lookups_come_from_SalesPoint()
        {
            var regions = await Get("GetRegions");
            // The region list must hold exactly one entry.
            Assert.Equal("Capital", (string)regions.Single()["Name"]);
        }
    }
}
