// Order, payment and upgrade records are calculated by the history plug-ins of specifications 3–5 (and, by the host's
// daily job, 7), with rule sets made by the host's rule builder (/RuleBuilder/GenerateResult).
using System.Text;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence;
using Hangfire;
using Hangfire.PostgreSql;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and gives them the same
    /// ServicesFixture. That matters because these tests share one host and one database.
    /// </summary>
    [Collection("services")]
    public class HistoryCalculationTests
    {
        /// <summary>
        /// This fixture supplies the host's HttpClient, the service provider, the database
        /// connection string and a Scalar helper that runs SQL and returns the first value.
        /// </summary>
        readonly ServicesFixture fx;
        public HistoryCalculationTests(ServicesFixture fixture) { fx = fixture; }

        /// <summary>The builder's rule set: eligible when <paramref name="field"/> is above <paramref name="above"/>, paying half of it.</summary>
        async Task<string> Rules(long specId, string field, int above)
        {
            // The form fields follow indexed model-binding names. They describe one active rule
            // "r" with one condition on field against above, and two then-actions: IsEligible set
            // to true, and CustomWeight set from field with "*0.5" as its explicit value. The
            // specification id is sent so that the builder works with that specification's fields.
            var response = await fx.Client.PostAsync("/RuleBuilder/GenerateResult", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Rules[0].Name"] = "r", ["Rules[0].IsActive"] = "true", ["schema.CalculationSpecificationID"] = specId.ToString(),
                ["Rules[0].Conditions[0].FirstOperandProperty"] = field, ["Rules[0].Conditions[0].Operation"] = "1", ["Rules[0].Conditions[0].ExplicitValue"] = above.ToString(),
                ["Rules[0].ThenActions[0].AssignedProperty"] = "IsEligible", ["Rules[0].ThenActions[0].ExplicitValue"] = "true",
                ["Rules[0].ThenActions[1].AssignedProperty"] = "CustomWeight", ["Rules[0].ThenActions[1].PropertyValue"] = field, ["Rules[0].ThenActions[1].ExplicitValue"] = "*0.5",
            }));
            // Unlike Post, nothing checks the status code here. If the response has no resultData,
            // the second indexer runs on null and throws, so the test fails without the response
            // text.
            return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["resultData"]["ruleSetXml"];
        }

        /// <summary>An on-demand cycle with one schema on specification <paramref name="specId"/> and one element (or as <paramref name="setup"/> sets them).</summary>
        async Task<Schema> AddSchema(long specId, string rules, Action<Schema> setup = null)
        {
            // A fresh DI scope supplies the context, which is disposed when the method returns.
            // The returned schema is detached, but SaveChanges has already filled its ID and
            // CycleID, and the tests read those later.
            using var scope = fx.Provider.CreateScope();
            var ctx = scope.ServiceProvider.GetRequiredService<CommissionContext>();
            // A Guid in the cycle name keeps repeated runs from colliding. The schema reuses the
            // name, which lets a test's rows be told apart.
            var cycle = new Cycle { Name = "hist " + Guid.NewGuid().ToString("N"), FrequencyId = (long)FrequencyEnum.Daily, CycleTypeId = (long)TypeOfCycle.OnDemand, IsEnabled = true,
                CreationDate = DateTime.Now, UpdatedDate = DateTime.Now, ChannelMemberType = "2", ChannelMemberSalesType = "2" };
            // Query is empty and there is one element, whose Rules holds the builder's rule-set
            // XML.
            var schema = new Schema { Name = cycle.Name, Active = true, Cycle = cycle, CalculationSpecificationID = specId, Query = "", CommissionMerited = "dealer", BrandId = 1,
                Elements = new List<Element> { new Element { Name = "half", Weight = 1, MaxWeight = "0", RulesQueries = "[]", Rules = rules } } };
            // setup runs before Add, so changes such as a fixed schema ID or a scheduled cycle
            // with an old LastRunDate go into the first insert.
            setup?.Invoke(schema);
            // Adding the schema graph also inserts the new cycle and the element reached through
            // its navigation properties.
            ctx.Add(schema);
            await ctx.SaveChangesAsync();
            return schema;
        }

        /// <summary>
        /// Cycles are disabled rather than deleted, so their rows stay for the assertions while
        /// later cycle runs skip them. Callers pass at least one id, since an empty list would
        /// produce "in ()".
        /// </summary>
        Task Disable(params long[] cycleIds) => fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" in ({string.Join(",", cycleIds)})");

        /// <summary>
        /// A null body posts no content. Any other body is sent as JSON. A failed status fails the
        /// test and shows the response text.
        /// </summary>
        async Task<string> Post(string url, object body = null)
        {
            var response = await fx.Client.PostAsync(url, body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            return text;
        }

        /// <summary>
        /// Returns a one-record array because AddCommissionData and TrialCalculation take a list. A
        /// fresh OrderId on each call keeps records from repeating across runs, and the start date
        /// is today.
        /// </summary>
        static Dictionary<string, string>[] Order(string dealer, string price) => new[] { new Dictionary<string, string> { ["OrderId"] = "H-" + Guid.NewGuid().ToString("N"),
            ["ContractId"] = "C-1", ["ServiceType"] = "Postpaid", ["ServicePrice"] = price, ["CreatedBy"] = dealer, ["StartDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["SoldToParty"] = "100200" } };

        /// <summary>
        /// Joins "Dealer Amount" for each result of the schema, sorted by dealer. With no rows,
        /// string_agg gives SQL NULL, and Convert.ToString turns null or DBNull into "". The trial
        /// test relies on that.
        /// </summary>
        async Task<string> Results(long schemaId) => Convert.ToString(await fx.Scalar($"select string_agg(concat(\"Dealer\", ' ', \"Amount\"), '|' order by \"Dealer\") from \"EvaluationResult\" where \"SchemaID\" = {schemaId}"));

        [Fact]
        public async Task AddCommissionData_calculates_each_dealers_order_by_the_rule_and_skips_one_it_does_not_match()
        {
            // The schema is on specification 4 with rule PlanPrice above 20. In the asserts, each
            // amount is half the ServicePrice sent.
            var schema = await AddSchema(4, await Rules(4, "PlanPrice", 20));
            try
            {
                // Traced: H2000 at 30 passes 20 and earns 15, H3000 at 50 earns 25, and H3000 at
                // 10 does not pass. Every call must still report isSuccess, including the one the
                // rule skips.
                foreach (var (dealer, price) in new[] { ("H2000", "30"), ("H3000", "50"), ("H3000", "10") })
                    Assert.True((bool)JArray.Parse(await Post("/api/v1/Commission/AddCommissionData?_instantCommissionType=OrderHistory", Order(dealer, price))).Single()["isSuccess"]);
                // There are exactly two results, so the unmatched order left no row.
                Assert.Equal("H2000 15|H3000 25", await Results(schema.ID));
                // each result carries its cycle and the schema transaction row that ending the transaction wrote
                Assert.Equal(2L, await fx.Scalar($"select count(*) from \"EvaluationResult\" e join \"CycleTransactionSchema\" s on s.\"ID\" = e.\"CycleTransactionSchemasId\" and s.\"CycleTransactionID\" = e.\"CycleTransactionsId\" where e.\"SchemaID\" = {schema.ID} and e.\"CycleID\" = {schema.CycleID}"));
            }
            finally { await Disable(schema.CycleID); }
        }

        [Fact]
        public async Task Data_managers_run_twice_store_and_calculate_each_SalesPoint_record_once()
        {
            // Both schemas pay half their field, with a threshold of 5.
            var payment = await AddSchema(3, await Rules(3, "Total", 5));
            var upgrade = await AddSchema(5, await Rules(5, "NewPrice", 5));
            try
            {
                // the stand-in answers the records after date_from, the date of the last record a run stored
                foreach (var action in new[] { "OrderDataManager", "PaymentDataManager", "UpgradeDataManger", "OrderDataManager", "PaymentDataManager", "UpgradeDataManger" })
                    await Post("/api/v1/CommissionDataManager/" + action);
                // Each DM-O order is counted once after two runs of OrderDataManager, so the
                // second run stored no duplicates.
                Assert.Equal("DM-O-1 1|DM-O-2 1|DM-O-3 1", await fx.Scalar("select string_agg(concat(\"OrderId\", ' ', n), '|' order by \"OrderId\") from (select \"OrderId\", count(*) n from \"OrderHistories\" where \"OrderId\" like 'DM-O-%' group by 1) o"));
                // Each schema has exactly one R2000 row. A record calculated again would show up
                // as a repeated entry in the joined string.
                Assert.Equal("R2000 6 | R2000 5", await Results(payment.ID) + " | " + await Results(upgrade.ID));
            }
            finally { await Disable(payment.CycleID, upgrade.CycleID); }
        }

        [Fact]
        public async Task Daily_job_results_of_the_dealers_named_for_the_schema_are_listed_and_paid_on_approval()
        {
            // a due Daily cycle with a spec-7 schema that S5000 and S6000 name in their criteria; R3000's criteria name another schema
            var schema = await AddSchema(7, await Rules(7, "PlanPrice", 25), s => { s.ID = ServicesFixture.NamedSchemaId; s.Cycle.CycleTypeId = (long)TypeOfCycle.Scheduled; s.Cycle.LastRunDate = DateTime.Now.AddDays(-2); });
            try
            {
                // S5000 at 30 and S6000 at 50 pass 25 and earn 15 and 25. R3000 at 40 would earn
                // 20, but it must not be listed.
                foreach (var (dealer, price) in new[] { ("S5000", "30"), ("S6000", "50"), ("R3000", "40") })
                    await Post("/api/v1/Commission/AddCommissionData?_instantCommissionType=OrderHistory", Order(dealer, price));
                // UsePostgreSqlStorage sets Hangfire's current job storage. The parameterless
                // RecurringJobManager uses that storage, so the trigger reaches the host's jobs.
                // Trigger enqueues the recurring job now instead of waiting for its schedule.
                GlobalConfiguration.Configuration.UsePostgreSqlStorage(o => o.UseNpgsqlConnection(fx.ConnectionString));
                new RecurringJobManager().Trigger("DailyCommissionPrepare");
                // The loop polls 120 times at 500 ms, about a minute, for a completed transaction
                // of this cycle. On timeout it simply ends, and the listing below fails instead.
                for (int i = 0; i < 120 && (long)await fx.Scalar($"select count(*) from \"CycleTransaction\" where \"CycleID\" = {schema.CycleID} and \"IsCompleted\"") == 0; i++)
                    await Task.Delay(500);

                var day = DateTime.Today.ToString("yyyy-MM-dd");
                // The recursive JSONPath gathers every commissionSchemas entry in the answer.
                // Single requires the schema filter to leave exactly one.
                var listed = JToken.Parse(await (await fx.Client.GetAsync($"/api/v1/CommissionBackEnd/GetCommissionCycles?dateFrom={day}&dateTo={day}&area=0&approvalStatus=0&schemaIdFilter={schema.ID}")).Content.ReadAsStringAsync())
                    .SelectTokens("$..commissionSchemas[*]").Single();
                // The summary keys, including "Total Commisssion Amount", are read as the host
                // writes them. Amounts arrive with three decimals.
                Assert.Equal("S5000 15.000|S6000 25.000", string.Join("|", listed["summaries"].Select(d => $"{d["code"]} {d["Total Commisssion Amount"]}")));
                // Approval takes the listed commissionCycleTransactionId together with the
                // schema's own id.
                Assert.Contains("\"isSuccess\":true", await Post($"/api/v1/CommissionBackEnd/ApproveCycleTransactionSchema?commissionTransactionId={listed["commissionCycleTransactionId"]}&schemaId={schema.ID}&approvedBy=test&includeNonAchived=false"));
                // Each named dealer gets one payout row with its amount, marked as transferred
                // successfully. R3000 gets none.
                Assert.Equal($"S5000 15 {(int)PaymentStatusEnum.Payment_Transfered_Successfully}|S6000 25 {(int)PaymentStatusEnum.Payment_Transfered_Successfully}",
                    await fx.Scalar($"select string_agg(concat(\"DealerCode\", ' ', \"Amount\", ' ', \"PaymentStatusId\"), '|' order by \"DealerCode\") from \"PayoutTransaction\" where \"CycleID\" = {schema.CycleID}"));
            }
            finally { await Disable(schema.CycleID); }
        }

        [Fact]
        public async Task TrialCalculation_computes_the_order_for_its_dealer_and_stores_nothing()
        {
            var schema = await AddSchema(4, await Rules(4, "PlanPrice", 20));
            try
            {
                // "&gt;" is the XML escape of ">". The check shows that the condition for
                // specification 1 names its field as this.SpecialNumberCost.
                Assert.Contains("this.SpecialNumberCost &gt; 5", await Rules(1, "SpecialNumberCost", 5)); // spec 1's builder fields are its handler's
                // Both orders go in one request. H3000 at 40 earns 20, and H2000 at 10 does not
                // pass 20, so only one result comes back.
                var results = JArray.Parse(await Post("/api/v1/Commission/TrialCalculation?_instantCommissionType=OrderHistory", Order("H3000", "40").Concat(Order("H2000", "10"))));
                Assert.Equal("H3000 20", string.Join("|", results.Select(r => $"{r["dealer"]} {r["amount"]}")));
                // Results gives "" when no EvaluationResult row exists, so the trial stored
                // nothing.
                Assert.Equal("", await Results(schema.ID));
            }
            finally { await Disable(schema.CycleID); }
        }
    }
}
