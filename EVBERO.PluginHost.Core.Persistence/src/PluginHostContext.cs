/*
 * Builds the Entity Framework context for the plugin host, choosing MySQL or PostgreSQL from
 * environment variables each time the context is configured. Every save first refreshes change
 * detection and then stamps CreatedBy on newly added ITablePlugin entities before handing off to
 * the auditing base save. Model creation delegates to a Seed extension for initial data.
 */
using EVBERO.CommissionEngine.Core.Domain.Interfaces;
using static EVBERO.PluginHost.Common.DataContract.Constant;
using EVBERO.PluginHost.Core.Domain.Interfaces;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Extensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Audit.EntityFramework;
using Process = EVBERO.PluginHost.Core.Domain.Models.Process;

namespace EVBERO.PluginHost.Core.Persistence
{
    public class PluginHostContext : AuditDbContext
    {
        public PluginHostContext(DbContextOptions<PluginHostContext> options)
            : base(options)
        {
        }
        public PluginHostContext() { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            #region Mysql
            // A missing flag counts as false, but a present value must be "true" or "false" (any
            // case), or bool.Parse throws. MySQL wins when both flags are true; when neither is,
            // no provider is chosen here.
            bool EnableMysql = bool.Parse(Environment.GetEnvironmentVariable("EnableMysql") ?? "false");
            bool EnablePostgreSQL = bool.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL") ?? "false");
            if (EnableMysql)
            {
                //Audit
                Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled"));

                string connectionString = Environment.GetEnvironmentVariable("PluginHostConnectionString");
                optionsBuilder.UseMySql(
                                connectionString,
                                ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")));
            }
            #endregion

            #region PostgreSQL
            else if (EnablePostgreSQL)
            {
                //Audit
                Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled"));

                string connectionString = Environment.GetEnvironmentVariable("PluginHostConnectionString");

                optionsBuilder.UseNpgsql(connectionString);

                // These AppContext switches are process-wide, so they change DateTime handling for
                // every Npgsql connection in the process, not just this context.
                AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
                AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);
            }
            #endregion
        }

        private static DbContextOptions GetOptions(string connectionString)
        {
            return SqlServerDbContextOptionsExtensions.UseSqlServer(new DbContextOptionsBuilder(), connectionString).Options;
        }

        #region DbSets

        //Base

        public virtual DbSet<ErrorLog> ErrorLogs { get; set; }

        //Entitys

        public virtual DbSet<Plugin> Plugins { get; set; }

        public virtual DbSet<PluginType> PluginTypes { get; set; }

        public virtual DbSet<Process> Processes { get; set; }

        public virtual DbSet<ProcessAdapter> ProcessAdapters { get; set; }

        public virtual DbSet<Domain.Models.Task> Tasks { get; set; }

        public virtual DbSet<Domain.Models.TaskStatus> TaskStatuses { get; set; }

        #endregion


        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Seed();
        }

       
        public override int SaveChanges()
        {
            // Detection runs before stamping so that entities added since the last check are
            // already in the Added state when ProcessCreation looks for them.
            ChangeTracker.DetectChanges();
            ProcessCreation();
            return base.SaveChanges();
        }

        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            ChangeTracker.DetectChanges();
            ProcessCreation();
            // Passing true accepts all changes on success, matching the synchronous overload.
            return await base.SaveChangesAsync(true, cancellationToken);
        }

        /// <summary>
        /// Overwrites CreatedBy with "System" on every Added ITablePlugin entry, even if a caller
        /// set it; Modified and Unchanged entries are left alone.
        /// </summary>
        public void ProcessCreation()
        {
            var insertedEntries = this.ChangeTracker.Entries<ITablePlugin>()
                               .Where(e => e.State == EntityState.Added);

            foreach (var insertedEntry in insertedEntries)
            {

                insertedEntry.Entity.CreatedBy = "System";

            }
        }
    }
}
