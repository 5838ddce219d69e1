/*
 * Tests the plug-in host two ways. HostFixture fills a commission database with bare evaluation
 * results and starts two host processes, one on that database and one on a commission database
 * never created; PluginHostTests posts payout tasks to them over HTTP and inserts a pending task
 * into the host database for the interval pass to pick up. TaskProcessManagerTests runs
 * TaskProcessManager in process with one fake for its three managers and stub plug-ins whose
 * outcome is fixed in advance.
 */
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Common.DataContract.Adapter;
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.DataContract;
using EVBERO.PluginHost.Logic.OT.Manager;
using EVBERO.Utilities;
using Newtonsoft.Json.Linq;
using Npgsql;
using System.Diagnostics;
using System.Text;
using Xunit;

using LPTask = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.PluginHost.Tests
{
    /// <summary>
    /// A commission database with evaluation results, and two started plug-in hosts: one reading that
    /// database, one pointed at a commission database that does not exist (its payout plug-in fails).
    /// </summary>
    public sealed class HostFixture : IAsyncLifetime
    {
        static readonly string BaseConnection = Environment.GetEnvironmentVariable("TEST_PG") ?? "Host=127.0.0.1;Port=5432;Username=ce;Password=ce";
        /// <summary>
        /// A random prefix keeps this run's three database names apart from other runs.
        /// </summary>
        readonly string prefix = "ce_plug_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly List<Process> hosts = new List<Process>();
        /// <summary>
        /// Both hosts' stdout and stderr; the handlers write under a lock as they run off the test
        /// thread, and failure messages append it.
        /// </summary>
        public readonly StringBuilder HostOutput = new StringBuilder();

        public string CommissionDb => prefix + "_ce";
        public string HostDb => prefix + "_host";
        public string Url { get; private set; }
        public string FailingUrl { get; private set; }

        public static string Connection(string database) => BaseConnection + ";Database=" + database;

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("EnableMysql", "false");
            Environment.SetEnvironmentVariable("EnablePostgreSQL", "true");
            Environment.SetEnvironmentVariable("AuditDisabled", "true");
            Environment.SetEnvironmentVariable("CommissionEngineConnectionString", Connection(CommissionDb));
            using (var context = new CommissionContext())
            {
                context.Database.EnsureCreated();
            }
            await using (var connection = new NpgsqlConnection(Connection(CommissionDb)))
            {
                await connection.OpenAsync();
                // The rows stand alone: no cycles, schemas or data behind them.
                await Execute(connection, @"DO $$ DECLARE r record; BEGIN
                    FOR r IN SELECT conname FROM pg_constraint WHERE conrelid = '""EvaluationResult""'::regclass AND contype = 'f' LOOP
                    EXECUTE format('ALTER TABLE ""EvaluationResult"" DROP CONSTRAINT %I', r.conname); END LOOP; END $$;");
                // The payout test expects (10, 5) once, (11, null) and (14, 8): the two identical
                // cycle-10 rows give one pair, while paid cycle 12 and status-1 cycle 13 are
                // absent.
                foreach (var (cycle, schema, status, paid) in new (long, long?, long, bool)[] { (10, 5, 4, false), (10, 5, 4, false), (11, null, 7, false), (12, 6, 4, true), (13, 7, 1, false) })
                {
                    // A null schema is sent as DBNull.Value, the ADO.NET form of SQL NULL.
                    await Execute(connection, @"INSERT INTO ""EvaluationResult"" (""CommissionInfOidRef"", ""Amount"", ""CreationDate"", ""CreatedAt"", ""StatusID"", ""IsPaymentTransfered"", ""CycleTransactionID"", ""SchemaID"")
                        VALUES (1, 10, LOCALTIMESTAMP, LOCALTIMESTAMP, @status, @paid, @cycle, @schema)",
                        ("status", status), ("paid", paid), ("cycle", cycle), ("schema", (object)schema ?? DBNull.Value));
                }
                // a result of the rule-query calculation carries its cycle transaction in the other column
                await Execute(connection, @"INSERT INTO ""EvaluationResult"" (""CommissionInfOidRef"", ""Amount"", ""CreationDate"", ""CreatedAt"", ""StatusID"", ""IsPaymentTransfered"", ""CycleTransactionsId"", ""SchemaID"")
                    VALUES (1, 10, LOCALTIMESTAMP, LOCALTIMESTAMP, 4, false, 14, 8)");
            }
            // Each host gets its own port, host database and commission database; prefix_missing
            // is never created, so that host's payout plug-in fails.
            Url = await StartHost(5171, HostDb, CommissionDb);
            FailingUrl = await StartHost(5172, HostDb + "_f", prefix + "_missing");
        }

        /// <summary>
        /// Runs one statement on an open connection, adding each parameter by name and value.
        /// </summary>
        public static async Task Execute(NpgsqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            await using var command = new NpgsqlCommand(sql, connection);
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            await command.ExecuteNonQueryAsync();
        }

        async Task<string> StartHost(int port, string hostDb, string commissionDb)
        {
            // The last folder name of the test output is reused for the host's and plug-ins'
            // output folders, found two levels up.
            var config = new DirectoryInfo(AppContext.BaseDirectory).Name;
            var dir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "EVBERO.PluginHost", config));
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "EVBERO.PluginHost.dll") + "\"")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var url = $"http://127.0.0.1:{port}/";
            // These values go only to the child, on top of the environment it inherits from this
            // process.
            start.Environment["Urls"] = url;
            start.Environment["PluginHostConnectionString"] = Connection(hostDb);
            start.Environment["CommissionEngineConnectionString"] = Connection(commissionDb);
            start.Environment["TaskRunIntervalSeconds"] = "1";
            // Relative to the host's working directory, leading to the payout plug-in output under
            // the same folder name.
            start.Environment["Prefix"] = $"../../EVBERO.CommissionEngine.Plugins.Payout/{config}/";
            var host = Process.Start(start);
            hosts.Add(host);
            host.OutputDataReceived += (s, e) => { lock (HostOutput) HostOutput.AppendLine(e.Data); };
            host.ErrorDataReceived += (s, e) => { lock (HostOutput) HostOutput.AppendLine(e.Data); };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();

            using var client = new HttpClient();
            // Up to 120 tries 500 ms apart, about a minute: an empty task list is posted, a
            // success status means the host is serving, a refused connection waits for the next
            // try, and an exited process ends the loop early, leading to the exception with the
            // captured output.
            for (var i = 0; i < 120; i++)
            {
                if (host.HasExited) break;
                try
                {
                    var answer = await client.PostAsync(url + "Task/Run", new StringContent("[]", Encoding.UTF8, "application/json"));
                    if (answer.IsSuccessStatusCode) return url;
                }
                catch (HttpRequestException) { }
                await Task.Delay(500);
            }
            throw new Exception("The plug-in host did not start:\n" + HostOutput);
        }

        public async Task DisposeAsync()
        {
            foreach (var host in hosts)
            {
                // Kill(true) ends the whole process tree, and the wait ensures it is gone before
                // the drops.
                if (!host.HasExited) host.Kill(true);
                host.WaitForExit();
            }
            await using var connection = new NpgsqlConnection(Connection("postgres"));
            await connection.OpenAsync();
            // prefix_missing is never created, so it is not listed; IF EXISTS covers a host
            // database never made.
            foreach (var db in new[] { CommissionDb, HostDb, HostDb + "_f" })
            {
                await Execute(connection, $"DROP DATABASE IF EXISTS \"{db}\" WITH (FORCE)");
            }
        }
    }

    /// <summary>
    /// One HostFixture, so one pair of hosts and databases, serves all tests in this class.
    /// </summary>
    public class PluginHostTests : IClassFixture<HostFixture>
    {
        readonly HostFixture fixture;

        public PluginHostTests(HostFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Process 2006 with a fresh group id; the first test expects this to run plug-in 7.
        /// </summary>
        static List<LPTask> PayoutTask() => new List<LPTask> { new LPTask { ProcessId = 2006, GroupId = Guid.NewGuid() } };

        [Fact]
        public async Task PostedPayoutTask_RunsPayoutPlugin_ReturnsUnpaidPairs_AndCompletes()
        {
            var response = await RESTAPIWrapper.Call<TaskProcessResponse>(fixture.Url, "Task/Run", "", null, PayoutTask(), RESTAPIWrapper.RESTType.POST);

            Assert.True(response.IsSuccess);
            var task = Assert.Single(response.Tasks);
            // On failure the message shows the plug-in errors and the host output.
            Assert.True(task.StatusId == Constant.Task_Process_Status_Completed, task.ErrorPlugins + fixture.HostOutput);
            var plugin = Assert.Single(task.TaskPlugins);
            Assert.Equal(7, plugin.PluginId);
            // The payout entry of the result data is read as text and parsed again.
            var payout = JObject.Parse(JObject.FromObject(plugin.ResultData)[Constant.Plugin_Process_Key_PayoutDataFetch].ToString());
            // Sorting by cycle run id keeps the comparison independent of the order the plug-in
            // returns.
            var pairs = payout["DitinctCycleTrasactions"].Select(p => ((long?)p["CycleRunId"], (long?)p["SchemaId"])).OrderBy(p => p.Item1).ToList();
            Assert.Equal(new List<(long?, long?)> { (10, 5), (11, null), (14, 8) }, pairs);
        }

        [Fact]
        public async Task FailingPlugin_EndsTaskFailed_WithItsReason()
        {
            var response = await RESTAPIWrapper.Call<TaskProcessResponse>(fixture.FailingUrl, "Task/Run", "", null, PayoutTask(), RESTAPIWrapper.RESTType.POST);

            var task = Assert.Single(response.Tasks);
            Assert.Equal(Constant.Task_Process_Status_Faild, task.StatusId);
            Assert.Equal(Constant.Plugin_Process_Status_Faild, Assert.Single(task.TaskPlugins).PluginStatus);
            // The plug-in's failure reason reaches the task's ErrorPlugins.
            Assert.Contains("does not exist", task.ErrorPlugins);
        }

        [Fact]
        public async Task PendingTask_IsRunByTheIntervalPass()
        {
            await using var connection = new NpgsqlConnection(HostFixture.Connection(fixture.HostDb));
            await connection.OpenAsync();
            // Due an hour ago, status 1, active, empty parameter list; RETURNING gives the new id.
            await using var insert = new NpgsqlCommand(@"INSERT INTO ""Tasks"" (""GroupId"", ""ProcessId"", ""RunDateTime"", ""CreationDate"", ""Param"", ""StatusId"", ""Active"")
                VALUES (@group, 2006, LOCALTIMESTAMP - interval '1 hour', LOCALTIMESTAMP, '[]', 1, true) RETURNING ""Id""", connection);
            insert.Parameters.AddWithValue("group", Guid.NewGuid());
            var id = (int)await insert.ExecuteScalarAsync();

            object status = null;
            // Polls up to 60 times at 500 ms. The query finds no row, so null, until LastRunDate
            // is set, so a status counts only once the host has run the task; Completed ends the
            // loop.
            for (var i = 0; i < 60 && !Equals(status, Constant.Task_Process_Status_Completed); i++)
            {
                await Task.Delay(500);
                await using var read = new NpgsqlCommand(@"SELECT ""StatusId"" FROM ""Tasks"" WHERE ""Id"" = @id AND ""LastRunDate"" IS NOT NULL", connection);
                read.Parameters.AddWithValue("id", id);
                status = await read.ExecuteScalarAsync();
            }
            Assert.Equal(Constant.Task_Process_Status_Completed, status);
        }
    }

    /// <summary>
    /// The run of one task's plug-ins: order, the bag handed on, and the stop at a failed plug-in.
    /// </summary>
    public class TaskProcessManagerTests
    {
        /// <summary>
        /// A stub whose outcome is Status; it copies the bag it receives into Received, which stays
        /// null if it never runs.
        /// </summary>
        class StepPlugin : IBasePluginAsync
        {
            public int PluginID { get; set; }
            public string Status;
            public DataBag<object> Received;

            public Task<AdapterResult> RunAsync(DataBag<object> adapterDataBag)
            {
                Received = new DataBag<object>();
                foreach (var item in adapterDataBag.ContextData) Received[item.Key] = item.Value;
                var result = new AdapterResult();
                result.ResultBag[Constant.Plugin_Process_Status] = Status;
                result.ResultBag["Step"] = PluginID;
                // Only a failed step adds a reason, naming its id.
                if (Status == Constant.Plugin_Process_Status_Faild) result.ResultBag[Constant.Plugin_Process_Status_Faild_Reason] = "step " + PluginID + " failed";
                return Task.FromResult(result);
            }
        }

        /// <summary>
        /// One fake for all three managers: no pending tasks, every status update recorded, and
        /// every plug-in given to any process id, so process 9 gets all three steps in list order.
        /// </summary>
        class Steps : ITaskManger, IPluginLoaderManager, IProcessAdapterManager
        {
            public List<IBasePluginAsync> Plugins;
            public List<(int, int)> Updates = new List<(int, int)>();
            public List<LPTask> GetPendingTasks() => new List<LPTask>();
            public bool UpdateTaskStatus(int id, int taskStatus) { Updates.Add((id, taskStatus)); return true; }
            public List<IBasePluginAsync> GetActivePlugins() => Plugins;
            public List<IBasePluginAsync> GetPluginsByProcessID(int processID, List<IBasePluginAsync> allPlugins) => allPlugins;
        }

        [Fact]
        public async Task Plugins_RunInOrder_HandOnResults_AndStopAtTheFailedOne()
        {
            var first = new StepPlugin { PluginID = 1, Status = Constant.Plugin_Process_Status_Success };
            var second = new StepPlugin { PluginID = 2, Status = Constant.Plugin_Process_Status_Faild };
            var third = new StepPlugin { PluginID = 3, Status = Constant.Plugin_Process_Status_Success };
            var steps = new Steps { Plugins = new List<IBasePluginAsync> { first, second, third } };

            // Step 2 fails, so: step 1 receives the task's Param, step 2 receives step 1's result
            // bag under Previous_Plugin_Input, step 3 never runs, and task 42 is set to Processing
            // and then Faild with step 2's reason.
            var response = await new TaskProcessManager(steps, steps, steps).Run(new List<LPTask> { new LPTask { Id = 42, ProcessId = 9, Param = "[\"x\"]" } });

            Assert.Equal("[\"x\"]", first.Received[Constant.Task_Parameter]);
            Assert.Equal(1, ((DataBag<object>)second.Received[Constant.Previous_Plugin_Input])["Step"]);
            Assert.Null(third.Received);
            var task = Assert.Single(response.Tasks);
            Assert.Equal(Constant.Task_Process_Status_Faild, task.StatusId);
            Assert.Equal("step 2 failed", task.ErrorPlugins);
            Assert.Equal(new List<(int, int)> { (42, Constant.Task_Process_Status_Processing), (42, Constant.Task_Process_Status_Faild) }, steps.Updates);
        }
    }
}
