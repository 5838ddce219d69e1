/*
 * Entity Framework context for the commission database, built on Audit.EntityFramework's
 * AuditDbContext. OnConfiguring picks MySQL or PostgreSQL from environment switches and sets the
 * global audit switch, the DbSet properties expose the entity tables, and OnModelCreating adds the
 * seed rows from ModelBuilderExtensions. Both SaveChanges overrides detect changes first, then
 * stamp CreatedBy on newly added ITable entities before the base save runs. ExecuteStoreProcedure
 * runs a stored procedure on the context's own connection and returns its rows as a DataTable.
 */
namespace EVBERO.CommissionEngine.Persistence.OT;

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Audit.Core;
using Audit.EntityFramework;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Domain.OT.Data;
using Microsoft.EntityFrameworkCore;
using Npgsql;

public class CommissionContext : AuditDbContext
{
    public CommissionContext(DbContextOptions<CommissionContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// No options are passed here, so OnConfiguring alone decides the provider.
    /// </summary>
    public CommissionContext() : base()
    {/*For Unit Testing Only*/}

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Both switches go through bool.Parse, so each must hold true or false text even when only
        // one is used. MySQL wins when both are true. When neither is true, no provider is set
        // here and only the options given to the constructor can supply one.
        bool EnableMysql = bool.Parse(Environment.GetEnvironmentVariable("EnableMysql")!);
        bool EnablePostgreSQL = bool.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL")!);

        if (EnableMysql)
        {
            // Audit.Core.Configuration is static, so this turns auditing on or off for the whole
            // process each time a context is configured.
            Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled")!);
            string mySQlConnString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString")!;

            // DBServerVersion is parsed into the server version that the MySQL provider uses to
            // shape its SQL.
            optionsBuilder.UseMySql(mySQlConnString, ServerVersion.Parse(Environment.GetEnvironmentVariable("DBServerVersion")!));

        }
        else if (EnablePostgreSQL)
        {
            Audit.Core.Configuration.AuditDisabled = bool.Parse(Environment.GetEnvironmentVariable("AuditDisabled")!);
            string postgreSQlConnString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString")!;

            optionsBuilder.UseNpgsql(postgreSQlConnString);
            // These AppContext switches are process-wide: the first keeps Npgsql's older
            // DateTime-to-timestamp mapping, and the second stops DateTime.MinValue and MaxValue
            // from being read and written as infinity.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);
        }
    }

    #region DbSet
    /// <summary>
    /// By EF Core convention a table takes its DbSet property name unless the entity maps it
    /// otherwise; the history tables named in the seeded queries match OrderHistories,
    /// PaymentHistories and UpgradeHistories here.
    /// </summary>
    public DbSet<Activation> Activations { get; set; }
    public DbSet<AchievedEvent> AchievedEvents { get; set; }
    public DbSet<CycleType> CycleTypes { get; set; }
    public DbSet<Status> Statuses { get; set; }
    public DbSet<PaymentStatus> PaymentStatuses { get; set; }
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
    public DbSet<Domain.OT.Data.SystemConfiguration> SystemConfigurations { get; set; }
    public DbSet<DumpTrials> DumpTrials { get; set; }
    public DbSet<DumpTypes> DumpTypes { get; set; }
    public DbSet<OrderHistory> OrderHistories { get; set; }
    public DbSet<PaymentHistory> PaymentHistories { get; set; }
    public DbSet<UpgradeHistory> UpgradeHistories { get; set; }
    public DbSet<HbborderPaymentHistorySchema> HbborderPaymentHistoriesSchema { get; set; }
    public DbSet<PrepaidPaymentHistorySchema> PrepaidPaymentHistorySchema { get; set; }
    public DbSet<PostpaidPaymentHistorySchema> PostpaidPaymentHistorySchema { get; set; }
    #endregion DbSet
    #region   Execute Procedures
    /// <summary>
    /// The procedure runs on the context's own connection; each element of parameters must be a
    /// parameter object of that connection's provider, and a null array sends no parameters.
    /// </summary>
    public DataTable ExecuteStoreProcedure(string storeProcedure, params object?[]? parameters)
    {
        DataTable dt = new DataTable();


        using (DbCommand command = Database.GetDbConnection().CreateCommand())
        {
            command.CommandText = storeProcedure;
            command.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            // The adapter comes from the provider factory of the live connection, so the same code
            // serves MySQL and PostgreSQL. Fill opens a closed connection and closes it again
            // afterwards. The using blocks dispose the command and the adapter but not the
            // connection, which stays with the context.
            using (DbDataAdapter da = DbProviderFactories.GetFactory(command.Connection!)!.CreateDataAdapter()!)
            {
                da.SelectCommand = command;
                da.Fill(dt);
                return dt;
            }
        }
    }


    #endregion

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {

        // Seed data is the only thing added to the model here; tables and columns come from the
        // DbSet properties and EF conventions.
        modelBuilder.Seed();
    }

    public override int SaveChanges()
    {
        // Changes are detected before stamping, so entities newly reachable through navigation
        // properties are already in the Added state and get their CreatedBy set.
        ChangeTracker.DetectChanges();
       
        
        ProcessCreation();
        return base.SaveChanges();
    }

    public async override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        ChangeTracker.DetectChanges();

        ProcessCreation();

        // Same order as in SaveChanges; acceptAllChangesOnSuccess true keeps the default of
        // marking entities unchanged after a successful save.
        return await base.SaveChangesAsync(acceptAllChangesOnSuccess: true, cancellationToken);
    }

    /// <summary>
    /// Overwrites CreatedBy with System on every Added entity that implements ITable, whatever the
    /// caller set; rows seeded with HasData are not saved through this context and keep their Seed
    /// value.
    /// </summary>
    public void ProcessCreation()
    {
        foreach (var entry in ChangeTracker.Entries<ITable>().Where(e => e.State == EntityState.Added))
        {
            entry.Entity.CreatedBy = "System";
        }
    }
}
