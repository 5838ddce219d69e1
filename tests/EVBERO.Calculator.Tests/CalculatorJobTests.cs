/*
 * Runs the calculator's service paths end to end against a throwaway PostgreSQL database. The
 * fixture builds it the way the host builds its services and drops it afterwards. Each test seeds
 * a cycle and schema on a seeded handler specification, calls InstantCommissionService or
 * CommissionBusinessLogic.RunDueScheduledCycles in its own DI scope, and then reads the rows
 * written back. Rule sets are built from rule text and serialized, as the admin side stores them.
 * SalesPoint stands in for the channel-member service that scheduled runs call, through
 * environment variables. The class fixture shares one database among all tests, so each test keys
 * its data by fresh IDs or GUID-based names.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Workflow.Activities.Rules;
using AutoMapper;
using EVBERO.CommissionEngine.BusinessLogic.CalculatorManager;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.ExtentionServices.Services.Implementation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.Calculator.Tests
{
    // One PostgreSQL database (ce_calc_*) for the calculator jobs, built as the host builds the services.
    public class CalculatorDatabase : IAsyncLifetime
    {
        /// <summary>
        /// TEST_PG overrides the server connection; it has no Database part, as one is appended per
        /// use.
        /// </summary>
        private static readonly string BaseConnection = Environment.GetEnvironmentVariable("TEST_PG") ?? "Host=127.0.0.1;Port=5432;Username=ce;Password=ce";
        /// <summary>
        /// Twelve hex characters of a GUID give each fixture its own database, so parallel runs do
        /// not collide.
        /// </summary>
        private readonly string name = "ce_calc_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public ServiceProvider Services { get; private set; }

        public async Task InitializeAsync()
        {
            // The connection string and provider switches are handed over through the environment,
            // so they are set before the persistence services are added.
            Environment.SetEnvironmentVariable("CommissionEngineConnectionString", BaseConnection + ";Database=" + name);
            Environment.SetEnvironmentVariable("EnableMysql", "false");
            Environment.SetEnvironmentVariable("EnablePostgreSQL", "true");
            Environment.SetEnvironmentVariable("AuditDisabled", "true");
            var services = new ServiceCollection();
            services.AddLogging();
            // ensureDBCreated builds the schema in the new database, including the seeded handler
            // specifications that AddSchema looks up.
            await services.AddCommissionEnginePersistenceServicesAsync(ensureDBCreated: true);
            services.AddSingleton<EVBERO.Utilities.ILogger, EVBERO.Utilities.Logger>();
            // Only the two maps the calculator services use are configured here.
            services.AddSingleton<IMapper>(new MapperConfiguration(c =>
            {
                c.CreateMap<Cycle, CommissionCycleView>();
                c.CreateMap<DealerSuspension, SuspensionList>();
            }).CreateMapper());
            services.AddScoped<ICommissionInstantManager, CommissionInstantManager>();
            services.AddScoped<InstantCommissionService>();
            Services = services.BuildServiceProvider();
        }

        public async Task DisposeAsync()
        {
            await Services.DisposeAsync();
            // Pooled connections would keep the database open, so the pools are cleared before the
            // drop. The drop runs from the postgres maintenance database, and WITH (FORCE) ends
            // any session still attached.
            NpgsqlConnection.ClearAllPools();
            await using var connection = new NpgsqlConnection(BaseConnection + ";Database=postgres");
            await connection.OpenAsync();
            await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection).ExecuteNonQueryAsync();
        }
    }

    public class CalculatorJobTests : IClassFixture<CalculatorDatabase>
    {
        private const string Assembly = "EVBERO.CommissionEngine.Core.Calculator.dll";
        private readonly CalculatorDatabase db;

        public CalculatorJobTests(CalculatorDatabase db) => this.db = db;

        /// <summary>
        /// Each call gets a fresh scope and CommissionContext, so reads in a later call come from
        /// the database rather than from an earlier context's tracked entities.
        /// </summary>
        private async Task<T> Run<T>(Func<IServiceProvider, CommissionContext, Task<T>> work)
        {
            using var scope = db.Services.CreateScope();
            return await work(scope.ServiceProvider, scope.ServiceProvider.GetRequiredService<CommissionContext>());
        }

        private static async Task<Schema> AddSchema(CommissionContext ctx, TypeOfCycle cycleType, string handlerType, string className, Element element, Action<Cycle> cycleSetup = null)
        {
            // the seeded handler row of this type that names the class (the handlers and history plug-ins are in the calculator assembly)
            var spec = await ctx.SchemaCalculationSpecifications.OrderBy(s => s.ID).FirstAsync(s => s.SchemaHandlerType == handlerType && s.ClassName.EndsWith("." + className));
            // The handler classes must load from the calculator assembly with an empty base path;
            // if another spec is picked, this fails first.
            Assert.Equal((Assembly, ""), (spec.AssemblyPath, spec.BasePath));
            // The cycle is daily, and its GUID name keeps the schemas of different tests apart in
            // the shared database.
            var cycle = new Cycle { Name = "calc " + Guid.NewGuid().ToString("N"), FrequencyId = (long)FrequencyEnum.Daily, CycleTypeId = (long)cycleType, IsEnabled = true, CreationDate = DateTime.Now, UpdatedDate = DateTime.Now, ChannelMemberSalesType = "HT1", ChannelMemberType = "HT1" };
            // cycleSetup runs before the save, so changes such as LastRunDate or IsEnabled are
            // stored with the cycle.
            cycleSetup?.Invoke(cycle);
            var schema = new Schema { Name = "schema " + cycle.Name, Active = true, Cycle = cycle, CalculationSpecification = spec, Query = "", CommissionMerited = "dealer", BrandId = 1 };
            if (element != null)
            {
                // The element points at the schema, so one SaveChanges stores the cycle, schema
                // and element together.
                element.Schema = schema;
                ctx.Add(element);
            }
            ctx.Add(schema);
            await ctx.SaveChangesAsync();
            return schema;
        }

        // A rule set as the admin RuleBuilder writes it: parsed from rule text, then serialized.
        private static string Rules(string condition, string actions, Type factType = null)
        {
            // The parser works against the fact type, CommissionElementData unless given, so rule
            // text naming another type's members fails to parse.
            object parser = RuleSetTests.Parser(factType ?? typeof(CommissionElementData));
            var ruleSet = new RuleSet();
            // Actions are newline-separated statements, and the whole set holds one rule named
            // "Rule 1".
            ruleSet.Rules.Add(new Rule("Rule 1", RuleSetTests.Invoke<RuleExpressionCondition>(parser, "ParseCondition", condition), RuleSetTests.Invoke<List<RuleAction>>(parser, "ParseStatementList", actions)));
            return RuleSetTests.Serialize(ruleSet);
        }

        [Fact]
        public async Task TrialReturnsTheEvaluationTheRulesGive()
        {
            // An OnDemand instant-activation schema whose rule marks dealer D1 eligible, sets the
            // custom weight from SpecialNumberCost, and then halts.
            await Run(async (sp, ctx) => await AddSchema(ctx, TypeOfCycle.OnDemand, "InstantActivation", "InstantActivationCommissionSchemaHandler", new Element
            {
                Name = "special number", Weight = 3, MaxWeight = "50", RulesQueries = "[]",
                Rules = Rules("this.DealerCode == \"D1\"", "this.IsEligible = true\nthis.CustomWeight = (Double)this.SpecialNumberCost\nHalt")
            }));

            // Record 101 has dealer D1 and passes the condition; record 102 has D2 and fails it,
            // so it gives no result.
            var eligible = await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().CalculateOrderCommission(InstantCommissionTypeEnum.InstantSchema,
                new Dictionary<string, string> { ["ID"] = "101", ["DealerCode"] = "D1", ["SpecialNumberCost"] = "12" }));
            var notEligible = await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().CalculateOrderCommission(InstantCommissionTypeEnum.InstantSchema,
                new Dictionary<string, string> { ["ID"] = "102", ["DealerCode"] = "D2", ["SpecialNumberCost"] = "12" }));

            var result = Assert.Single(eligible);
            // The expected amount is the custom weight: SpecialNumberCost 12 gives Amount 12, not
            // Weight 3.
            Assert.Equal(12, result.Amount);
            Assert.Equal(101, result.MasterDatumID);
            Assert.Empty(notEligible);
            // A trial returns its evaluations without storing them, so no EvaluationResults row
            // exists for 101.
            Assert.Equal(0, await Run((sp, ctx) => ctx.EvaluationResults.CountAsync(e => e.MasterDatumID == 101)));
        }

        [Fact]
        public async Task InstantCalculationWritesEvaluationResultsForTheCapturedRecords()
        {
            string recordId = "R" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var schema = await Run(async (sp, ctx) =>
            {
                // Two captures pass the query's Amount > 5 filter, but only the one whose RecordId
                // is the paid record may be written; the other, recordId + "x", checks that the
                // run is scoped to that record.
                ctx.AddRange(new CommissionInfoCapture { RecordId = recordId, DealerCode = "D1", Amount = 10, RecordDate = DateTime.Now },
                             new CommissionInfoCapture { RecordId = recordId + "x", DealerCode = "D1", Amount = 10, RecordDate = DateTime.Now });
                var element = new Element { Name = "capture", Weight = 1, MaxWeight = "0" };
                var s = await AddSchema(ctx, TypeOfCycle.OnDemand, "OrderHistory", "OrderHistoryCommissionSchemaHandler.Plugin", element);
                // The query embeds the schema ID, so it is set after AddSchema and stored by the
                // second SaveChanges on the same tracked element.
                element.RulesQueries = Newtonsoft.Json.JsonConvert.SerializeObject(new[] {
                    "SELECT now(), 'System', now(), 'System', {3}, " + s.ID + ", \"CIC\".\"Amount\" * 2, now(), now(), \"CIC\".\"DealerCode\", (SELECT MIN(\"ID\") FROM \"Status\"), {0}, false, '', '', 0, 0, '', \"CIC\".\"ID\", {1}, {2}, \"CIC\".\"RecordId\" FROM \"CommissionInfoCapture\" \"CIC\" WHERE \"CIC\".\"Amount\" > 5;" });
                await ctx.SaveChangesAsync();
                return s;
            });

            var schemas = await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().PayInstantCommission(recordId));

            var written = await Run((sp, ctx) => ctx.EvaluationResults.Where(e => e.SchemaID == schema.ID).ToListAsync());
            var row = Assert.Single(written);
            Assert.Equal(recordId, row.TransactionId);
            // The query doubles the captured amount: 10 * 2 gives 20.
            Assert.Equal(20, row.Amount);
            // The written row must link to the CycleTransactionSchemas entry returned for this
            // schema.
            Assert.Contains(schemas, s => s.SchemaID == schema.ID && s.ID == row.CycleTransactionSchemasId);
        }

        [Fact]
        public async Task AddCommissionDataStoresValidRecordsAndStopsAtAnInvalidOne()
        {
            string upgradeId = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A valid SIM upgrade record; the ID prefix keeps its rows apart from other tests.
            Dictionary<string, string> Upgrade(string id) => new Dictionary<string, string> { ["UpgradeId"] = id, ["NewPrice"] = "20", ["NewPlan"] = "P2", ["OldPlan"] = "P1", ["UpgradeBy"] = "D1", ["UpgradeDate"] = "2024-05-01", ["SoldToParty"] = "D1" };
            var invalid = Upgrade(upgradeId + "b");
            // The middle record lacks NewPlan, so validation must stop there and must not store
            // the third record.
            invalid.Remove("NewPlan");

            var result = await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().ValidateAndAddCommissionData(InstantCommissionTypeEnum.SIMUpgradeData, new List<Dictionary<string, string>> { Upgrade(upgradeId), invalid, Upgrade(upgradeId + "c") }));

            Assert.False(result.IsSuccess);
            Assert.Contains("NewPlan", result.ErrorMessage);
            // The failing input is returned as the same dictionary instance, so a caller can tell
            // which record failed.
            Assert.Same(invalid, result.DataInput);
            var stored = Assert.Single(await Run((sp, ctx) => ctx.UpgradeHistories.Where(u => u.UpgradeId.StartsWith(upgradeId)).ToListAsync()));
            // Only the first record is stored, with "2024-05-01" parsed as 1 May 2024.
            Assert.Equal((upgradeId, new DateTime(2024, 5, 1)), (stored.UpgradeId, stored.UpgradeDate));
            var requests = await Run((sp, ctx) => ctx.InstantCommissionRequests.Where(r => r.RequestDetails.Contains(upgradeId)).OrderBy(r => r.ID).ToListAsync());
            // One request is logged for each record processed: the stored one links to its data,
            // and the invalid one has a LogId. The third record was never reached.
            Assert.Equal(2, requests.Count);
            Assert.Equal(stored.MasterDatumID, requests[0].CommissionDataId);
            Assert.NotNull(requests[1].LogId);
        }

        [Fact]
        public async Task ConfirmLocksAndUnlockClearsTheCommissionLock()
        {
            long id = await Run(async (sp, ctx) =>
            {
                // A scheduled Dealer schema with its cycle disabled, and one transaction on that
                // cycle whose lock the test toggles.
                var schema = await AddSchema(ctx, TypeOfCycle.Scheduled, "Dealer", "DealerBaseCommissionSchemaHandler", null, c => c.IsEnabled = false);
                var transaction = new CycleTransaction { CycleID = schema.CycleID, StartDate = DateTime.Now, RunDateTime = DateTime.Now };
                ctx.Add(transaction);
                await ctx.SaveChangesAsync();
                return transaction.ID;
            });
            async Task<bool?> Lock() => await Run((sp, ctx) => ctx.CycleTransactions.Where(t => t.ID == id).Select(t => t.CommissionLock).SingleAsync());

            Assert.True(await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().ConfirmCommission(id)));
            Assert.True(await Lock());
            // Confirming an already locked transaction returns false, and unlocking returns true
            // and clears the lock.
            Assert.False(await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().ConfirmCommission(id)));
            Assert.True(await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().UnlockCommission(id)));
            Assert.False(await Lock());
            // Unlocking a transaction ID that does not exist returns false.
            Assert.False(await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().UnlockCommission(-1)));
            // confirmations at once (the second time on warm connections): only one takes the lock
            for (int round = 0; round < 2; round++)
            {
                // Two confirmations on separate tasks and scopes must not both see the transaction
                // unlocked; the unlock after each round resets it for the next.
                var taken = await Task.WhenAll(Enumerable.Range(0, 2).Select(_ => Task.Run(() => Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().ConfirmCommission(id)))));
                Assert.Single(taken, t => t);
                await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().UnlockCommission(id));
            }
        }

        [Fact]
        public async Task DailyRunRunsADueCycleAndSkipsOneNotDue()
        {
            // Daily cycles: the one run two days ago is due, and the one whose last run is set a
            // day ahead is not.
            var due = await Run((sp, ctx) => AddSchema(ctx, TypeOfCycle.Scheduled, "Dealer", "DealerBaseCommissionSchemaHandler", null, c => c.LastRunDate = DateTime.Now.AddDays(-2)));
            var notDue = await Run((sp, ctx) => AddSchema(ctx, TypeOfCycle.Scheduled, "Dealer", "DealerBaseCommissionSchemaHandler", null, c => c.LastRunDate = DateTime.Now.AddDays(1)));

            // The channel member D1 lists the due schema's ID as its commission schema code in
            // Commission_Criteria.
            using (SalesPoint($"[{{\"id\":1,\"name\":\"Dealer One\",\"channel_member_code\":\"D1\",\"lp_hierarchy_type\":\"Dealer\",\"lp_hierarchy_type_id\":\"HT1\",\"is_direct\":true,\"Commission_Criteria\":[{{\"commission_schema_code\":\"{due.ID}\",\"commission_schema_name\":\"s\"}}]}}]"))
            using (var scope = db.Services.CreateScope())
                await CommissionBusinessLogic.RunDueScheduledCycles(scope.ServiceProvider);

            var cycles = await Run((sp, ctx) => ctx.Cycles.AsNoTracking().Where(c => c.ID == due.CycleID || c.ID == notDue.CycleID).ToDictionaryAsync(c => c.ID));
            Assert.Equal(1, await Run((sp, ctx) => ctx.CycleTransactions.CountAsync(t => t.CycleID == due.CycleID)));
            // the run found nothing to pay; its transaction is still completed
            Assert.True(await Run((sp, ctx) => ctx.CycleTransactions.AnyAsync(t => t.CycleID == due.CycleID && t.IsCompleted && t.EndDate > DateTime.Today)));
            // The due cycle's LastRunDate moves to the run time, within five minutes of now.
            Assert.True(cycles[due.CycleID].LastRunDate > DateTime.Now.AddMinutes(-5));
            Assert.Equal(0, await Run((sp, ctx) => ctx.CycleTransactions.CountAsync(t => t.CycleID == notDue.CycleID)));
            // The cycle that was not due keeps its future LastRunDate and gets no transaction.
            Assert.True(cycles[notDue.CycleID].LastRunDate > DateTime.Now.AddHours(12));
        }

        [Fact]
        public async Task DailyRunCalculatesTheDueScheduledOrderHistoryOfEachDealer()
        {
            // a spec-7 schema (Scheduled Order History) on a due cycle, three orders stored as the data manager stores them
            var schema = await Run((sp, ctx) => AddSchema(ctx, TypeOfCycle.Scheduled, "OrderHistory", "ScheduledOrderSchemaHandler.Plugin", new Element { Name = "orders", Weight = 1, MaxWeight = "0", RulesQueries = "[]",
                Rules = Rules("this.PlanPrice > 20", "this.IsEligible = true\nthis.CustomWeight = this.PlanPrice * 0.5", typeof(CommissionOrderHistoryData)) }, c => c.LastRunDate = DateTime.Now.AddDays(-2)));
            // Three orders are added through the data manager: H1 at 30, H2 at 50 and H2 at 10.
            // The OrderId includes the schema ID so that reruns on the shared database do not
            // clash.
            foreach (var (dealer, price) in new[] { ("H1", "30"), ("H2", "50"), ("H2", "10") })
                await Run((sp, ctx) => sp.GetRequiredService<InstantCommissionService>().ValidateAndAddCommissionData(InstantCommissionTypeEnum.SIMActivationData, new List<Dictionary<string, string>> { new()
                    { ["OrderId"] = $"O{schema.ID}-{price}", ["ContractId"] = "C1", ["ServiceType"] = "Postpaid", ["ServicePrice"] = price, ["CreatedBy"] = dealer, ["StartDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["SoldToParty"] = "S1" } }));

            // Builds one channel-member JSON object whose commission criteria name this schema, so
            // both dealers are calculated under it.
            string Member(string code) => $"{{\"id\":1,\"name\":\"{code}\",\"channel_member_code\":\"{code}\",\"lp_hierarchy_type\":\"Dealer\",\"lp_hierarchy_type_id\":\"HT1\",\"is_direct\":true,\"Commission_Criteria\":[{{\"commission_schema_code\":\"{schema.ID}\",\"commission_schema_name\":\"s\"}}]}}";
            using (SalesPoint($"[{Member("H1")},{Member("H2")}]"))
            using (var scope = db.Services.CreateScope())
                await CommissionBusinessLogic.RunDueScheduledCycles(scope.ServiceProvider);

            var results = await Run((sp, ctx) => ctx.EvaluationResults.Where(e => e.SchemaID == schema.ID).OrderBy(e => e.Dealer).ToListAsync());
            // At PlanPrice * 0.5, H1's 30 gives 15 and H2's 50 gives 25, while H2's 10 fails
            // PlanPrice > 20. That leaves one result for each dealer.
            Assert.Equal(new[] { "H1 15", "H2 25" }, results.Select(e => $"{e.Dealer} {e.Amount}"));
        }

        // A one-route SalesPoint answering the channel-member call that the scheduled run makes.
        private static IDisposable SalesPoint(string channelMembers)
        {
            // Same free-port probe as the listener above: the OS picks the port, and the probe
            // lets go of it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                // GetContextAsync throws once the listener is disposed, so the catch ends the loop
                // and the background task.
                while (listener.IsListening)
                {
                    try
                    {
                        var context = await listener.GetContextAsync();
                        // Only paths ending in GetChannelMemberProfile get the given members;
                        // every other call gets an empty JSON array.
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.EndsWith("GetChannelMemberProfile") ? channelMembers : "[]");
                        context.Response.ContentType = "application/json";
                        await context.Response.OutputStream.WriteAsync(body);
                        context.Response.Close();
                    }
                    catch (Exception) { return; }
                }
            });
            // These settings point the scheduled run at this listener; they stay in the
            // environment after the listener is disposed.
            Environment.SetEnvironmentVariable("SalesPointApiURL", $"http://127.0.0.1:{port}/");
            Environment.SetEnvironmentVariable("SalesPointApiBearerToken", "test");
            Environment.SetEnvironmentVariable("SalesPointApiKey", "test");
            Environment.SetEnvironmentVariable("DefaultTarget", "0");
            // Disposing the returned listener stops it, which ends the serving loop.
            return listener;
        }
    }
}
