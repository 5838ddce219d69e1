// The rest of the backend jobs through HTTP on the started host: approval that pays, failed payouts and their
// resubmission, scheduled-cycle SQL and cycle configuration, points.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// Each cycle test seeds its own cycle and disables it in finally, so later queries over
    /// enabled cycles in the shared "services" fixture do not pick it up.
    /// </summary>
    [Collection("services")]
    public class BackendJobs2Tests
    {
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;

        public BackendJobs2Tests(ServicesFixture fixture) { fx = fixture; }

        /// <summary>
        /// Sends the body as JSON when one is given, and returns the success flag and response text
        /// without asserting, for calls that are expected to fail.
        /// </summary>
        async Task<(bool Ok, string Text)> Send(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            var response = await fx.Client.SendAsync(request);
            return (response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Asserts success, with the URL and the response body in the failure message, and returns
        /// the body.
        /// </summary>
        async Task<string> Ok(HttpMethod method, string url, object body = null)
        {
            var (ok, text) = await Send(method, url, body);
            Assert.True(ok, url + ": " + text);
            return text;
        }

        /// <summary>
        /// Run in finally blocks so that a failed test still takes its cycle out of the enabled
        /// set.
        /// </summary>
        Task Disable(long cycleId) => fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycleId}");

        [Fact]
        public async Task Approving_a_scheduled_cycle_schema_pays_its_evaluations()
        {
            await Ok(HttpMethod.Post, Api + "AddHbbHistoryData", new[] { new { OrderId = "AP-1", FDN = "96890000009", AccountId = "A9", UserId = "R2000", PlanPrice = "80", DateTime = DateTime.Today.ToString("yyyy-MM-dd") } });
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.HBBAssignation, "backend jobs approval");
            try
            {
                // The cycle is seeded as on-demand; switching it to Scheduled first is what lets
                // NotifyActivationScheduled create its transaction.
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled} where \"ID\" = {cycle.ID}");
                await Ok(HttpMethod.Post, $"/api/v1/Commission/NotifyActivationScheduled?cycleid={cycle.ID}");
                // Expects one transaction for the cycle; Scalar reads only the first row.
                var ct = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransaction\" where \"CycleID\" = {cycle.ID}"));
                var cts = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransactionSchema\" where \"CycleTransactionID\" = {ct}"));
                // The endpoint answers with the bare text "true" or "false"; the unknown id -1
                // gives "false".
                Assert.Equal("true", await Ok(HttpMethod.Post, Api + $"CheckCycleEligiblility?cycleTransactionID={ct}&statusId={(int)EncentivizeStatus.APPROVED}"));
                Assert.Equal("false", await Ok(HttpMethod.Post, Api + $"CheckCycleEligiblility?cycleTransactionID=-1&statusId={(int)EncentivizeStatus.APPROVED}"));

                var approve = JObject.Parse(await Ok(HttpMethod.Post, Api + $"ApproveCycleTransactionSchema?commissionTransactionId={cts}&schemaId={cycle.Schemas.Single().ID}&approvedBy=test&includeNonAchived=false"));
                Assert.True((bool)approve["isSuccess"], approve.ToString());
                // Finds AP-1's payout by its status id, 2, and its amount, 8 (from PlanPrice 80);
                // its RefTrxId must then appear in the file at fx.SalesPointData, showing that the
                // payout request was sent out.
                var refTrx = (string)await fx.Scalar($"select p.\"RefTrxId\" from \"PayoutTransaction\" p join \"EvaluationResult\" e on e.\"PayoutTransactionID\" = p.\"ID\" where e.\"TransactionId\" = 'AP-1' and p.\"PaymentStatusId\" = 2 and p.\"Amount\" = 8");
                Assert.Contains(refTrx, File.ReadAllText(fx.SalesPointData));
                // The result is both finalized and marked as transferred; the cast to long matches
                // the type Scalar returns for the status column.
                Assert.Equal((long)StatusEnum.Finalized, await fx.Scalar("select \"StatusID\" from \"EvaluationResult\" where \"TransactionId\" = 'AP-1' and \"IsPaymentTransfered\""));
            }
            finally { await Disable(cycle.ID); }
        }

        [Fact]
        public async Task Approving_a_distributor_cycle_schema_pays_each_parent_its_own_results()
        {
            // Uses its own order id and dealer so that it cannot match the rows of the other
            // tests.
            await Ok(HttpMethod.Post, Api + "AddHbbHistoryData", new[] { new { OrderId = "PP-1", FDN = "96890000019", AccountId = "A19", UserId = "R3000", PlanPrice = "80", DateTime = DateTime.Today.ToString("yyyy-MM-dd") } });
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.HBBAssignation, "backend jobs parent payout");
            try
            {
                // the cycle's member type is the parent of a hierarchy type, so its results are paid to their parents
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled}, \"ChannelMemberType\" = 'PP' where \"ID\" = {cycle.ID}; " +
                    "insert into \"HierarchyType\" (\"ID\", \"CreatedAt\", \"Name\", \"DisplayName\", \"ParentId\") values (9001, now(), 'PP', 'PP', 'PP')");
                // Creates the cycle transaction and its schema row, whose id is read next.
                await Ok(HttpMethod.Post, $"/api/v1/Commission/NotifyActivationScheduled?cycleid={cycle.ID}");
                var cts = Convert.ToInt64(await fx.Scalar($"select s.\"ID\" from \"CycleTransactionSchema\" s join \"CycleTransaction\" t on t.\"ID\" = s.\"CycleTransactionID\" where t.\"CycleID\" = {cycle.ID}"));
                // the results are approved and D1000's, each with a child VAT of 1, doubled; and one more of D9000
                const string copy = "insert into \"EvaluationResult\" select * from er; update er set \"ID\" = nextval(pg_get_serial_sequence('\"EvaluationResult\"', 'ID'))";
                // With N results this leaves 2N D1000 rows with ChildVat 1, from the originals and
                // the first copy, plus N D9000 rows from the second copy, which gets the ",
                // ParentDealerCode = 'D9000'" suffix added to its update.
                await fx.Scalar($"update \"EvaluationResult\" set \"StatusID\" = {(int)StatusEnum.Approved}, \"ParentDealerCode\" = 'D1000', \"ChildVat\" = 1, \"ParentCommission\" = 0 where \"CycleID\" = {cycle.ID}; " +
                    $"create temp table er as select * from \"EvaluationResult\" where \"CycleID\" = {cycle.ID}; update er set \"ID\" = nextval(pg_get_serial_sequence('\"EvaluationResult\"', 'ID')); {copy}, \"ParentDealerCode\" = 'D9000'; {copy}");

                var approve = JObject.Parse(await Ok(HttpMethod.Post, Api + $"ApproveCycleTransactionSchema?commissionTransactionId={cts}&schemaId={cycle.Schemas.Single().ID}&approvedBy=test&includeNonAchived=false"));
                Assert.True((bool)approve["isSuccess"], approve.ToString());
                // D1000's payout carries its results' child VAT once, and no result of D9000
                Assert.Equal(await fx.Scalar($"select count(*)::float8 from \"EvaluationResult\" where \"CycleID\" = {cycle.ID} and \"ParentDealerCode\" = 'D1000'"),
                    await fx.Scalar($"select \"GrossAmount\" - \"Amount\" from \"PayoutTransaction\" where \"CycleID\" = {cycle.ID} and \"DealerCode\" = 'D1000'"));
                // Zero rows means no result was linked to a payout of a dealer other than its own
                // parent, so none of D9000's results went to D1000.
                Assert.Equal(0L, await fx.Scalar($"select count(*) from \"EvaluationResult\" e join \"PayoutTransaction\" p on p.\"ID\" = e.\"PayoutTransactionID\" where e.\"CycleID\" = {cycle.ID} and p.\"DealerCode\" <> e.\"ParentDealerCode\""));
            }
            finally { await Disable(cycle.ID); }
        }

        [Fact]
        public async Task A_refused_payout_is_listed_as_failed_and_resubmitted()
        {
            // An upgrade history row whose transaction id is processed on demand below.
            await Ok(HttpMethod.Post, Api + "AddUpgradeHistoryData", new[] { new { TransactionId = "FP-1", MSISDN = "96890000008", AccountId = "A8", NewPlanPrice = "40", DateTime = DateTime.Today.ToString("yyyy-MM-dd"), UserId = "R2000" } });
            // the element pays nothing: SalesPoint refuses a payout of 0
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.Upgrade, "backend jobs failed payout", "* 0");
            try
            {
                // Evaluates FP-1 and attempts its payout, which fails because the element pays 0.
                await Ok(HttpMethod.Post, Api + "ProcessOndemand", new[] { "FP-1" });
                var payoutId = Convert.ToInt64(await fx.Scalar("select \"PayoutTransactionID\" from \"EvaluationResult\" where \"TransactionId\" = 'FP-1'"));
                // R2000 is the dealer who made FP-1; the zeros leave the other filters open.
                const string filter = "dealer=R2000&area=0&regionId=0&segmentId=0&requesterId=0";
                var failed = JArray.Parse(await Ok(HttpMethod.Get, Api + "GetFailedPayoutCommissions?" + filter));
                // Single also checks that the payout appears exactly once in the failed list.
                var row = failed.Single(f => (long)f["payoutTransactionID"] == payoutId);
                Assert.Equal("Invalid payout value.", (string)row["message"]);

                // Resubmitted through GET; afterwards the payout is back in progress and drops out
                // of the failed list.
                await Ok(HttpMethod.Get, Api + $"ResubmitPayoutCommission?payoutTransactionID={payoutId}");
                Assert.Equal((int)PaymentStatusEnum.Payment_In_progress, await fx.Scalar($"select \"PaymentStatusId\" from \"PayoutTransaction\" where \"ID\" = {payoutId}"));
                Assert.DoesNotContain(JArray.Parse(await Ok(HttpMethod.Get, Api + "GetFailedPayoutCommissions?" + filter)), f => (long)f["payoutTransactionID"] == payoutId);
            }
            finally { await Disable(cycle.ID); }
        }

        [Fact]
        public async Task Scheduled_cycle_SQL_and_cycle_configuration()
        {
            // HBBOrder, so this cycle does not collide with the HBBAssignation and Upgrade cycles
            // of the other tests.
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.HBBOrder, "backend jobs scheduled");
            try
            {
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled} where \"ID\" = {cycle.ID}");
                var schema = cycle.Schemas.Single();
                var element = schema.Elements.Single();
                // the command lists each element query of the enabled cycles, scheduled ones included
                var commands = JArray.Parse(await Ok(HttpMethod.Post, Api + "ScheduledCycleCalculationCommand")).Select(c => (string)c).ToList();
                // Each key is cycle name, cycle id, "Prepaid", schema id and element id joined by
                // dashes, for example "backend jobs scheduled-7-Prepaid-8-9", and the next entry
                // holds that element's query.
                var at = commands.IndexOf($"backend jobs scheduled-{cycle.ID}-Prepaid-{schema.ID}-{element.ID}");
                Assert.True(at >= 0, string.Join("\n", commands));
                // The query is the entry right after its key, so the list depends on the order of
                // its entries.
                Assert.Contains("\"CommissionInfoCapture\"", commands[at + 1]);

                // the calculation runs the stored DTMCommand 1 (an operator's query; the test stores one)
                await fx.Scalar("insert into \"DTMCommand\" (\"ID\", \"CreatedAt\", \"Command\") values (1, now(), '') on conflict (\"ID\") do nothing");
                // Single quotes are doubled inside the SQL literal; the stored query returns one
                // row per element of this cycle, with R2000 as dealer and D1000 as parent.
                await fx.Scalar($"update \"DTMCommand\" set \"Command\" = 'select s.\"ID\", s.\"Name\", e.\"Name\", 1.5, 0, now(), ''R2000'', ''D1000'', 0, 1.5, 0 from \"Schema\" s join \"Element\" e on e.\"SchemaId\" = s.\"ID\" where s.\"CycleID\" = {cycle.ID}' where \"ID\" = 1");
                var rows = JArray.Parse(await Ok(HttpMethod.Post, Api + "ScheduledCycleCalculation"));
                // Compares the element name, dealer code and schema id of the only row as one
                // tuple.
                Assert.Equal(("Prepaid 10%", "R2000", schema.ID.ToString()), ((string)rows.Single()["elementName"], (string)rows.Single()["dealerCode"], (string)rows.Single()["schemaID"]));

                // Reads the cycle back through the configuration endpoint, with its one schema and
                // one element.
                var configurations = JArray.Parse(await Ok(HttpMethod.Get, Api + "GetCyclesConfigurations"));
                Assert.Equal("Prepaid 10%", (string)configurations.Single(c => (long)c["id"] == cycle.ID)["schemas"].Single()["elements"].Single()["name"]);
                // a configuration without any element is refused before anything is replaced
                var (ok, text) = await Send(HttpMethod.Post, Api + "SetCyclesConfigurations", new[] { new { Name = "empty", Schemas = new[] { new { Name = "no elements", Elements = new object[0] } } } });
                // The request has a schema with an empty Elements array and must fail.
                Assert.False(ok);
                Assert.Contains("No Valid Cycles Provided", text);
                // The seeded cycle still exists, so nothing was removed before the request was
                // refused.
                Assert.NotNull(await fx.Scalar($"select \"ID\" from \"Cycle\" where \"ID\" = {cycle.ID}"));
            }
            finally { await Disable(cycle.ID); }
        }

        [Fact]
        public async Task A_rule_condition_value_with_a_quote_makes_a_query_that_runs()
        {
            // OperationsCode is a format with the column in {0} and the quoted value in {1}; the
            // explicit value contains a single quote.
            var rule = new { Conditions = new[] { new { PriorityLevel = 1, ExplicitValue = "O'Neil", FirstOperandProperty = new { FiledName = "\"CIC\".\"PlanName\"" },
                    Operation = new { ID = 1, OperationsCode = "\"{0}\" = '{1}'" } } },
                ThenActions = new[] { new { AssignedProperty = new { FiledName = "0.0" }, PropertyValue = new { FiledName = "\"CIC\".\"Amount\"" }, ExplicitValue = "* 0.1" } } };
            // The schema is sent as the activity type's number in string form.
            var answer = JObject.Parse(await Ok(HttpMethod.Post, "/api/v1/GenerateResultRules", new { rules = new[] { rule }, schema = ((long)ActivityTypeEnums.Upgrade).ToString() }));
            // The property is looked up without regard to case, so its casing in the response does
            // not matter.
            var query = (string)answer.GetValue("rulesQueries", StringComparison.OrdinalIgnoreCase).Single();
            // The quote in the value must come out doubled inside the SQL literal.
            Assert.Contains("= 'O''Neil'", query);
            // The query still holds format placeholders; filling them with zeros and running it
            // against the database shows that the quoted value parses.
            await fx.Scalar(string.Format(query, 0, 0, 0, 0));
        }

        [Fact]
        public async Task Points_come_from_SalesPoint_codes_and_the_dummy_data()
        {
            var requested = JArray.Parse(await Ok(HttpMethod.Get, Api + "GetRequestedToRedeemPointsList"));
            // The dealer codes must appear in exactly this order.
            Assert.Equal(new[] { "D1000", "R2000", "R3000", "R4000", "S5000", "S6000" }, requested.Select(r => (string)r["dealerCode"]));
            var points = JObject.Parse(await Ok(HttpMethod.Get, Api + "GetPointsInfo?dealerCode=R2000"));
            // R2000's points record is named PI1 and has a total of 1.
            Assert.Equal(("PI1", 1), ((string)points["name"], (int)points["totalPoint"]));
            // Redemption answers with the bare text "true".
            Assert.Equal("true", await Ok(HttpMethod.Post, Api + "SubmitPointRedemption?agent=test", new[] { new { DealerCode = "R2000", Quantity = 1 } }));
        }
    }
}
