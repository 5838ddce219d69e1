/*
 * Wires up persistence for dependency injection: it registers PluginHostContext with the provider
 * chosen by the same environment flags the context reads, then registers each repository as
 * scoped. Because the context and repositories share the scoped lifetime, all repositories
 * resolved in one scope work on the same context instance and see each other's tracked changes.
 */
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using EVBERO.PluginHost.Core.Persistence.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace EVBERO.PluginHost.Core.Persistence
{
    public static class PluginHostPersistenceServiceRegistration
    {
        private const string _resourceEnsureDBCreated = "EnsurePluginDBCreated";

        public static async Task<IServiceCollection> AddPluginHostPersistenceServicesAsync(this IServiceCollection services)
        {

            string connectionString = Environment.GetEnvironmentVariable("PluginHostConnectionString");
            bool EnableMysql = bool.Parse(Environment.GetEnvironmentVariable("EnableMysql") ?? bool.FalseString);
            bool EnablePostgreSQL = bool.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL") ?? bool.FalseString);

            // MySQL takes precedence when both flags are true; when neither is, AddDbContext is
            // not called here, although the repositories that depend on the context are still
            // registered.
            if (EnableMysql)
            {
                services.AddDbContext<PluginHostContext>(options =>
                        options.UseMySql(
                            connectionString,
                            ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")), mySqlOption =>
                            {
                                // Commands time out after 10 seconds, and transient failures are
                                // retried up to 10 times before the error surfaces.
                                mySqlOption.CommandTimeout(10);
                                mySqlOption.EnableRetryOnFailure(10);
                            }).EnableDetailedErrors(true), ServiceLifetime.Scoped);

            }else if (EnablePostgreSQL)
            {
                // The PostgreSQL path sets no command timeout or retry policy, so provider
                // defaults apply.
                services.AddDbContext<PluginHostContext>(options =>
                                options.UseNpgsql(connectionString), ServiceLifetime.Scoped);
            }


            #region Register service for DI

            services.AddScoped<IBasePluginRepository, BasePluginRepository>();

            services.AddScoped<IPluginRepository, PluginRepository>();

            services.AddScoped<IProcessAdapterRepository, ProcessAdapterRepository>();

            services.AddScoped<IProcessRepositories, ProcessRepositories>();

            services.AddScoped<ITaskRepository, TaskRepository>();

            #endregion


            return services;
        }
    }
}
