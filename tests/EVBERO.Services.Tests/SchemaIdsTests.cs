// The ids of the backend's schema list, as the pending-commission page hands them on, with a cycle transaction of two schemas.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// This class shares the host and database with the other test classes in the same collection,
    /// which run one after another.
    /// </summary>
    [Collection("services")]
    public class SchemaIdsTests
    {
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;

        public SchemaIdsTests(ServicesFixture fixture) { fx = fixture; }

        /// <summary>
        /// The HTTP method is a parameter because the schema listing and SIM pack are GET calls.
        /// The body is optional and sent as JSON.
        /// </summary>
        async Task<string> Ok(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            var response = await fx.Client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, url + ": " + text);
            return text;
        }

        /// <summary>
        /// The name is matched case-insensitively, so Pascal or camel case both work. A missing
        /// property makes the cast throw.
        /// </summary>
        static long Id(JToken row, string name) => (long)((JObject)row).GetValue(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Each schema evaluates IDS-1 into its own row, and the cycle-transaction schema id
        /// selects that row.
        /// </summary>
        Task<object> Status(long cts) => fx.Scalar($"select \"StatusID\" from \"EvaluationResult\" where \"TransactionId\" = 'IDS-1' and \"CycleTransactionSchemasId\" = {cts}");

        [Fact]
        public async Task Schema_list_ids_reach_the_rows_of_their_own_schema()
        {
            // The record IDS-1 for R2000 at 60 is stored on the host.
            await Ok(HttpMethod.Post, Api + "AddPostpaidHistoryData", new[] { new { OrderId = "IDS-1", MSISDN = "96890000011", AccountId = "A11", UserId = "R2000", PlanName = "Max", PlanCode = "M1", PlanPrice = "60", DateTime = DateTime.Today.ToString("yyyy-MM-dd") } });
            // a record type that no other test's cycle reads
            const long infoType = (long)ActivityTypeEnums.Postpaid;
            // The capture is set to the Postpaid type, which the seeded cycle reads.
            await fx.Scalar($"update \"CommissionInfoCapture\" set \"CommissionInfoTypesRef\" = {infoType} where \"RecordId\" = 'IDS-1'");
            // schema ids well apart from the cycle-transaction-schema ids
            await fx.Scalar("select setval(pg_get_serial_sequence('\"Schema\"', 'ID'), (select coalesce(max(\"ID\"), 0) + 100 from \"CycleTransactionSchema\"))");
            // After the sequence jump, this seed's schema and schema B get ids at least 100 past
            // every cycle-transaction schema id. Confusing one kind of id for the other then finds
            // no row instead of a wrong one by chance.
            var cycle = await fx.SeedOnDemandCycle(infoType, "ids two schemas");
            // Schema A is the seed's only schema.
            var schemaA = cycle.Schemas.Single();
            Schema schemaB;
            using (var scope = fx.Provider.CreateScope())
            {
                // Schema B is added through the unit of work in its own scope. It reuses A's
                // RulesQueries, so both schemas evaluate IDS-1, but under the element name "Bonus
                // B".
                schemaB = await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Schemas.AddAsync(new Schema
                {
                    CycleID = cycle.ID, Name = "Postpaid B", Active = true, CalculationSpecificationID = 1, Query = "", CommissionMeritedClassId = "2", PaymentMethod = 1, CreatedBy = "test",
                    Elements = new List<Element> { new Element { Name = "Bonus B", RulesQueries = schemaA.Elements.Single().RulesQueries, IsHidden = false, CreatedBy = "test" } }
                });
            }
            try
            {
                // The cycle is made Scheduled, then the host is notified and creates the cycle
                // transaction.
                await fx.Scalar($"update \"Cycle\" set \"CycleTypeId\" = {(int)TypeOfCycle.Scheduled} where \"ID\" = {cycle.ID}");
                await Ok(HttpMethod.Post, $"/api/v1/Commission/NotifyActivationScheduled?cycleid={cycle.ID}");
                var ct = Convert.ToInt64(await fx.Scalar($"select \"ID\" from \"CycleTransaction\" where \"CycleID\" = {cycle.ID}"));

                // each row: CommissionCycleTransactionId = its cycle-transaction schema, SchemaId = that schema's own id
                var rows = JArray.Parse(await Ok(HttpMethod.Get, Api + $"GetAllSchemasPerCommissionCycle?commissionCycleId={ct}&distributionChannelId=0&dealerCode=R2000&includeNonAchived=false"));
                // The expected order relies on B's id being above A's, since B came from the same
                // sequence later. Each schema appears exactly once.
                Assert.Equal(new[] { schemaA.ID, schemaB.ID }, rows.Select(r => Id(r, "SchemaId")).OrderBy(x => x));
                // Every row's CommissionCycleTransactionId must be a cycle-transaction schema row
                // whose SchemaID is that row's own SchemaId.
                foreach (var row in rows)
                    Assert.Equal(Id(row, "SchemaId"), Convert.ToInt64(await fx.Scalar($"select \"SchemaID\" from \"CycleTransactionSchema\" where \"ID\" = {Id(row, "CommissionCycleTransactionId")}")));
                // Each schema's cycle-transaction schema id is kept for the status and SIM pack
                // calls, which take that id and not the schema's.
                long ctsA = Id(rows.Single(r => Id(r, "SchemaId") == schemaA.ID), "CommissionCycleTransactionId");
                long ctsB = Id(rows.Single(r => Id(r, "SchemaId") == schemaB.ID), "CommissionCycleTransactionId");

                // the page's dealer reject and SIM pack: (cycle transaction, cycle-transaction schema)
                Assert.Equal("true", await Ok(HttpMethod.Post, Api + $"ChangeEvaluationResultStatus?cycleTransactionID={ct}&schemaID={ctsB}&status={(int)StatusEnum.Rejected}&changedBy=test", new[] { "R2000" }));
                // Rejecting through schema B's row changes B's result only, and A's stays as it
                // was.
                Assert.Equal((long)StatusEnum.Rejected, await Status(ctsB));
                Assert.NotEqual((long)StatusEnum.Rejected, await Status(ctsA));
                // The SIM pack call is given A's cycle-transaction schema.
                var sims = JArray.Parse(await Ok(HttpMethod.Get, Api + $"GetCommissionSimsPack?commissionCycle={ct}&schemaId={ctsA}&dealerCode=R2000"));
                // The single element name asserted, with no "Bonus B" among the element amounts,
                // shows that the SIM pack read schema A's row.
                Assert.Equal(new[] { "Prepaid 10%" }, ((JObject)((JObject)sims.Single()).GetValue("ElementAmounts", StringComparison.OrdinalIgnoreCase)).Properties().Select(p => p.Name));

                // the page's schema approval: (cycle-transaction schema, schema) pays schema A only
                var approve = JObject.Parse(await Ok(HttpMethod.Post, Api + $"ApproveCycleTransactionSchema?commissionTransactionId={ctsA}&schemaId={schemaA.ID}&approvedBy=test&includeNonAchived=false"));
                // Approval pairs the cycle-transaction schema with the schema's own id.
                Assert.True((bool)approve["isSuccess"], approve.ToString());
                // A's result is finalized while B's rejection stands.
                Assert.Equal((long)StatusEnum.Finalized, await Status(ctsA));
                Assert.Equal((long)StatusEnum.Rejected, await Status(ctsB));

                // earnings details: (schema, cycle transaction)
                var earnings = JArray.Parse(await Ok(HttpMethod.Get, Api + $"GetCommissionEarningsDetails?schemaId={schemaA.ID}&commissionCycleTransactionId={ct}&dealerCode=R2000"));
                // The earnings call takes the schema id with the cycle transaction itself. The
                // amount is compared to three decimal places.
                Assert.Equal(6.0, (double)((JObject)earnings.Single()).GetValue("CommissionAmount", StringComparison.OrdinalIgnoreCase), 3);
            }
            finally
            {
                // The cycle is disabled, and IDS-1's results are back-dated, even when an
                // assertion failed.
                await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}");
                // out of today's cycle lists, which other tests read
                await fx.Scalar("update \"EvaluationResult\" set \"CreationDate\" = \"CreationDate\" - interval '40 days' where \"TransactionId\" = 'IDS-1'");
            }
        }
    }
}
