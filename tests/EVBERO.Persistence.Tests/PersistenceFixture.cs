/*
 * Gives the persistence tests one throwaway PostgreSQL database. InitializeAsync names it, puts
 * the settings in the process environment, routes audit events into a queue and runs the
 * persistence registration with database creation; DisposeAsync drops the database. Tests reach a
 * unit of work through Scope, one DI scope per call.
 */
using System.Collections.Concurrent;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace EVBERO.Persistence.Tests
{
    /// <summary>
    /// One fresh PostgreSQL database (ce_persist_*) per run, built by the persistence registration itself.
    /// </summary>
    public class PersistenceFixture : IAsyncLifetime
    {
        /// <summary>
        /// Filled by the audit provider set below; tests search it for the events their saves
        /// produced.
        /// </summary>
        public readonly ConcurrentQueue<Audit.Core.AuditEvent> AuditEvents = new();
        public ServiceProvider Provider { get; private set; }
        public string ConnectionString { get; private set; }
        string baseConnection;
        string database;

        public async Task InitializeAsync()
        {
            baseConnection = Environment.GetEnvironmentVariable("TEST_PG") ?? "Host=127.0.0.1;Port=5432;Username=ce;Password=ce";
            database = "ce_persist_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            ConnectionString = new NpgsqlConnectionStringBuilder(baseConnection) { Database = database }.ConnectionString;

            Environment.SetEnvironmentVariable("EnablePostgreSQL", "true");
            Environment.SetEnvironmentVariable("EnableMysql", "false");
            Environment.SetEnvironmentVariable("AuditDisabled", "false");
            Environment.SetEnvironmentVariable("CommissionEngineConnectionString", ConnectionString);
            // From here on every audit insert in the process is queued rather than stored.
            Audit.Core.Configuration.Setup().UseDynamicProvider(p => p.OnInsert(ev => AuditEvents.Enqueue(ev)));

            var services = new ServiceCollection();
            services.AddLogging();
            await services.AddCommissionEnginePersistenceServicesAsync(ensureDBCreated: true);
            Provider = services.BuildServiceProvider();
        }

        /// <summary>
        /// The caller disposes the returned scope; the unit of work belongs to it and is not usable
        /// afterwards.
        /// </summary>
        public IServiceScope Scope(out IUnitOfWork unitOfWork)
        {
            var scope = Provider.CreateScope();
            unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            return scope;
        }

        public async Task DisposeAsync()
        {
            await Provider.DisposeAsync();
            // Pooled connections are closed first, the drop runs from the postgres database since
            // a database cannot be dropped while connected to it, and FORCE ends any connection
            // still open.
            NpgsqlConnection.ClearAllPools();
            var admin = new NpgsqlConnectionStringBuilder(baseConnection) { Database = "postgres" }.ConnectionString;
            await using var conn = new NpgsqlConnection(admin);
            await conn.OpenAsync();
            await using var cmd = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", conn);
            await cmd.ExecuteNonQueryAsync();
        }
    }

    /// <summary>
    /// All classes in the "db" collection share this one fixture and database, and xUnit runs them
    /// one after another.
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<PersistenceFixture> { }
}
