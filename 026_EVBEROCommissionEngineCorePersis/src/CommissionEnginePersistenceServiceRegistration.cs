using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Persistence.Repositories;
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
            var EnableMysql = bool.Parse(enableSqlVar);
            
           string enablePostgresVar = Environment.GetEnvironmentVariable("EnablePostgreSQL");
            if (string.IsNullOrEmpty(enablePostgresVar))
            {
                throw new Exception("EnablePostgreSQL invironment variable is not defined");
            }
            var EnablePostgreSQL = bool.Parse(enablePostgresVar);
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));

            // insert DB Entities
            if (EnableMysql)
            {
                services.AddDbContext<CommissionContext>(
                  options => options.UseMySql(connectionString, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")), mySqlOption =>
                  {
                      mySqlOption.CommandTimeout(10);
                      mySqlOption.EnableRetryOnFailure(10);
                  }).EnableDetailedErrors(), ServiceLifetime.Scoped);
            }
            else if (EnablePostgreSQL)
            {
                services.AddDbContext<CommissionContext>(
               options => options.UseNpgsql(connectionString), ServiceLifetime.Scoped);
            }
            services.AddScoped(typeof(IAsyncRepository<>), typeof(BaseRepository<>));
            services.AddScoped<IUnitOfWork, UnitOfWork>();                        
            return services;
        }       
    }
}
