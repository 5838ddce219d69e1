/*
 * Registers the commission database context and repositories for dependency injection, choosing
 * the provider from environment variables read at call time; MySQL takes precedence over
 * PostgreSQL.
 */
namespace EVBERO.CommissionEngine.Persistence.OT;

using System;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.CommissionEngine.Persistence.OT.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

public static class CommissionEnginePersistenceServiceRegistration
{
    #region Consts, Vars and Types

    private const string _resourceEnsureDBCreated = "EnsureCEDBCreated";

    #endregion

    #region Methods and Operators

    public static async Task<IServiceCollection> AddCommissionEnginePersistenceServicesAsync(this IServiceCollection services, bool ensureDBCreated = false, IConfiguration? configuration = null)
    {
        string? connectionString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
        string? enableSqlVar = Environment.GetEnvironmentVariable("EnableMysql");
        if (string.IsNullOrEmpty(enableSqlVar))
        {
            throw new Exception("enableSqlVar invironment variable is not defined");
        }

        // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace, and
        // throws FormatException for values like "1" or "yes".
        bool EnableMysql = bool.Parse(enableSqlVar);


        string? enablePostgresVar = Environment.GetEnvironmentVariable("EnablePostgreSQL");
        if (string.IsNullOrEmpty(enablePostgresVar))
        {
            throw new Exception("EnablePostgreSQL invironment variable is not defined");
        }

        bool EnablePostgreSQL = bool.Parse(enablePostgresVar);

        // This check runs only after both flags parse, so a missing flag is reported first; an
        // empty string passes it.
        if (connectionString is null)
        {
            throw new ArgumentNullException(nameof(connectionString));
        }

        // If both flags are true, MySQL is used; if both are false, no CommissionContext is
        // registered, yet the repositories below still are.
        if (EnableMysql)
        {
            // DBServerVersion must be set and parseable, which is checked when the context options
            // are first built. Commands time out after 10 seconds, with up to 10 retries on
            // transient failures.
            services.AddDbContext<CommissionContext>(options => options.UseMySql(connectionString, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")!),
                mySqlOption => { mySqlOption.CommandTimeout(10); mySqlOption.EnableRetryOnFailure(10); })
            .EnableDetailedErrors()
            , ServiceLifetime.Scoped, ServiceLifetime.Scoped);
        }
        else if (EnablePostgreSQL)
        {
            services.AddDbContext<CommissionContext>(options => options.UseNpgsql(connectionString)
            , ServiceLifetime.Scoped, ServiceLifetime.Scoped);
        }

        // Open generic mapping: each IAsyncRepository<T> resolves to BaseRepository<T> per scope.
        services.AddScoped(typeof(IAsyncRepository<>), typeof(BaseRepository<>));
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        return services;
    }

    #endregion
}
