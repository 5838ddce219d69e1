// A database of its own (ce_svc_*), the SalesPoint stand-in in-process on 5161, the SMTP stand-in on 2529 with a data file of its own,
// the model's seed data for one on-demand cycle (rule query made by GenerateResultQueries), and the API host
// started as the README starts it on 5185.
using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using System.Text;
using EVBERO.CommissionEngine.AdministrationAPIs.Services.Implementation;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Npgsql;
using Xunit;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.Services.Tests
{
    /// <summary>
    /// Builds one shared environment for the service tests in InitializeAsync: a fresh PostgreSQL
    /// database, an in-process SalesPoint server fed from a temporary JSON file, an SMTP server
    /// writing to a temporary folder, and the ServiceHost started as a child process. DisposeAsync
    /// tears these down in roughly reverse order and drops the database. Tests use Client against
    /// the host, Provider for direct persistence access, and SeedOnDemandCycle and Scalar for setup
    /// and checks.
    /// </summary>
    public sealed class ServicesFixture : IAsyncLifetime
    {
        /// <summary>
        /// Sent by Client as the "api-key" header and passed to the host as its ApiKey setting, so
        /// requests from Client carry the value the host was given.
        /// </summary>
        public const string ApiKey = "svc-test-key";
        /// <summary>
        /// Written as the payout_refusal of member R4000 in the SalesPoint data, so tests can
        /// compare a refusal message against this exact text.
        /// </summary>
        public const string RefusalReason = "Payout refused: the dealer's wallet is blocked.";
        /// <summary>The id of the schema that members S5000 and S6000 name in their criteria (HistoryCalculationTests' daily job).</summary>
        public const long NamedSchemaId = 7001;
        /// <summary>
        /// The host is started on this address, and the same address with "/api/v1" is handed to it
        /// as its on-demand, extended-services and administration URLs, so those calls go back to
        /// the same host process.
        /// </summary>
        public string BaseUrl { get; } = "http://127.0.0.1:5185";
        /// <summary>
        /// A unique temporary path per fixture instance; it is written before the SalesPoint server
        /// is built and deleted in DisposeAsync.
        /// </summary>
        public string SalesPointData { get; } = Path.Combine(Path.GetTempPath(), "ce_svc_salespoint_" + Guid.NewGuid().ToString("N") + ".json");
        /// <summary>
        /// Set in InitializeAsync from baseConnection with only the database name replaced; Scalar
        /// and the host both point at this database.
        /// </summary>
        public string ConnectionString { get; private set; }
        public HttpClient Client { get; private set; }
        public ServiceProvider Provider { get; private set; }
        /// <summary>
        /// Collects the host's stdout and stderr lines; it is appended to from two event handlers
        /// that may run on different threads, so every append takes a lock on it.
        /// </summary>
        public StringBuilder Output { get; } = new StringBuilder();
        /// <summary>
        /// "ce_svc_" plus the first 10 hex characters of a new GUID, so each run gets its own
        /// database; DisposeAsync drops it by this name.
        /// </summary>
        readonly string database = "ce_svc_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Kept so DisposeAsync can build a connection to the "postgres" database with the same
        /// server and credentials.
        /// </summary>
        string baseConnection;
        WebApplication salesPoint;
        /// <summary>
        /// Cancelled in DisposeAsync to stop the SMTP server's RunAsync loop.
        /// </summary>
        readonly CancellationTokenSource smtpStop = new();
        readonly string mailFolder = Path.Combine(Path.GetTempPath(), "ce_svc_mail_" + Guid.NewGuid().ToString("N"));
        Process host;

        /// <summary>
        /// The order matters: settings go into the environment first, the SalesPoint data file is
        /// written before its server is built, the servers the host calls are started before the
        /// host, and the method returns only once the host answers HTTP.
        /// </summary>
        public async Task InitializeAsync()
        {
            // TEST_PG overrides the server and credentials; without it a local server on port 5432
            // with user and password "ce" is used.
            baseConnection = Environment.GetEnvironmentVariable("TEST_PG") ?? "Host=127.0.0.1;Port=5432;Username=ce;Password=ce";
            ConnectionString = new NpgsqlConnectionStringBuilder(baseConnection) { Database = database }.ConnectionString;
            // One dictionary serves both this process, via Environment.SetEnvironmentVariable, and
            // the host process, via its start environment, so both sides see the same connection
            // string and URLs.
            var settings = new Dictionary<string, string>
            {
                ["CommissionEngineConnectionString"] = ConnectionString, ["EnablePostgreSQL"] = "true", ["EnableMysql"] = "false",
                ["DBServerVersion"] = "8.0.36-mysql", ["AuditDisabled"] = "true", ["EnsureCEDBCreated"] = "false", ["ApiKey"] = ApiKey,
                ["HangfireUser"] = "admin", ["HangfirePassword"] = "admin",
                ["OnDemand_HangFire_URL"] = BaseUrl + "/api/v1", ["ExtendedServicesURL"] = BaseUrl + "/api/v1", ["AdministrationAPIs_ServiceHost_URL"] = BaseUrl + "/api/v1/",
                ["SalesPointApiURL"] = "http://127.0.0.1:5161/", ["SalesPointAlbevexApiURL"] = "http://127.0.0.1:5161/",
                ["SalesPointApiKey"] = "sp-key", ["SalesPointApiBearerToken"] = "sp-token", ["SalesPointApiUser"] = "commission",
                ["SalesPointApiPassword"] = "commission", ["DefaultTarget"] = "0", ["EnableFakeServer"] = "false",
                ["LogFilePath"] = Path.Combine(Path.GetTempPath(), "ce_svc_log-.txt"), ["SmtpHost"] = "127.0.0.1", ["SmtpPort"] = "2529",
                ["NotificationMailFrom"] = "ce@localhost", ["NotificationMailTo"] = "ce-admin@localhost",
            };
            // These variables are process-wide, so anything in the test process that reads
            // configuration from the environment, including the persistence setup below, sees
            // these values.
            foreach (var (key, value) in settings) Environment.SetEnvironmentVariable(key, value);

            File.WriteAllText(SalesPointData, JsonConvert.SerializeObject(new
            {
                ChannelMembers = new object[]
                {
                    new { id = 1, name = "Main Distributor", channel_member_code = "D1000", lp_hierarchy_type = "Distributor", lp_hierarchy_type_id = "1", is_direct = true,
                          address = "North", Commission_Criteria = new[] { new { id = 7, commission_schema_code = "DIST", commission_schema_name = "Distribution", commission_target = 1 } } },
                    new { id = 2, name = "Retail Dealer", channel_member_code = "R2000", lp_hierarchy_type = "Dealer", lp_hierarchy_type_id = "2", is_direct = true, address = "North",
                          parent = new { id = 1, lp_hierarchy_type = "Distributor", channel_member_code = "D1000", name = "Main Distributor" },
                          Commission_Criteria = new[] { new { id = 1, commission_schema_code = "PRE", commission_schema_name = "Prepaid", commission_target = 10 },
                              new { id = 3, commission_schema_code = "POST", commission_schema_name = "Postpaid", commission_target = 5 } } },
                    new { id = 3, name = "Second Dealer", channel_member_code = "R3000", lp_hierarchy_type = "Dealer", lp_hierarchy_type_id = "2", is_direct = true, address = "North",
                          parent = new { id = 1, lp_hierarchy_type = "Distributor", channel_member_code = "D1000", name = "Main Distributor" },
                          Commission_Criteria = new[] { new { id = 2, commission_schema_code = "PRE", commission_schema_name = "Prepaid", commission_target = 10 } } },
                    // a known member whose payouts SalesPoint refuses
                    new { id = 4, name = "Blocked Dealer", channel_member_code = "R4000", lp_hierarchy_type = "Dealer", lp_hierarchy_type_id = "2", is_direct = true, address = "South",
                          parent = new { id = 1, lp_hierarchy_type = "Distributor", channel_member_code = "D1000", name = "Main Distributor" }, payout_refusal = RefusalReason,
                          Commission_Criteria = new[] { new { id = 4, commission_schema_code = "PRE", commission_schema_name = "Prepaid", commission_target = 10 } } },
                    new { id = 5, name = "Named Dealer", channel_member_code = "S5000", lp_hierarchy_type = "Dealer", lp_hierarchy_type_id = "2", is_direct = true, address = "North",
                          Commission_Criteria = new[] { new { id = 5, commission_schema_code = NamedSchemaId.ToString(), commission_schema_name = "Orders", commission_target = 1 } } },
                    new { id = 6, name = "Other Named Dealer", channel_member_code = "S6000", lp_hierarchy_type = "Dealer", lp_hierarchy_type_id = "2", is_direct = true, address = "North",
                          Commission_Criteria = new[] { new { id = 300000000, commission_schema_code = NamedSchemaId.ToString(), commission_schema_name = "Orders", commission_target = 1 } } }
                },
                Regions = new[] { new { id = 1, name = "Capital" } },
                Areas = new[] { new { id = 1, name = "North" } },
                ChannelMemberClasses = new[] { new { id = 2, name = "Dealer" } },
                // one row of each history the data managers fetch (ExtensionJobsTests); orders of two months besides, whose
                // "dd.MM.yyyy" texts sort apart from their dates (HistoryCalculationTests)
                OrderHistory = new[] { DateTime.Today, MonthStart.AddDays(-1), MonthStart }.Select((date, i) => new { orderId = "DM-O-" + (i + 1), contractId = "C-1", DealerCode = "R2000",
                    serviceType = "Postpaid", startDate = date.ToString("dd.MM.yyyy"), price = 25.5, soldToParty = "100200" }),
                BillPaymentHistory = new[] { new { activationId = "A-1", date = DateTime.Today.ToString("dd.MM.yyyy"), paymentId = "DM-P-1", DealerCode = "R2000", total = "12.000" } },
                UpgradeHistory = new[] { new { transactionId = "DM-U-1", msisdn = "96890000001", accountId = "100200", oldPlanCode = "B1", newPlanCode = "P1", newPlanPrice = 10, date = DateTime.Today.ToString("dd.MM.yyyy"), DealerCode = "R2000" } },
            }));
            // The command-line arguments point the server at SalesPointData, and the key, token,
            // user and password match the SalesPoint settings given to the host.
            salesPoint = SalesPoint.StandIn.SalesPointServer.Build(new[] { "--urls", "http://127.0.0.1:5161", "--SalesPoint:DataFile=" + SalesPointData,
                "--SalesPoint:ApiKey=sp-key", "--SalesPoint:BearerToken=sp-token", "--SalesPoint:User=commission", "--SalesPoint:Password=commission" });
            await salesPoint.StartAsync();

            // the host sends a notice mail while starting: the SMTP stand-in answers on 2529
            _ = new SmtpStandIn.SmtpServer(2529, mailFolder).RunAsync(smtpStop.Token);

            var services = new ServiceCollection();
            services.AddLogging();
            // Called with ensureDBCreated: true, while the host receives EnsureCEDBCreated=false,
            // so this call is the one asked to create the database before the host starts.
            await services.AddCommissionEnginePersistenceServicesAsync(ensureDBCreated: true);
            Provider = services.BuildServiceProvider();

            // The working directory is the project's source folder, found by ProjectFolder, while
            // the DLL is taken from the test build output; both streams are redirected so they can
            // be collected into Output.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = ProjectFolder("EVBERO.CommissionEngine.ServiceHost"), RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "EVBERO.CommissionEngine.ServiceHost.dll"));
            foreach (var (key, value) in settings) start.Environment[key] = value;
            // ASPNETCORE_URLS binds the host to BaseUrl, which is the address the readiness loop
            // below polls.
            start.Environment["ASPNETCORE_URLS"] = BaseUrl;
            start.Environment["ASPNETCORE_ENVIRONMENT"] = "Development";
            host = Process.Start(start);
            // Both handlers must be attached before BeginOutputReadLine and BeginErrorReadLine,
            // because those two calls start the asynchronous reads that raise the events.
            host.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            host.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
            Client = new HttpClient { BaseAddress = new Uri(BaseUrl) };
            // Added once to the default headers, so every request made through Client carries the
            // key.
            Client.DefaultRequestHeaders.Add("api-key", ApiKey);
            // Polls the Swagger document until it returns success. With i running from 0 to 240
            // and a 500 ms pause after each try, this waits about two minutes at most before
            // throwing on i = 241; it throws at once if the host process has exited, and either
            // failure message includes the captured Output.
            for (int i = 0; ; i++)
            {
                if (host.HasExited || i > 240) throw new Exception("The host did not start:\n" + Output);
                // Connection errors while the host is still starting are swallowed so that the
                // loop keeps retrying.
                try { if ((await Client.GetAsync("/swagger/v1/swagger.json")).IsSuccessStatusCode) break; }
                catch (HttpRequestException) { }
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// The first day of the current month; MonthStart.AddDays(-1) is the last day of the
        /// previous month, so the three seeded orders fall on today, the end of last month and the
        /// start of this month.
        /// </summary>
        static DateTime MonthStart => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        // The source folder of a project (the build output holds folders of the same names, without the project file).
        internal static string ProjectFolder(string project)
        {
            // Walks up from the test output folder to the first ancestor that holds
            // project/project.csproj; output folders of the same name lack the .csproj file, so
            // they are passed over.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, project, project + ".csproj"))) root = root.Parent;
            return Path.Combine(root.FullName, project);
        }

        /// <summary>An on-demand cycle with one active schema and one element paying 10% (or <paramref name="action"/>) of each captured record of
        /// <paramref name="infoTypeId"/> above 5; the element's rule query is made by the admin API's GenerateResultQueries
        /// from the seeded Command of that CommissionInfoTypes row.</summary>
        public async Task<Cycle> SeedOnDemandCycle(long infoTypeId, string name = "Prepaid on demand", string action = "* 0.1")
        {
            // A fresh scope per call, so the IUnitOfWork and whatever it holds are disposed when
            // the method returns.
            using var scope = Provider.CreateScope();
            var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            // A single rule with one condition at priority 1, comparing the CIC Amount column with
            // the explicit value 5 through the operation code "{0} > {1}", and one action that
            // applies action to that same column.
            var rule = new BuilderRule
            {
                Conditions = new List<BuilderRuleCondition> { new BuilderRuleCondition { PriorityLevel = 1, ExplicitValue = "5",
                    FirstOperandProperty = new CommissionRulesDto { FiledName = "\"CIC\".\"Amount\"" }, Operation = new CommissionRulesOperationDtos { ID = 1, OperationsCode = "{0} > {1}" } } },
                ThenActions = new List<BuilderAction> { new BuilderAction { AssignedProperty = new CommissionRulesDto { FiledName = "0.0" },
                    PropertyValue = new CommissionRulesDto { FiledName = "\"CIC\".\"Amount\"" }, ExplicitValue = action } }
            };
            // The info type id is passed as a string; the generated queries are stored as JSON in
            // the element's RulesQueries.
            var queries = await new CommissionServices(uow).GenerateResultQueries(new List<BuilderRule> { rule }, infoTypeId.ToString());
            // One rule must produce exactly one query; any other count fails the calling test
            // here, before a cycle is saved.
            Assert.Single(queries);
            // An enabled OnDemand cycle whose ChannelMemberType "2" is the same value as the
            // Dealer class id and lp_hierarchy_type_id in the SalesPoint data.
            var cycle = new Cycle
            {
                Name = name, FrequencyId = 1, CycleTypeId = (int)TypeOfCycle.OnDemand, IsEnabled = true, ChannelMemberType = "2",
                CreationDate = DateTime.Now, UpdatedDate = DateTime.Now, CreatedBy = "test",
                Schemas = new List<Schema> { new Schema { Name = "Prepaid", Active = true, CalculationSpecificationID = 1, Query = "", CommissionMeritedClassId = "2", PaymentMethod = 1, CreatedBy = "test",
                    Elements = new List<Element> { new Element { Name = "Prepaid 10%", RulesQueries = JsonConvert.SerializeObject(queries), IsHidden = false, CreatedBy = "test" } } } }
            };
            // The cycle is returned as uow.Cycles.AddAsync gives it back.
            return await uow.Cycles.AddAsync(cycle);
        }

        /// <summary>
        /// Opens a new connection to the test database for each call and returns the first column
        /// of the first row, for assertions written as raw SQL.
        /// </summary>
        public async Task<object> Scalar(string sql)
        {
            await using var connection = new NpgsqlConnection(ConnectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand(sql, connection);
            return await command.ExecuteScalarAsync();
        }

        public async Task DisposeAsync()
        {
            // Kill(true) ends the host's whole process tree, then waits up to 10 seconds for it to
            // exit.
            if (host != null && !host.HasExited) { host.Kill(true); host.WaitForExit(10000); }
            if (salesPoint != null) await salesPoint.StopAsync();
            smtpStop.Cancel();
            if (Provider != null) await Provider.DisposeAsync();
            // Clearing the pools closes idle pooled connections to the test database before it is
            // dropped.
            NpgsqlConnection.ClearAllPools();
            // The drop runs from the "postgres" database, since a database cannot be dropped over
            // a connection to itself.
            await using var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(baseConnection) { Database = "postgres" }.ConnectionString);
            await connection.OpenAsync();
            // WITH (FORCE) makes PostgreSQL end any remaining sessions on the database so the drop
            // can go ahead.
            await using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection);
            await command.ExecuteNonQueryAsync();
            File.Delete(SalesPointData);
            Directory.Delete(mailFolder, true);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("services")] share one ServicesFixture instance; xUnit runs
    /// InitializeAsync before the first of them and DisposeAsync after the last, and does not run
    /// tests of one collection in parallel.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture> { }
}
