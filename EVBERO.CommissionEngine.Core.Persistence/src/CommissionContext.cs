/*
 * EF Core context for the commission engine, built on Audit.NET's AuditDbContext. During
 * configuration it reads environment variables to choose MySQL or PostgreSQL and to set the global
 * audit switch. Each DbSet maps one table, and model creation applies seed data.
 * ExecuteStoreProcedure runs a stored procedure on the context's own connection and returns a
 * DataTable. Both save overrides detect changes, give "System" as CreatedBy to new ITable rows
 * that lack one, and then hand off to the auditing base save.
 */
using Audit.EntityFramework;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Log = EVBERO.CommissionEngine.Core.Domain.Log;

namespace EVBERO.CommissionEngine.Core.Persistence
{
    public class CommissionContext : AuditDbContext
    {
        /// <summary>
        /// Used when options come from dependency injection; EF Core still calls OnConfiguring
        /// afterward, so the environment variables it parses must be present in this case too.
        /// </summary>
        public CommissionContext(DbContextOptions<CommissionContext> options)
            : base(options)
        {
        }

        // default constructor needs access to audit
        public CommissionContext()
        {
        }

        /// <summary>
        /// bool.Parse throws if EnableMysql or EnablePostgreSQL is missing or is not true or false
        /// (in any letter case), so both must always be set. MySQL wins when both are true; when
        /// both are false nothing is configured here, and the provider must come from the
        /// constructor's options.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
             var EnableMysql = bool.Parse(Environment.GetEnvironmentVariable("EnableMysql"));
             var EnablePostgreSQL = bool.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL"));
             if (EnableMysql)
             {

                // AuditDisabled is a static Audit.NET setting, so it applies to every context in
                // the process, not only to this one.
                Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled"));
                var constr = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                 optionsBuilder.UseMySql(constr, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")));
             }
             else if (EnablePostgreSQL)
             {

                Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled"));
                var constr = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                optionsBuilder.UseNpgsql(constr);
                // Both AppContext switches are process-wide. The first lets local and unspecified
                // DateTime values, such as the entities' DateTime.Now defaults, be written to
                // timestamp columns. The second keeps DateTime.MinValue and MaxValue as plain
                // dates instead of infinity values.
                AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
                AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);

            }

        }

        /// <summary>
        /// There is one DbSet per mapped table; Domain.Status, Domain.PaymentStatus and the Log
        /// alias name the domain types by their namespace.
        /// </summary>
        public DbSet<Activation> Activations { get; set; }
        public DbSet<AchievedEvent> AchievedEvents { get; set; }
        public DbSet<CycleType> CycleTypes { get; set; }
        public DbSet<Domain.Status> Statuses { get; set; }
        public DbSet<Domain.PaymentStatus> PaymentStatuses { get; set; }
        public DbSet<Language> Languages { get; set; }
        public DbSet<EventType> EventTypes { get; set; }
        public DbSet<Frequency> Frequencies { get; set; }
        public DbSet<CacheUpdatedTable> CacheUpdatedTables { get; set; }
        public DbSet<SubscriptionRefill> SubscriptionRefills { get; set; }
        public DbSet<Schema> Schemas { get; set; }
        public DbSet<SchemaDealer> SchemaDealers { get; set; }
        public DbSet<SchemaCalculationSpecification> SchemaCalculationSpecifications { get; set; }

        public DbSet<ProductSelling> ProductSellings { get; set; }
        public DbSet<ProductSellingException> ProductSellingExceptions { get; set; }

        public DbSet<PayoutTransaction> PayoutTransactions { get; set; }
        public DbSet<NotificationMessage> NotificationMessages { get; set; }
        public DbSet<NotificationMessageText> NotificationMessageTexts { get; set; }
        public DbSet<MasterDatum> MasterDatums { get; set; }
        public DbSet<Log> Logs { get; set; }
        public DbSet<InstantCommissionRequestLog> InstantCommissionRequestLogs { get; set; }
        public DbSet<InstantCommissionRequest> InstantCommissionRequests { get; set; }
        public DbSet<EvaluationResult> EvaluationResults { get; set; }
        public DbSet<Element> Elements { get; set; }
        public DbSet<EarningCommissionDatum> EarningCommissionDatums { get; set; }
        public DbSet<Dwhtry> Dwhtrys { get; set; }
        public DbSet<DwhdumpsTrial> DwhdumpsTrials { get; set; }
        public DbSet<DealerSuspension> DealerSuspensions { get; set; }
        public DbSet<DealerCycleTransactionActivationDatum> DealerCycleTransactionActivationDatums { get; set; }
        public DbSet<DealerCommissionDataDetail> DealerCommissionDataDetails { get; set; }
        public DbSet<DataDumpsTrial> DataDumpsTrials { get; set; }
        public DbSet<CycleTransactionSchema> CycleTransactionSchemas { get; set; }
        public DbSet<CycleTransaction> CycleTransactions { get; set; }
        public DbSet<Cycle> Cycles { get; set; }
        public DbSet<CrossSellingMapping> CrossSellingMappings { get; set; }
        public DbSet<SystemConfiguration> SystemConfigurations { get; set; }

