// Backend results on the rows the program writes: reports, browsing filters, earnings names, channel-member
// criteria and the instant calculation, after a capture for two dealers calculated on demand by a rule query.
using System.Reflection;
using System.Text;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence;
using Microsoft.Extensions.DependencyInjection;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// Joins the "services" collection, so this class shares the collection's fixture with the
    /// other test classes in it.
    /// </summary>
    [Collection("services")]
    public class BackendResultsTests
    {
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;
        static readonly SemaphoreSlim once = new(1, 1);
        /// <summary>
        /// These are filled by Scenario: the seeded cycle, its single schema, the cycle transaction
        /// (ct) and that transaction's schema row (cts).
        /// </summary>
        static long cycleId, schemaId, ct, cts;
        /// <summary>
        /// Formatted once when the class is loaded and used both as the capture date and as each
        /// end of the date ranges.
        /// </summary>
        static readonly string day = DateTime.Today.ToString("yyyy-MM-dd");

        public BackendResultsTests(ServicesFixture fixture) { fx = fixture; }

        async Task<JToken> Send(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, Api + url);
            // Content is attached only when a body is given, so GET requests go out without one.
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            var response = await fx.Client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, url + ": " + text);
            var json = JToken.Parse(text);
            // Some actions answer a JSON string that itself holds JSON, so it is parsed a second
            // time. For example, the body "\"[1]\"" first yields the string "[1]" and then the
            // array. Any other token type is returned as it is.
            return json.Type == JTokenType.String ? JToken.Parse((string)json) : json;
        }

        /// <summary>
        /// Finds the property by name while ignoring case, because the responses differ in casing.
        /// The cast throws if the row is not an object.
        /// </summary>
        static double D(JToken row, string name) => (double)((JObject)row).GetValue(name, StringComparison.OrdinalIgnoreCase);
        static string S(JToken row, string name) => (string)((JObject)row).GetValue(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>Upgrades of R3000 (60: pays 6, SalesPoint takes it) and of R9000 (20: pays 2, a dealer SalesPoint refuses),
        /// calculated on demand by a rule query (10% above 5); the cycle is disabled afterwards so no other test's run reaches it.</summary>
        async Task Scenario()
        {
            await once.WaitAsync();
            try
            {
                // Every id is assigned before cycleId, which is set last; a failure partway
                // through leaves the scenario to run again.
                if (cycleId != 0) return;
                // Each upgrade belongs to a different dealer, with prices 60 and 20 given as
                // strings.
                await Send(HttpMethod.Post, "AddUpgradeHistoryData", new[]
                {
                    new { TransactionId = "BR-1", MSISDN = "96890000021", AccountId = "A21", NewPlanPrice = "60", DateTime = day, UserId = "R3000" },
                    new { TransactionId = "BR-2", MSISDN = "96890000022", AccountId = "A22", NewPlanPrice = "20", DateTime = day, UserId = "R9000" },
                });
                // The cycle is seeded after the capture, on the Upgrade activity type, under the
                // name that the earnings test expects back.
                var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.Upgrade, "backend results");
                // Disabling in finally holds even when ProcessOndemand fails.
                try { await Send(HttpMethod.Post, "ProcessOndemand", new[] { "BR-1", "BR-2" }); }
                finally { await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}"); }
                schemaId = cycle.Schemas.Single().ID;
                ct = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransaction\" where \"CycleID\" = {cycle.ID}"));
                cts = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransactionSchema\" where \"CycleTransactionID\" = {ct}"));
                cycleId = cycle.ID;
            }
            finally { once.Release(); }
        }

        [Fact]
        public async Task Reports_return_the_calculated_and_paid_amounts()
        {
            await Scenario();
            var earnings = await Send(HttpMethod.Get, "GetDealerEarningsReport?dealerCode=R3000");
            // 10% of R3000's 60 gives 6.
            Assert.Equal(6.0, D(earnings.Single(), "LastMonthTotalCommission"), 3);
            var instant = await Send(HttpMethod.Get, $"GetInstantCommissionReport?dateFrom={day}&dateTo={day}&dealerCode=R3000&groupType=NONE");
            Assert.Equal(("96890000021", 6.0), (S(instant.Single(), "IMSI"), D(instant.Single(), "Guaranteed")));
            var summary = await Send(HttpMethod.Get, $"GetCommissionSummaryReport?dateFrom={day}&dateTo={day}&dealerCode=R3000&groupType=BY_DEALER");
            Assert.Equal((6.0, 6.0), (D(summary.Single(), "CalculatedAmount"), D(summary.Single(), "PayoutAmount")));
            var totals = await Send(HttpMethod.Get, $"GetTotalPayoutCommissionsByStatus?dateFrom={day}&dateTo={day}&area=0&regionID=0&segmentId=0&dealer=R3000&paymentStatus=0&requesterId=0&cycleFrequencyId=0");
            // The indexer on "paymentStatusID" is case-sensitive, unlike D and S, so the key is
            // used exactly as the host writes it.
            Assert.Equal(6.0, D(totals.Single(t => (int)t["paymentStatusID"] == (int)PaymentStatusEnum.Payment_Transfered_Successfully), "PayoutAmount"), 3);
            // the report's Distributor column is the synced member's parent id (D1000 is member 1)
            await Send(HttpMethod.Post, "SyncChannelMembers?IsCommisisonElegeble=true");
            var payouts = await Send(HttpMethod.Get, $"GetPayoutCommissions?dateFrom={day}&dateTo={day}&dealer=R3000&area=0");
            Assert.Equal("1", S(payouts.First(p => S(p, "DealerCode") == "R3000"), "ParentName"));
        }

        [Fact]
        public async Task Browsing_filters_narrow_the_lists()
        {
            await Scenario();
            var cycles = await Send(HttpMethod.Get, $"GetCommissionCycles?dateFrom={day}&dateTo={day}&area=0&approvalStatus={(int)StatusEnum.Finalized}&schemaIdFilter={schemaId}");
            // Send does not change key case, and JSONPath is case-sensitive, so the lower-case
            // names "summaries" and "code" are the ones the host writes.
            Assert.Equal(new[] { "R3000" }, cycles.SelectTokens("$..summaries[*].code").Select(c => (string)c));
            // a distributor with an area keeps its dealers' results (R9000 is nobody's); R2000 is nobody's distributor; X7 is no member
            var listed = new List<string>();
            // Each distributor adds one entry: its summaries joined as "code amount" with commas,
            // or an empty string when nothing matches.
            foreach (var distributor in new[] { "D1000", "R2000", "X7" })
                listed.Add(string.Join(",", (await Send(HttpMethod.Get, $"GetCommissionCycles?dateFrom={day}&dateTo={day}&area=North&distributor={distributor}&schemaIdFilter={schemaId}"))
                    .SelectTokens("$..summaries[*]").Select(c => S(c, "code") + " " + S(c, "Total Commisssion Amount"))));
            Assert.Equal(new[] { "R3000 6.000", "", "" }, listed);
            var schemas = await Send(HttpMethod.Get, $"GetAllSchemasPerCommissionCycle?commissionCycleId={ct}&distributionChannelId=0&dealerCode=R3000&includeNonAchived=false");
            // The expected tuple is R3000's total of "6.000" and one merchant.
            Assert.Equal(("6.000", 1L), (S(schemas.Single(), "Total"), (long)schemas.Single()["numberOfMerchants"]));
            var summary = await Send(HttpMethod.Get, $"GetCommissionSummary?schemaId={schemaId}&columnsCount=2&commissionCycleTransactionId={cts}&dealerCode=R3000&includeNonAchived=false");
            // This response is read with upper-case names, unlike the cycle list above.
            Assert.Equal(new[] { "R3000" }, summary.SelectTokens("$..EvaluationResults[*].Dealer").Select(c => (string)c));
        }

        [Fact]
        public async Task Earnings_details_carry_the_cycle_and_schema_names()
        {
            await Scenario();
            var details = await Send(HttpMethod.Get, $"GetCommissionEarningsDetails?schemaId={schemaId}&commissionCycleTransactionId={ct}&dealerCode=R3000");
            // The details row names the seeded cycle, the schema "Prepaid" and the amount 6 (10%
            // of 60).
            Assert.Equal(("backend results", "Prepaid", 6.0), (S(details.Single(), "Cycle"), S(details.Single(), "Schema"), D(details.Single(), "CommissionAmount")));
        }

        [Fact]
        public async Task Synced_channel_members_keep_each_criterion_under_its_own_id()
        {
            // A JSON boolean token prints as "True" in Newtonsoft, so the text is lower-cased
            // before it is compared.
            Assert.Equal("true", (await Send(HttpMethod.Post, "SyncChannelMembers?IsCommisisonElegeble=true")).ToString().ToLower());
            // the key is the criterion's id followed by the member's in ten digits: criteria 1 and 3 of member 2, 2 of member 3, ...,
            // 300000000 of member 6 (whose plain join would not fit an int)
            Assert.Equal("10000000002,20000000003,30000000002,40000000004,50000000005,70000000001,3000000000000000006", await fx.Scalar("select string_agg(\"ID\"::text, ',' order by \"ID\") from \"ChannelMembersCriteria\""));
        }

        [Fact]
        public async Task An_exported_configuration_imports_back_as_new_cycles()
        {
            await Scenario();
            // The second cycle is disabled at once, so it only serves as export material.
            var second = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.Upgrade, "backend results second");
            await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {second.ID}");
            // Only the two cycles of this test are kept from the full export, matched on the
            // lower-case "id".
            var export = new JArray(((JArray)await Send(HttpMethod.Get, "GetCyclesConfigurations")).Where(c => (long)c["id"] == cycleId || (long)c["id"] == second.ID));
            foreach (var cycle in export)
            {
                cycle["id"] = 0;
                cycle["name"] += " imported";
                // Each cycle, schema and element id, and each link to its parent, is set to zero.
                // The test then expects SetCyclesConfigurations to produce new cycles under the "
                // imported" names instead of touching the exported ones.
                foreach (var schema in cycle["schemas"]) { schema["id"] = schema["cycleID"] = 0; foreach (var element in schema["elements"]) element["id"] = element["schemaId"] = 0; }
            }
            Assert.Equal("true", (await Send(HttpMethod.Post, "SetCyclesConfigurations", export)).ToString().ToLower());
            // The joins count elements named "Prepaid 10%" under the two imported cycle names, so
            // 2 means one such element in each.
            Assert.Equal(2L, await fx.Scalar("select count(*) from \"Cycle\" c join \"Schema\" s on s.\"CycleID\" = c.\"ID\" join \"Element\" e on e.\"SchemaId\" = s.\"ID\" " +
                "where c.\"Name\" in ('backend results imported', 'backend results second imported') and e.\"Name\" = 'Prepaid 10%'"));
        }

        [Fact]
        public async Task ProcessInstantCalculation_returns_the_calculated_amounts()
        {
            // an on-demand schema on the order-history specification (4) whose element rule pays 7 for each order
            var asm = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "System.Workflow.Activities.Rules.Design.dll"));
            // Reflection builds the non-public Parser from the design assembly. Its RuleValidation
            // is bound to CommissionElementData, so "this" in the rule text refers to that type.
            var parser = asm.GetType("System.Workflow.Activities.Rules.Parser").GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(RuleValidation), typeof(string[]) }, null)
                .Invoke(new object[] { new RuleValidation(typeof(CommissionElementData)), null });
            // Calls a non-public parser method by name on one text argument and casts the result.
            T Parse<T>(string method, string text) => (T)parser.GetType().InvokeMember(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, parser, new object[] { text });
            var ruleSet = new RuleSet();
            // The condition "this.ID >= 0" holds for every order with a non-negative id, so each
            // such order is eligible with a weight of 7.
            ruleSet.Rules.Add(new Rule("Rule 1", Parse<RuleExpressionCondition>("ParseCondition", "this.ID >= 0"), Parse<List<RuleAction>>("ParseStatementList", "this.IsEligible = true\nthis.CustomWeight = 7")));
            var xml = new StringBuilder();
            // The rule set is serialized to workflow XML, and that text becomes the element's
            // Rules.
            using (var writer = XmlWriter.Create(xml)) new WorkflowMarkupSerializer().Serialize(writer, ruleSet);
            var cycle = new Cycle { Name = "backend results instant", FrequencyId = 1, CycleTypeId = (long)TypeOfCycle.OnDemand, IsEnabled = true, CreationDate = DateTime.Now, UpdatedDate = DateTime.Now, ChannelMemberType = "2",
                Schemas = new List<EVBERO.CommissionEngine.Core.Domain.Schema> { new() { Name = "orders", Active = true, CalculationSpecificationID = 4, Query = "", CommissionMerited = "dealer",
                    Elements = new List<Element> { new() { Name = "per order", Weight = 1, MaxWeight = "50", RulesQueries = "[]", Rules = xml.ToString() } } } } };
            // The cycle graph is saved through a scoped CommissionContext, which is disposed right
            // after SaveChangesAsync.
            using (var scope = fx.Provider.CreateScope()) { var db = scope.ServiceProvider.GetRequiredService<CommissionContext>(); db.Add(cycle); await db.SaveChangesAsync(); }
            try
            {
                var dealers = await Send(HttpMethod.Get, "ProcessInstantCalculation");
                // the stand-in's order of R2000 comes back with its amount
                var orders = dealers.Single(d => S(d, "ChannelCode") == "R2000")["orders"]["orderHistories"];
                // The single order's totalCommissionAmount must be 7, compared to three decimal
                // places.
                Assert.Equal(7.0, D(orders.Single(), "totalCommissionAmount"), 3);
            }
            finally { await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}"); }
        }
    }
}
