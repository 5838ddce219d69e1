// The extension jobs through HTTP on the started host: the extension controller (api/v1/Commission), the data managers
// (api/v1/CommissionDataManager, over the SalesPoint stand-in's history rows) and the daily recurring Hangfire job.
using System.Reflection;
using System.Text;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence;
using Hangfire;
using Hangfire.PostgreSql;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.Services.Tests
{
    [Collection("services")]
    public class ExtensionJobsTests
    {
        const string Api = "/api/v1/Commission/";
        readonly ServicesFixture fx;

        public ExtensionJobsTests(ServicesFixture fixture) { fx = fixture; }

        /// <summary>
        /// Each call opens its own DI scope, so every piece of work gets a fresh CommissionContext.
        /// The scope is disposed only after the awaited work finishes.
        /// </summary>
        async Task<T> Db<T>(Func<CommissionContext, Task<T>> work)
        {
            using var scope = fx.Provider.CreateScope();
            return await work(scope.ServiceProvider.GetRequiredService<CommissionContext>());
        }

        /// <summary>A cycle with one active schema on the seeded handler row <paramref name="specId"/>.</summary>
        Task<Schema> AddSchema(TypeOfCycle type, long specId, Element element = null, DateTime? lastRun = null) => Db(async ctx =>
        {
            var cycle = new Cycle { Name = "extension jobs " + Guid.NewGuid().ToString("N"), FrequencyId = (long)FrequencyEnum.Daily, CycleTypeId = (long)type, IsEnabled = true,
                CreationDate = DateTime.Now, UpdatedDate = DateTime.Now, LastRunDate = lastRun, ChannelMemberType = "2", ChannelMemberSalesType = "2" };
            // The schema points at the new cycle, so one SaveChanges inserts both rows. After the
            // save, the returned schema carries both ids, including CycleID.
            var schema = new Schema { Name = cycle.Name, Active = true, Cycle = cycle, CalculationSpecificationID = specId, Query = "", CommissionMerited = "dealer", BrandId = 1,
                Elements = element == null ? new List<Element>() : new List<Element> { element } };
            ctx.Add(schema);
            await ctx.SaveChangesAsync();
            return schema;
        });

        /// <summary>
        /// The ids are joined into the SQL IN list, so callers pass at least one id.
        /// </summary>
        Task Disable(params long[] cycleIds) => fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" in ({string.Join(",", cycleIds)})");

        /// <summary>
        /// With no body, the request goes out without any content at all.
        /// </summary>
        Task<HttpResponseMessage> Post(string url, object body = null) =>
            fx.Client.PostAsync(url, body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));

        /// <summary>Two captured records of an info type of their own: one above the rule's 5 and one below.</summary>
        async Task<(string Paid, string Unpaid, Cycle Cycle)> CapturedScenario(long infoType)
        {
            // Eight hex characters from a new GUID give record ids that differ on every run; the
            // suffixes a and b mark the paid and unpaid records.
            string id = "J" + Guid.NewGuid().ToString("N")[..8];
            await Db(ctx =>
            {
                // Both records go to dealer D1000: 40 is above the rule's 5 and 2 is below it.
                ctx.AddRange(new CommissionInfoCapture { RecordId = id + "a", DealerCode = "D1000", Amount = 40, RecordDate = DateTime.Now, CommissionInfoTypesRef = infoType },
                             new CommissionInfoCapture { RecordId = id + "b", DealerCode = "D1000", Amount = 2, RecordDate = DateTime.Now, CommissionInfoTypesRef = infoType });
                return ctx.SaveChangesAsync();
            });
            // The seeded cycle uses the same info type as the two records.
            return (id + "a", id + "b", await fx.SeedOnDemandCycle(infoType, "extension jobs " + id));
        }

        [Fact]
        public async Task NotifyActivation_writes_evaluation_rows_for_the_captured_records()
        {
            // Info type 7 is used by this test alone; the scheduled test uses 6.
            var (paid, unpaid, cycle) = await CapturedScenario(7);
            try
            {
                var response = await Post(Api + "NotifyActivation");
                Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
                // 10% of 40 gives 4.
                Assert.Equal(4.0, Convert.ToDouble(await fx.Scalar($"select \"Amount\" from \"EvaluationResult\" where \"CycleID\" = {cycle.ID} and \"TransactionId\" = '{paid}'")), 3);
                Assert.Equal(0L, await fx.Scalar($"select count(*) from \"EvaluationResult\" where \"TransactionId\" = '{unpaid}'"));
                // The response is an array of schema entries, and one of them must be this cycle's
                // schema.
                Assert.Contains(JArray.Parse(await response.Content.ReadAsStringAsync()), s => (long)s["schemaID"] == cycle.Schemas.Single().ID);
            }
            finally { await Disable(cycle.ID); }
        }

        [Fact]
        public async Task NotifyActivationScheduled_runs_only_the_named_scheduled_cycle()
        {
            var (paid, _, cycle) = await CapturedScenario(6);
            try
            {
                // While the cycle is still on demand, the scheduled call answers an empty array.
                Assert.Equal("[]", await (await Post(Api + $"NotifyActivationScheduled?cycleid={cycle.ID}")).Content.ReadAsStringAsync()); // still on demand
                // Switching the cycle type directly in SQL makes the same call evaluate it.
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled} where \"ID\" = {cycle.ID}");
                var response = await Post(Api + $"NotifyActivationScheduled?cycleid={cycle.ID}");
                Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
                Assert.Equal(1L, await fx.Scalar($"select count(*) from \"EvaluationResult\" where \"CycleID\" = {cycle.ID} and \"TransactionId\" = '{paid}'"));
            }
            finally { await Disable(cycle.ID); }
        }

        /// <summary>A rule set as the admin rule builder writes it: parsed from rule text by the stand-in's parser, then serialized.</summary>
        static string Rules(string condition, string actions)
        {
            var asm = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "System.Workflow.Activities.Rules.Design.dll"));
            var parser = asm.GetType("System.Workflow.Activities.Rules.Parser").GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(RuleValidation), typeof(string[]) }, null)
                .Invoke(new object[] { new RuleValidation(typeof(CommissionElementData)), null });
            T Parse<T>(string method, string text) => (T)parser.GetType().InvokeMember(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, parser, new object[] { text });
            var ruleSet = new RuleSet();
            // Builds one rule named "Rule 1" from the parsed condition and the newline-separated
            // action statements.
            ruleSet.Rules.Add(new Rule("Rule 1", Parse<RuleExpressionCondition>("ParseCondition", condition), Parse<List<RuleAction>>("ParseStatementList", actions)));
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml)) new WorkflowMarkupSerializer().Serialize(writer, ruleSet);
            return xml.ToString();
        }

        [Fact]
        public async Task TrialCalculation_returns_the_rule_evaluation_and_stores_nothing()
        {
            // Only dealer T1 passes the condition. Its weight is its SpecialNumberCost converted
            // to double, so 12.
            var schema = await AddSchema(TypeOfCycle.OnDemand, 1, new Element { Name = "special number", Weight = 3, MaxWeight = "50", RulesQueries = "[]",
                Rules = Rules("this.DealerCode == \"T1\"", "this.IsEligible = true\nthis.CustomWeight = (Double)this.SpecialNumberCost") });
            // the trial runs over every enabled on-demand cycle: the other tests' (rule queries, no rule set) wait meanwhile
            var others = await fx.Scalar($"select string_agg(\"ID\"::text, ',') from \"Cycle\" where \"IsEnabled\" and \"CycleTypeId\" = {(int)TypeOfCycle.OnDemand} and \"ID\" <> {schema.CycleID}") as string;
            if (others != null) await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" in ({others})");
            try
            {
                // Two rows are posted; only T1 matches the rule.
                var response = await Post(Api + "TrialCalculation?_instantCommissionType=InstantSchema", new[]
                {
                    new Dictionary<string, string> { ["ID"] = "901", ["DealerCode"] = "T1", ["SpecialNumberCost"] = "12" },
                    new Dictionary<string, string> { ["ID"] = "902", ["DealerCode"] = "T2", ["SpecialNumberCost"] = "12" },
                });
                var text = await response.Content.ReadAsStringAsync();
                Assert.True(response.IsSuccessStatusCode, text);
                var result = Assert.Single(JArray.Parse(text));
                // The single result carries the amount 12 and the posted row's ID, 901, as its
                // masterDatumID.
                Assert.Equal((12.0, 901L), ((double)result["amount"], (long)result["masterDatumID"]));
                // A trial must leave no EvaluationResult rows for the schema.
                Assert.Equal(0L, await fx.Scalar($"select count(*) from \"EvaluationResult\" where \"SchemaID\" = {schema.ID}"));
            }
            finally
            {
                await Disable(schema.CycleID);
                // The other tests' cycles are enabled again even when the trial fails.
                if (others != null) await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = true where \"ID\" in ({others})");
            }
        }

        [Fact]
        public async Task AddCommissionData_stores_the_record_with_its_request()
        {
            var response = await Post(Api + "AddCommissionData?_instantCommissionType=SIMActivationData", new[] { new Dictionary<string, string>
                { ["StartDate"] = "2025-06-01", ["OrderId"] = "ACD-1", ["ContractId"] = "C-9", ["ServiceType"] = "Postpaid", ["CreatedBy"] = "R2000", ["SoldToParty"] = "100200", ["ServicePrice"] = "30" } });
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            // Each posted row gets its own result object, and its isSuccess must be true.
            Assert.True((bool)JArray.Parse(text).Single()["isSuccess"], text);
            // SingleAsync throws if no order, or more than one, has this OrderId.
            var order = await Db(ctx => ctx.OrderHistories.SingleAsync(o => o.OrderId == "ACD-1"));
            Assert.Equal("30", order.ServicePrice);
            // The request row is linked to the order through the order's MasterDatumID.
            Assert.Equal(1L, await fx.Scalar($"select count(*) from \"InstantCommissionRequest\" where \"CommissionDataId\" = {order.MasterDatumID}"));
        }

        [Fact]
        public async Task AddCommissionData_calculates_an_instant_activation_schema()
        {
            // spec 1 (InstantActivation): its base query reads the period's activation into the fact, then the element's rule decides
            await Db(ctx => { ctx.Add(new Activation { MasterDatum = new MasterDatum { Name = "Activation" }, IMSI = "4220210001", MSISDN = "96891110001",
                ActivationDate = DateTime.Now, ActivatedBy = "R2001", SoldTo = "D1000" }); return ctx.SaveChangesAsync(); });
            // The condition needs both the requester R2001 and the seeded MSISDN, so R2002's
            // request yields nothing.
            var schema = await AddSchema(TypeOfCycle.OnDemand, 1, new Element { Name = "instant", Weight = 3, MaxWeight = "50", RulesQueries = "[]",
                Rules = Rules("this.ComissionMerited == \"R2001\" && this.MSISDN == \"96891110001\"", "this.IsEligible = true\nthis.CustomWeight = 9") });
            try
            {
                // One request is sent per dealer, and each must still answer isSuccess true.
                foreach (var dealer in new[] { "R2001", "R2002" })
                {
                    var response = await Post(Api + "AddCommissionData?_instantCommissionType=InstantSchema", new[] { new Dictionary<string, string> { ["CreatedBy"] = dealer } });
                    var text = await response.Content.ReadAsStringAsync();
                    Assert.True(response.IsSuccessStatusCode && (bool)JArray.Parse(text).Single()["isSuccess"], text);
                }
                // one row, for the eligible requester, on the request's master datum
                Assert.Equal("R2001 9 1", await fx.Scalar($"select concat(e.\"Dealer\", ' ', e.\"Amount\", ' ', count(*) over ()) from \"EvaluationResult\" e join \"InstantCommissionRequest\" r " +
                    $"on r.\"ID\" = e.\"InstantCommissionRequestID\" and r.\"CommissionDataId\" = e.\"MasterDatumID\" where e.\"SchemaID\" = {schema.ID}"));
                Assert.Equal(1L, await fx.Scalar($"select count(*) from \"EvaluationResult\" where \"SchemaID\" = {schema.ID}"));

                // a rule that fails while it runs: the request answers the failure
                await Db(ctx => { ctx.Elements.Single(e => e.SchemaId == schema.ID).Rules = Rules("this.MSISDN.Substring(40) == \"x\"", "this.IsEligible = true"); return ctx.SaveChangesAsync(); });
                var failed = await Post(Api + "AddCommissionData?_instantCommissionType=InstantSchema", new[] { new Dictionary<string, string> { ["CreatedBy"] = "R2001" } });
                Assert.False((bool)JArray.Parse(await failed.Content.ReadAsStringAsync()).Single()["isSuccess"]);
            }
            finally { await Disable(schema.CycleID); }
        }

        [Fact]
        public async Task ConfirmCommission_locks_and_UnlockCommission_clears_the_lock()
        {
            // The cycle is disabled at once, so the transaction inserted below is the only one it
            // gets.
            var schema = await AddSchema(TypeOfCycle.Scheduled, 2);
            await Disable(schema.CycleID);
            long id = await Db(async ctx =>
            {
                var transaction = new CycleTransaction { CycleID = schema.CycleID, StartDate = DateTime.Now, RunDateTime = DateTime.Now };
                ctx.Add(transaction);
                await ctx.SaveChangesAsync();
                return transaction.ID;
            });
            async Task<string> Get(string url) => await (await fx.Client.GetAsync(url)).Content.ReadAsStringAsync();
            // Blocks on the scalar query. Convert.ToString of a boolean gives "True" or "False".
            string Lock() => Convert.ToString(fx.Scalar($"select \"CommissionLock\" from \"CycleTransaction\" where \"ID\" = {id}").Result);

            Assert.Equal("true", await Get(Api + $"ConfirmCommission?cycleTransactionID={id}"));
            Assert.Equal("True", Lock());
            // the calculator's own call: ExtendedServicesURL + "/Commission/..." lands at /Commission/...
            Assert.Equal("true", await Get($"/Commission/UnlockCommission?cycleTransactionID={id}"));
            Assert.Equal("False", Lock());
            // An unknown transaction id answers "false".
            Assert.Equal("false", await Get(Api + "ConfirmCommission?cycleTransactionID=-1"));
        }

        [Fact]
        public async Task DataManagers_store_the_SalesPoint_records_and_their_dump_trial()
        {
            // Each entry names a data-manager action, the dump type its trial is recorded under,
            // and a query showing that its record was stored.
            var jobs = new (string Action, int DumpType, Func<CommissionContext, Task<bool>> Stored)[]
            {
                ("OrderDataManager", (int)DumpType.SIMActivationData, ctx => ctx.OrderHistories.AnyAsync(o => o.OrderId == "DM-O-1" && o.ServicePrice == "25.5")),
                ("PaymentDataManager", (int)DumpType.OpenPaymentFieldSalesInfo, ctx => ctx.PaymentHistories.AnyAsync(p => p.PaymentId == "DM-P-1" && p.MasterDatumID > 0)),
                ("UpgradeDataManger", (int)DumpType.SIMUpgradeData, ctx => ctx.UpgradeHistories.AnyAsync(u => u.UpgradeId == "DM-U-1" && u.NewPlan == "P1")),
            };
            foreach (var job in jobs)
            {
                var response = await Post("/api/v1/CommissionDataManager/" + job.Action);
                Assert.True(response.IsSuccessStatusCode, job.Action + ": " + await response.Content.ReadAsStringAsync());
                Assert.True(await Db(job.Stored), job.Action);
                // the new trial (after the seeded one) carries the date of the last record fetched
                var trial = await Db(ctx => ctx.DumpTrials.Where(d => d.DumpTypeID == job.DumpType).OrderByDescending(d => d.ID).FirstAsync());
                Assert.True(trial.ID > 3, job.Action);
                // The trial's TargetDate must be today's date.
                Assert.Equal(DateTime.Today, trial.TargetDate);
            }
        }

        [Fact]
        public async Task DailyCommissionPrepare_runs_a_due_scheduled_cycle_and_skips_one_not_due()
        {
            // The first cycle last ran two days ago; the second has a LastRunDate set one day
            // ahead.
            var due = await AddSchema(TypeOfCycle.Scheduled, 2, lastRun: DateTime.Now.AddDays(-2));
            var notDue = await AddSchema(TypeOfCycle.Scheduled, 2, lastRun: DateTime.Now.AddDays(1));
            try
            {
                // the host's own Hangfire storage: its server picks the triggered job up
                GlobalConfiguration.Configuration.UsePostgreSqlStorage(o => o.UseNpgsqlConnection(fx.ConnectionString));
                // Trigger starts the registered recurring job now instead of waiting for its
                // schedule.
                new RecurringJobManager().Trigger("DailyCommissionPrepare");
                // the run ends by moving the due cycle's LastRunDate on
                for (int i = 0; i < 120 && (long)await fx.Scalar($"select count(*) from \"Cycle\" where \"ID\" = {due.CycleID} and \"LastRunDate\" > now() - interval '5 minutes'") == 0; i++)
                    await Task.Delay(500);
                Assert.Equal(1L, await fx.Scalar($"select count(*) from \"CycleTransaction\" where \"CycleID\" = {due.CycleID}"));
                Assert.Equal(0L, await fx.Scalar($"select count(*) from \"CycleTransaction\" where \"CycleID\" = {notDue.CycleID}"));
            }
            finally { await Disable(due.CycleID, notDue.CycleID); }
        }
    }
}
