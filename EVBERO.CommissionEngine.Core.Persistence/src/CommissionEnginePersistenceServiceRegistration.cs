/*
 * Registers the commission database context for MySQL or PostgreSQL, chosen by environment
 * variables, plus the generic repository and the unit of work, all with scoped lifetime. Both flag
 * variables must be set and parse as booleans before the connection string is even checked. MySQL
 * wins when both flags are true, and no context is registered when neither is. When asked, it then
 * builds the database through EnsureDatabaseCreatedAsync, which opens its own short-lived context
 * outside the container.
 */
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Persistence.Repositories;
using EVBERO.CommissionEngine.Core.Persistence.SqlConfig;
using EVBERO.CommissionEngine.Core.Persistence.SqlFunctions;
using EVBERO.CommissionEngine.Core.Persistence.SqlViews;
using EVBERO.Utilities;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using System;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence
{
    public static class CommissionEnginePersistenceServiceRegistration
    {
        /// <summary>
        /// Key looked up first in the passed configuration, then among environment variables.
        /// </summary>
        const string _resourceEnsureDBCreated = "EnsureCEDBCreated";

        public static async Task<IServiceCollection> AddCommissionEnginePersistenceServicesAsync(this IServiceCollection services,
            bool ensureDBCreated = false, IConfiguration? configuration = null)
        {
            string connectionString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
            string enableSqlVar = Environment.GetEnvironmentVariable("EnableMysql");
            if (string.IsNullOrEmpty(enableSqlVar))
            {
                throw new Exception("enableSqlVar invironment variable is not defined");
            }
            // bool.Parse accepts only "true" or "false", ignoring case, and throws FormatException
            // on anything else.
            var EnableMysql = bool.Parse(enableSqlVar);
            
           string enablePostgresVar = Environment.GetEnvironmentVariable("EnablePostgreSQL");
            if (string.IsNullOrEmpty(enablePostgresVar))
            {
                throw new Exception("EnablePostgreSQL invironment variable is not defined");
            }
            var EnablePostgreSQL = bool.Parse(enablePostgresVar);
            // Only null is rejected here; an empty connection string passes.
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));

            // insert DB Entities
            if (EnableMysql)
            {
                services.AddDbContext<CommissionContext>(
                  options => options.UseMySql(connectionString, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")), mySqlOption =>
                  {
                      // Each command may run 10 seconds, and transient failures are retried up to
                      // 10 times.
                      mySqlOption.CommandTimeout(10);
                      mySqlOption.EnableRetryOnFailure(10);
                  }).EnableDetailedErrors(), ServiceLifetime.Scoped);
            }
            else if (EnablePostgreSQL)
            {
                // The PostgreSQL context gets no timeout or retry settings.
                services.AddDbContext<CommissionContext>(
               options => options.UseNpgsql(connectionString), ServiceLifetime.Scoped);
            }
            // Open generic registration: IAsyncRepository<T> resolves to BaseRepository<T> for any
            // entity type T.
            services.AddScoped(typeof(IAsyncRepository<>), typeof(BaseRepository<>));
            services.AddScoped<IUnitOfWork, UnitOfWork>();                        

            // A null configuration or a missing key falls through to the environment variable.
            var ensureSetting = configuration?[_resourceEnsureDBCreated] ?? Environment.GetEnvironmentVariable(_resourceEnsureDBCreated);
            // The parameter forces creation; otherwise the setting must parse to true, so a
            // missing or unparsable value skips it.
            if (ensureDBCreated || (bool.TryParse(ensureSetting, out bool ensureFromSetting) && ensureFromSetting))
            {
                await EnsureDatabaseCreatedAsync(connectionString, EnableMysql, EnablePostgreSQL);
            }
            return services;
        }

        /// <summary>
        /// Creates the database from the model (tables and seed rows), then the SQL objects the model does not make:
        /// the report functions and the log procedure on PostgreSQL, the given functions and views on MySQL.
        /// </summary>
        public static async Task EnsureDatabaseCreatedAsync(string connectionString, bool enableMysql, bool enablePostgreSQL)
        {
            // The same provider choice as the registration is repeated here, MySQL first.
            var optionsBuilder = new DbContextOptionsBuilder<CommissionContext>();
            if (enableMysql)
                optionsBuilder.UseMySql(connectionString, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")));
            else if (enablePostgreSQL)
                optionsBuilder.UseNpgsql(connectionString);

            using (var context = new CommissionContext(optionsBuilder.Options))
            {
                // True only when the database did not exist; an existing database is left
                // untouched.
                bool created = await context.Database.EnsureCreatedAsync();
                if (enablePostgreSQL && !enableMysql)
                {
                    // These scripts run on every call, whether or not the database was just made.
                    foreach (var sql in PostgreSqlFunctions.All)
                        await context.Database.ExecuteSqlRawAsync(sql);
                    if (created)
                    {
                        // the seed rows carry their ids: move each identity past them
                        foreach (var entityType in context.Model.GetEntityTypes())
                        {
                            var table = entityType.GetTableName();
                            // With is_called false, the next identity value is MAX+1: if seed IDs
                            // reach 5, the next insert gets 6, and an empty table starts at 1.
                            await context.Database.ExecuteSqlRawAsync(
                                $"SELECT setval(pg_get_serial_sequence('\"{table}\"', 'ID'), COALESCE(MAX(\"ID\"), 0) + 1, false) FROM \"{table}\"");
                        }
                    }
                }
            }

            // The MySQL scripts run after the context is disposed, on every call, not only after
            // creation.
            if (enableMysql)
            {
                CreateSPViewFunction.Run(connectionString, new List<string>
                {
                    BinaryLoggingConfig.CreateConfig,
                    GetCycleTransactionStatusFunction.CreateFunction,
                    GetCycleTransactionSchemaStatusFunction.CreateFunction,
                    GETNearestIDFunction.CreateFunction,
                    CycleTransactionStatusView.CreateView,
                    CycleTransactionSchemaStatusView.CreateView
                });
            }
        }
    }
}