        public DbSet<DumpTrials> DumpTrials { get; set; }
        public DbSet<DumpTypes> DumpTypes { get; set; }
        public DbSet<OrderHistory> OrderHistories { get; set; }
        public DbSet<PaymentHistory> PaymentHistories { get; set; }
        public DbSet<UpgradeHistory> UpgradeHistories { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ChannelMember> ChannelMember { get; set; }
        public DbSet<ChannelMembersCriteria> ChannelMembersCriteria { get; set; }
        public DbSet<CommissionInfoCapture> CommissionInfoCapture { get; set; }
        public DbSet<CommissionInfoTypes> CommissionInfoTypes { get; set; }
        public DbSet<CommissionRules> CommissionRules { get; set; }
        public DbSet<CommissionRulesOperations> CommissionRulesOperations { get; set; }
        public DbSet<CommissionRulesDataType> CommissionRulesDataType { get; set; }
        public DbSet<CommissionRulesOperationsDataType> CommissionRulesOperationsDataType { get; set; }
        public DbSet<HierarchyType> HierarchyTypes { get; set; }
        public DbSet<DMSHayyakPlus> DMSHayyakPlus { get; set; }
        public DbSet<DMSRechargeHistory> DMSRechargeHistory { get; set; }
        public DbSet<DMSBillPaymentHistory> DMSBillPaymentHistory { get; set; }
        public DbSet<UserAuthorization> UserAuthorizations { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<PayoutTransactionActualization> PayoutTransactionActualizations { get; set; }
        public DbSet<Events_Records> Events_Records { get; set; }
        public DbSet<Calculator_Configuration> Calculator_Configurations { get; set; }
        public DbSet<DTMCommand> DTMCommands { get; set; }

        /// <summary>
        /// Using store procedure to get Payout  command could not handle this type of query
        /// </summary>
        /// <param name="storeProcedure"></param>
        /// <param name="parameters"></param>
        /// <returns>Datatable</returns>
        public DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters)
        {
            DataTable dataTable = new DataTable();

            // The command uses the context's own connection, so it targets whichever database the
            // options or OnConfiguring chose. Only the command is disposed; the connection stays
            // open until the context closes it.
            using (DbCommand cmd = Database.GetDbConnection().CreateCommand())
            {
                cmd.CommandText = storeProcedure;
                cmd.CommandType = CommandType.StoredProcedure;

                // Each element must be a parameter object of the active provider; a null array
                // adds nothing, and calling with no extra arguments passes an empty array.
                if (parameters != null)
                    cmd.Parameters.AddRange(parameters);

                Database.OpenConnection();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Load fills the table from the first result set and takes its columns from
                    // the reader's schema, so a procedure that returns no rows gives an empty
                    // table that still has columns.
                    dataTable.Load(reader);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Model configuration beyond attributes and conventions comes from the Seed extension,
        /// which runs when EF Core builds the model.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Seed();
        }

        /// <summary>
        /// DetectChanges must run before ProcessCreation. A NotificationMessageText that was only
        /// added to a tracked message's NotificationMessageTexts collection becomes Added only when
        /// changes are detected, so without this step it would be saved with no CreatedBy.
        /// </summary>
        public override int SaveChanges()
        {
            ChangeTracker.DetectChanges();
            ProcessCreation();
            return base.SaveChanges();
        }

        /// <summary>
        /// Follows the same two steps as SaveChanges before the asynchronous base save; passing
        /// true accepts all tracked changes once the save succeeds.
        /// </summary>
        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            ChangeTracker.DetectChanges();
            ProcessCreation();
            return await base.SaveChangesAsync(true, cancellationToken);
        }

        /// <summary>
        /// Public, so it can be called without saving, but it only sees entries the tracker already
        /// marks as Added; modified and unchanged rows are never changed.
        /// </summary>
        public void ProcessCreation()
        {
            var addedList =
                ChangeTracker.Entries<Domain.Interfaces.ITable>()
                         .Where(e => e.State == EntityState.Added);
            // a row that names its creator keeps it (a stored order's CreatedBy is its dealer)
            foreach (var item in addedList.Where(e => string.IsNullOrEmpty(e.Entity.CreatedBy)))
            {
                item.Entity.CreatedBy = "System";
            }
        }
    }
}
