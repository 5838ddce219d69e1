// Starts the API host as the README starts it (the built dll, its settings in environment variables,
// the EVBERO.CommissionEngine.ServiceHost folder as content root) on a database of its own, with the SMTP stand-in beside it.
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using Npgsql;
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    /// <summary>
    /// Fixture shared by every class in the "host" collection and built once per run.
    /// InitializeAsync creates an empty database, starts the SMTP server, starts the API host and
    /// then the plug-in host as child processes, and polls each until it answers. DisposeAsync
    /// stops the processes first, then drops the databases they held open.
    /// </summary>
    public sealed class HostFixture : IAsyncLifetime
    {
        /// <summary>
        /// Given to the host as its ApiKey setting and sent by Request as the api-key header, so
        /// the two always match.
        /// </summary>
        public const string ApiKey = "host-test-key";
        /// <summary>
        /// Passed as NotificationMailTo; ServiceHostTests looks for it in the X-Envelope-To header
        /// of the mail the host sends.
        /// </summary>
        public const string MailTo = "ce-admin@localhost";
        public const string SignInUser = "admin@localhost";
        /// <summary>
        /// Used both as the listen address and as the base of the callback URLs, so the host's jobs
        /// call back into this same process.
        /// </summary>
        public string BaseUrl { get; } = "http://127.0.0.1:5180";
        /// <summary>
        /// The trailing slash is needed because "Task/Run" is appended by plain string
        /// concatenation.
        /// </summary>
        public string PluginHostUrl { get; } = "http://127.0.0.1:5181/";
        /// <summary>
        /// Null until InitializeAsync has created the database; Scalar uses it, so Scalar only
        /// works after start-up.
        /// </summary>
        public string ConnectionString { get; private set; }
        /// <summary>
        /// Unique per fixture and also holds the host's log files through LogFilePath, so deleting
        /// it in DisposeAsync removes both mail and logs.
        /// </summary>
        public string MailDir { get; } = Path.Combine(Path.GetTempPath(), "ce_host_mail_" + Guid.NewGuid().ToString("N"));
        public HttpClient Client { get; private set; }
        /// <summary>
        /// Output events from both processes arrive on other threads, so every writer locks this
        /// builder, and readers should lock it too.
        /// </summary>
        public StringBuilder Output { get; } = new StringBuilder();

        /// <summary>
        /// Ten lower-case hex characters keep the name unique per run and valid as an unquoted
        /// identifier in CREATE and DROP DATABASE; the plug-in host's database adds "_plug".
        /// </summary>
        private readonly string _database = "ce_host_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Server-level connection used only to create and drop the databases, so it must point at
        /// a database other than the test one.
        /// </summary>
        private string _baseConnectionString;
        private Process _host, _pluginHost;
        private readonly CancellationTokenSource _smtpStop = new CancellationTokenSource();
        private Task _smtp;

        /// <summary>
        /// The order matters: the database and mail server must exist before the host starts with
        /// EnsureCEDBCreated, and the plug-in host uses the commission database.
        /// </summary>
        public async Task InitializeAsync()
        {
            // TEST_PG overrides the local default server.
            _baseConnectionString = Environment.GetEnvironmentVariable("TEST_PG") ?? "Host=127.0.0.1;Port=5432;Username=ce;Password=ce";
            var admin = new NpgsqlConnectionStringBuilder(_baseConnectionString);
            // CREATE DATABASE needs a connection to an existing database; when none is named,
            // "postgres" is used and stored back so DisposeAsync connects the same way.
            if (string.IsNullOrEmpty(admin.Database)) { admin.Database = "postgres"; _baseConnectionString = admin.ConnectionString; }
            await Sql(_baseConnectionString, $"CREATE DATABASE {_database}");
            // Same server and credentials, with only the database swapped for the new one.
            ConnectionString = new NpgsqlConnectionStringBuilder(_baseConnectionString) { Database = _database }.ConnectionString;

            // Not awaited: the server runs in the background on port 2526, matching SmtpPort
            // below, writes mail into MailDir, and stops when _smtpStop is cancelled.
            _smtp = new SmtpStandIn.SmtpServer(2526, MailDir).RunAsync(_smtpStop.Token);

            // BaseDirectory ends with a separator, so it is trimmed to make Path.GetFileName
            // return the last folder name instead of an empty string.
            string testDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // Goes up two folders and into the host project's output with the same last folder;
            // for example, ".../EVBERO.ServiceHost.Tests/Debug" maps to
            // ".../EVBERO.CommissionEngine.ServiceHost/Debug/EVBERO.CommissionEngine.ServiceHost.dll".
            string hostDll = Path.Combine(testDir, "..", "..", "EVBERO.CommissionEngine.ServiceHost", Path.GetFileName(testDir), "EVBERO.CommissionEngine.ServiceHost.dll");
            // Falls back to a copy of the host dll placed beside the test assembly.
            if (!File.Exists(hostDll)) hostDll = Path.Combine(testDir, "EVBERO.CommissionEngine.ServiceHost.dll");
            // Walks up from the output folder until it finds the folder that holds the host's
            // project file; that folder becomes the working directory and content root.
            var root = new DirectoryInfo(testDir);
            while (!File.Exists(Path.Combine(root.FullName, "EVBERO.CommissionEngine.ServiceHost", "EVBERO.CommissionEngine.ServiceHost.csproj"))) root = root.Parent;

            // Output is redirected so both streams can be captured into Output and shown when
            // start-up or a test fails.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Path.Combine(root.FullName, "EVBERO.CommissionEngine.ServiceHost"), RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(hostDll);
            // All settings go in as environment variables; SmtpPort matches the mail server
            // started above, and PluginHostURL points at the second process started below.
            foreach (var (key, value) in new Dictionary<string, string>
            {
                ["ASPNETCORE_ENVIRONMENT"] = "Development",
                ["ASPNETCORE_URLS"] = BaseUrl,
                ["CommissionEngineConnectionString"] = ConnectionString,
                ["EnablePostgreSQL"] = "true",
                ["EnableMysql"] = "false",
                ["DBServerVersion"] = "8.0.36-mysql",
                ["EnsureCEDBCreated"] = "true",
                ["AuditDisabled"] = "true",
                ["ApiKey"] = ApiKey,
                ["HangfireUser"] = "admin",
                ["HangfirePassword"] = "admin",
                ["OnDemand_HangFire_URL"] = BaseUrl + "/api/v1",
                ["ExtendedServicesURL"] = BaseUrl + "/api/v1",
                ["AdministrationAPIs_ServiceHost_URL"] = BaseUrl + "/api/v1/",
                ["SalesPointApiURL"] = "http://127.0.0.1:5160/",
                ["SalesPointAlbevexApiURL"] = "http://127.0.0.1:5160/",
                ["SalesPointApiKey"] = "salespoint-key",
                ["SalesPointApiBearerToken"] = "salespoint-token",
                ["SalesPointApiUser"] = "commission",
                ["SalesPointApiPassword"] = "commission",
                ["DefaultTarget"] = "0",
                ["EnableFakeServer"] = "false",
                ["LogFilePath"] = Path.Combine(MailDir, "log-.txt"),
                ["SmtpHost"] = "127.0.0.1",
                ["SmtpPort"] = "2526",
                ["NotificationMailFrom"] = "ce@localhost",
                ["NotificationMailTo"] = MailTo,
                ["SignInUser"] = SignInUser,
                ["PluginHostURL"] = PluginHostUrl,
            })
                start.Environment[key] = value;
            _host = Process.Start(start);
            // e.Data is null when a stream closes, and AppendLine(null) then adds only a line
            // break.
            _host.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            _host.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            // Asynchronous reading must start after Process.Start and after the handlers are
            // attached, and it keeps the redirected pipes drained.
            _host.BeginOutputReadLine();
            _host.BeginErrorReadLine();

            // The plug-in host (payout process 2006) on its own database, over the host's commission database.
            string config = Path.GetFileName(testDir);
            // Located the same way as the host dll, but without a fallback path.
            string pluginDir = Path.GetFullPath(Path.Combine(testDir, "..", "..", "EVBERO.PluginHost", config));
            var plugin = new ProcessStartInfo("dotnet") { WorkingDirectory = pluginDir, RedirectStandardOutput = true, RedirectStandardError = true };
            plugin.ArgumentList.Add(Path.Combine(pluginDir, "EVBERO.PluginHost.dll"));
            plugin.Environment["Urls"] = PluginHostUrl;
            // The plug-in host gets its own database, named after the test database plus "_plug",
            // which DisposeAsync drops as well.
            plugin.Environment["PluginHostConnectionString"] = new NpgsqlConnectionStringBuilder(_baseConnectionString) { Database = _database + "_plug" }.ConnectionString;
            plugin.Environment["CommissionEngineConnectionString"] = ConnectionString;
            // The API host was started with this set to true, so creating the commission schema is
            // left to it.
            plugin.Environment["EnsureCEDBCreated"] = "false";
            // Relative to pluginDir, this resolves to the payout plug-in's output folder for the
            // same configuration.
            plugin.Environment["Prefix"] = $"../../EVBERO.CommissionEngine.Plugins.Payout/{config}/";
            _pluginHost = Process.Start(plugin);
            _pluginHost.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            _pluginHost.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
            _pluginHost.BeginOutputReadLine();
            _pluginHost.BeginErrorReadLine();

            // One client shared by all tests; relative URLs resolve against BaseUrl, while
            // absolute URLs such as PluginHostUrl are used as given.
            Client = new HttpClient { BaseAddress = new Uri(BaseUrl) };
            // Polls every 500 ms for up to 241 tries, roughly two minutes; it fails at once if the
            // process has exited, and swallows the refused connections that occur while the host
            // is still starting.
            for (int i = 0; ; i++)
            {
                if (_host.HasExited || i > 240) throw new Exception("The host did not start:\n" + Output);
                try
                {
                    // The Swagger document is fetched without the api-key header and serves as the
                    // readiness signal.
                    if ((await Client.GetAsync("/swagger/v1/swagger.json")).IsSuccessStatusCode) break;
                }
                catch (HttpRequestException) { }
                await Task.Delay(500);
            }
            // Runs only after the API host is ready; it polls the plug-in host by posting an empty
            // JSON array to Task/Run until that call succeeds.
            for (int i = 0; ; i++)
            {
                if (_pluginHost.HasExited || i > 240) throw new Exception("The plug-in host did not start:\n" + Output);
                try
                {
                    if ((await Client.PostAsync(PluginHostUrl + "Task/Run", new StringContent("[]", Encoding.UTF8, "application/json"))).IsSuccessStatusCode) break;
                }
                catch (HttpRequestException) { }
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// With withKey false the request carries no api-key header, so tests can omit the key or
        /// add their own.
        /// </summary>
        public HttpRequestMessage Request(HttpMethod method, string url, bool withKey = true)
        {
            var request = new HttpRequestMessage(method, url);
            if (withKey) request.Headers.Add("api-key", ApiKey);
            return request;
        }

        /// <summary>
        /// Opens a fresh connection to the test database for each call and returns the first column
        /// of the first row, null when there is no row and DBNull for an SQL null.
        /// </summary>
        public async Task<object> Scalar(string sql)
        {
            await using var connection = new NpgsqlConnection(ConnectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand(sql, connection);
            return await command.ExecuteScalarAsync();
        }

        /// <summary>
        /// Runs a statement for its effect only; it is used with the server-level connection for
        /// CREATE and DROP DATABASE.
        /// </summary>
        private static async Task Sql(string connectionString, string sql)
        {
            await using var connection = new NpgsqlConnection(connectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand(sql, connection);
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Kills both process trees and waits up to ten seconds for each so their connections
        /// close, then clears this process's pools before dropping the databases.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_host != null && !_host.HasExited) { _host.Kill(true); _host.WaitForExit(10000); }
            if (_pluginHost != null && !_pluginHost.HasExited) { _pluginHost.Kill(true); _pluginHost.WaitForExit(10000); }
            _smtpStop.Cancel();
            // Idle pooled connections from Scalar would otherwise still hold the test database
            // open.
            NpgsqlConnection.ClearAllPools();
            // IF EXISTS lets disposal run after a start-up that failed part-way, and WITH (FORCE)
            // ends any session still connected.
            await Sql(_baseConnectionString, $"DROP DATABASE IF EXISTS {_database} WITH (FORCE)");
            await Sql(_baseConnectionString, $"DROP DATABASE IF EXISTS {_database}_plug WITH (FORCE)");
            // A leftover open log or mail file raises IOException; it is ignored so that disposal
            // still completes.
            try { Directory.Delete(MailDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Binds the name "host" to HostFixture, so all classes marked [Collection("host")] share one
    /// instance and do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }
}
