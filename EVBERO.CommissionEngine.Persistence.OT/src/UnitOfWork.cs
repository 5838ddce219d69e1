/*
 * Gives callers one CommissionContext, a set of repositories built over it, and ADO.NET helpers
 * that run raw SQL outside it. Each repository property creates its repository on first access,
 * passing the shared context and a logger typed to that repository, and then caches it. Because
 * every repository tracks changes in the same context, CompleteAsync saves all of them together.
 * The SQL helpers ignore the context: each call reads the connection string and the EnableMysql
 * and EnablePostgreSQL flags from environment variables, opens a new MySQL or PostgreSQL
 * connection (MySQL wins when both are on), and returns rows as a DataTable. When neither flag is
 * true they return without touching a database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.OT.Repositories;
using EVBERO.CommissionEngine.Persistence.OT.Repositories.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using System.Collections.Generic;
using MySqlDataAdapter = MySql.Data.MySqlClient.MySqlDataAdapter;
using MySqlCommand = MySql.Data.MySqlClient.MySqlCommand;
using MySqlConnection = MySql.Data.MySqlClient.MySqlConnection;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT
{
    /// <summary>
    /// Repository access is lazy and per instance, so two UnitOfWork objects never share
    /// repositories even when built over the same context. Dispose treats the context as owned by
    /// this object: it disposes it for every repository already handed out.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// The one EF Core context given to every repository. All of them add and modify entities
        /// in this single change tracker, so one CompleteAsync persists work done through several
        /// repositories in a single SaveChanges call.
        /// </summary>
        private readonly CommissionContext context;
        /// <summary>
        /// Used only to build one typed logger per repository when that repository is created. The
        /// category is the concrete repository type; for example,
        /// CreateLogger&lt;CycleTypeRepository&gt; logs under that class's full name, not under
        /// UnitOfWork.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Each repository field below starts null and is filled by its property's getter on first
        /// access. This file never resets one, so the instance is reused for the lifetime of this
        /// unit of work.
        /// </summary>
        private ICacheUpdatedTableRepository cacheUpdatedTables;
        private ICycleTypeRepository cycleTypes;
        private IEventTypeRepository eventTypes;
        private IFrequencyRepository frequencies;
        private ILanguageRepository languages;
        private IHbbOrderHistoryRepository hbbOrderStatuses;
        private IPostpaidHistoryRepository postpaidStatuses;
        private IPrepaidHistoryRepository prepaidStatuses;
        private IPaymentStatusRepository paymentStatuses;
        private IPaymentHistoryRepository paymentHistories;
        private IHbbOrderPaymentHistoryRepository hbbOrderPaymentHistories;
        /// <summary>
        /// Holds a HbbOrderPaymentHistorySchemaRepository despite the singular field name. The
        /// postpaid and prepaid schema fields follow the same pattern.
        /// </summary>
        private IHbbOrderPaymentSchemaRepository hbbOrderPaymentSchema;
        private IPostpaidPaymentHistoryRepository postpaidPaymentHistories;
        private IPostpaidPaymentSchemaRepository postpaidPaymentSchema;
        private IPrepaidPaymentHistoryRepository prepaidPaymentHistories;
        private IPrepaidPaymentSchemaRepository prepaidPaymentSchema;
        private IDistributorCommissionHistoriesRepository distributorCommissionHistory;
        private IStatusRepository statuses;
        private IAchievedEventRepository achievedEvents;
        private IActivationRepository activations;
        private IMasterDatumRepository masterData;
        private ISubscriptionRefillRepository subscriptionRefills;
        private ISchemaRepository schemas;
        private ISchemaDealerRepository schemaDealers;
        private ISchemaCalculationSpecificationRepository schemaCalculationSpecifications;
        private IProductSellingRepository productSellings;
        private IProductSellingExceptionRepository productSellingExceptions;
        private IPayoutTransactionRepository payoutTransactions;
        private INotificationMessageRepository notificationMessages;
        private INotificationMessageTextRepository notificationMessageTexts;
        private ILogRepository logs;
        private IInstantCommissionRequestLogRepository instantCommissionRequestLogs;
        private IInstantCommissionRequestRepository instantCommissionRequests;
        private IEvaluationResultRepository evaluationResults;
        private IElementRepository elements;
        private IEarningCommissionDatumRepository earningCommissionDatums;
        private IDwhtryRepository dwhtrys;
        private IDwhdumpsTrialRepository dwhdumpsTrials;
        private IDealerSuspensionRepository dealerSuspensions;
        private IDealerCycleTransactionActivationDatumRepository dealerCycleTransactionActivationDatums;
        private IDealerCommissionDataDetailRepository dealerCommissionDataDetails;
        private IDataDumpsTrialRepository dataDumpsTrials;
        private ICycleTransactionSchemaRepository cycleTransactionSchemas;
        private ICycleTransactionRepository cycleTransactions;
        private ICycleRepository cycles;
        private ICrossSellingMappingRepository crossSellingMappings;
        private IDealerCommissionDatumRepository dealerCommissionDatum;
        private ISystemConfigurationRepositrory systemConfigurations;
        private IDumpTrialsRepository dumpTrials;
        private IDumpTypesRepository dumpTypes;
        private IUpgradeHistoryRepository upgradeStatuses;
        /// <summary>
        /// Only stores the two references. No repository, connection or query is created here, so
        /// nothing touches the database until a property, CompleteAsync or one of the SQL helpers
        /// is used.
        /// </summary>
        public UnitOfWork(CommissionContext context, ILoggerFactory loggerFactory)
        {
            this.context = context;
            this.loggerFactory = loggerFactory;
        }
        public ICacheUpdatedTableRepository CacheUpdatedTables
        {
            get
            {
                // On first get, the repository is built over the shared context and cached; every
                // later get returns that same object. Any state the repository keeps internally
                // therefore carries over between calls on this unit of work.
                if (cacheUpdatedTables == null)
                {
                    cacheUpdatedTables = new CacheUpdatedTableRepository(context, loggerFactory.CreateLogger<CacheUpdatedTableRepository>());
                }
                return cacheUpdatedTables;
            }
        }

        public ICycleTypeRepository CycleTypes
        {
            get
            {
                if (cycleTypes == null)
                {
                    // The logger made here is typed to CycleTypeRepository, so its messages are
                    // filtered and grouped under that class rather than under the unit of work.
                    cycleTypes = new CycleTypeRepository(context, loggerFactory.CreateLogger<CycleTypeRepository>());
                }
                return cycleTypes;
            }
        }

        public IEventTypeRepository EventTypes
        {
            get
            {
                if (eventTypes == null)
                {
                    eventTypes = new EventTypeRepository(context, loggerFactory.CreateLogger<EventTypeRepository>());
                }
                return eventTypes;
            }
        }

        public IFrequencyRepository Frequencies
        {
            get
            {
                if (frequencies == null)
                {
                    frequencies = new FrequencyRepository(context, loggerFactory.CreateLogger<FrequencyRepository>());
                }
                return frequencies;
            }
        }
        public ILanguageRepository Languages
        {
            get
            {
                if (languages == null)
                {
                    languages = new LanguageRepository(context, loggerFactory.CreateLogger<LanguageRepository>());
                }
                return languages;
            }
        }
        public IHbbOrderHistoryRepository HbbOrderStatuses
        {
            get
            {
                if (hbbOrderStatuses == null)
                {
                    // The property speaks of statuses, but the instance is a
                    // HbbOrderHistoryRepository. Callers only see it through
                    // IHbbOrderHistoryRepository, so the concrete class can change here without
                    // touching them.
                    hbbOrderStatuses = new HbbOrderHistoryRepository(context, loggerFactory.CreateLogger<HbbOrderHistoryRepository>());
                }
                return hbbOrderStatuses;
            }
        }
        public IPostpaidHistoryRepository PostpaidStatuses
        {
            get
            {
                if (postpaidStatuses == null)
                {
                    // PostpaidStatuses and PrepaidStatuses are likewise backed by the history
                    // repositories of the same name.
                    postpaidStatuses = new PostpaidHistoryRepository(context, loggerFactory.CreateLogger<PostpaidHistoryRepository>());
                }
                return postpaidStatuses;
            }
        }
        public IPrepaidHistoryRepository PrepaidStatuses
        {
            get
            {
                if (prepaidStatuses == null)
                {
                    prepaidStatuses = new PrepaidHistoryRepository(context, loggerFactory.CreateLogger<PrepaidHistoryRepository>());
                }
                return prepaidStatuses;
            }
        }
        public IPaymentStatusRepository PaymentStatuses
        {
            get
            {
                if (paymentStatuses == null)
                {
                    paymentStatuses = new PaymentStatusRepository(context, loggerFactory.CreateLogger<PaymentStatusRepository>());
                }
                return paymentStatuses;
            }
        }


        public IPaymentHistoryRepository PaymentHistories
        {
            get
            {
                if (paymentHistories == null)
                {
                    paymentHistories = new PaymentHistoryRepository(context, loggerFactory.CreateLogger<PaymentHistoryRepository>());
                }
                return paymentHistories;
            }
        }

        public IHbbOrderPaymentHistoryRepository HbbOrderPaymentHistories
        {
            get
            {
                if (hbbOrderPaymentHistories == null)
                {
                    hbbOrderPaymentHistories = new HbbOrderPaymentHistoryRepository(context, loggerFactory.CreateLogger<HbbOrderPaymentHistoryRepository>());
                }
                return hbbOrderPaymentHistories;
            }
        }

        public IHbbOrderPaymentSchemaRepository HbbOrderPaymentSchemas
        {
            get
            {
                if (hbbOrderPaymentSchema == null)
                {
                    // The concrete class name carries History although the interface and property
                    // do not. Replacing the implementation means changing only this constructor
                    // call and the logger type argument, which should name the same class.
                    hbbOrderPaymentSchema = new HbbOrderPaymentHistorySchemaRepository(context, loggerFactory.CreateLogger<HbbOrderPaymentHistorySchemaRepository>());
                }
                return hbbOrderPaymentSchema;
            }
        }
        public IPostpaidPaymentHistoryRepository PostpaidPaymentHistories
        {
            get
            {
                if (postpaidPaymentHistories == null)
                {
                    postpaidPaymentHistories = new PostpaidPaymentHistoryRepository(context, loggerFactory.CreateLogger<PostpaidPaymentHistoryRepository>());
                }
                return postpaidPaymentHistories;
            }
        }
        public IPostpaidPaymentSchemaRepository PostpaidPaymentSchemas
        {
            get
            {
                if (postpaidPaymentSchema == null)
                {
                    // Same shape as the HBB schema property; the concrete class is
                    // PostpaidPaymentHistorySchemaRepository.
                    postpaidPaymentSchema = new PostpaidPaymentHistorySchemaRepository(context, loggerFactory.CreateLogger<PostpaidPaymentHistorySchemaRepository>());
                }
                return postpaidPaymentSchema;
            }
        }
        public IPrepaidPaymentHistoryRepository PrepaidPaymentHistories
        {
            get
            {
                if (prepaidPaymentHistories == null)
                {
                    prepaidPaymentHistories = new PrepaidPaymentHistoryRepository(context, loggerFactory.CreateLogger<PrepaidPaymentHistoryRepository>());
                }
                return prepaidPaymentHistories;
            }
        }
        public IPrepaidPaymentSchemaRepository PrepaidPaymentSchemas
        {
            get
            {
                if (prepaidPaymentSchema == null)
                {
                    // Same shape again for prepaid; the concrete class is
                    // PrepaidPaymentHistorySchemaRepository.
                    prepaidPaymentSchema = new PrepaidPaymentHistorySchemaRepository(context, loggerFactory.CreateLogger<PrepaidPaymentHistorySchemaRepository>());
                }
                return prepaidPaymentSchema;
            }
        }

        public IDistributorCommissionHistoriesRepository DistributorCommissionHistory
        {
            get
            {
                if (distributorCommissionHistory == null)
                {
                    // The property name is singular while the repository type is plural; both
                    // refer to the same single cached instance.
                    distributorCommissionHistory = new DistributorCommissionHistoriesRepository(context, loggerFactory.CreateLogger<DistributorCommissionHistoriesRepository>());
                }
                return distributorCommissionHistory;
            }
        }
        public IStatusRepository Statuses
        {
            get
            {
                if (statuses == null)
                {
                    statuses = new StatusRepository(context, loggerFactory.CreateLogger<StatusRepository>());
                }
                return statuses;
            }
        }

        public IAchievedEventRepository AchievedEvents
        {
            get
            {
                if (achievedEvents == null)
                {
                    achievedEvents = new AchievedEventRepository(context, loggerFactory.CreateLogger<AchievedEventRepository>());
                }
                return achievedEvents;
            }
        }
        public IActivationRepository Activations
        {
            get
            {
                if (activations == null)
                {
                    activations = new ActivationRepository(context, loggerFactory.CreateLogger<ActivationRepository>());
                }
                return activations;
            }
        }

        public IMasterDatumRepository MasterData
        {
            get
            {
                if (masterData == null)
                {
                    masterData = new MasterDatumRepository(context, loggerFactory.CreateLogger<MasterDatumRepository>());
                }
                return masterData;
            }
        }

        public ISubscriptionRefillRepository SubscriptionRefills
        {
            get
            {
                if (subscriptionRefills == null)
                {
                    subscriptionRefills = new SubscriptionRefillRepository(context, loggerFactory.CreateLogger<SubscriptionRefillRepository>());
                }
                return subscriptionRefills;
            }
        }
        public ISchemaRepository Schemas
        {
            get
            {
                if (schemas == null)
                {
                    // Creating this repository does not create SchemaDealers or
                    // SchemaCalculationSpecifications. Each related repository is built
                    // independently on its own first access, all over the same context.
                    schemas = new SchemaRepository(context, loggerFactory.CreateLogger<SchemaRepository>());
                }
                return schemas;
            }
        }
        public ISchemaDealerRepository SchemaDealers
        {
            get
            {
                if (schemaDealers == null)
                {
                    schemaDealers = new SchemaDealerRepository(context, loggerFactory.CreateLogger<SchemaDealerRepository>());
                }
                return schemaDealers;
            }
        }

        public ISchemaCalculationSpecificationRepository SchemaCalculationSpecifications
        {
            get
            {
                if (schemaCalculationSpecifications == null)
                {
                    schemaCalculationSpecifications = new SchemaCalculationSpecificationRepository(context, loggerFactory.CreateLogger<SchemaCalculationSpecificationRepository>());
                }
                return schemaCalculationSpecifications;
            }
        }

        public IProductSellingRepository ProductSellings
        {
            get
            {
                if (productSellings == null)
                {
                    productSellings = new ProductSellingRepository(context, loggerFactory.CreateLogger<ProductSellingRepository>());
                }
                return productSellings;
            }
        }
        public IProductSellingExceptionRepository ProductSellingExceptions
        {
            get
            {
                if (productSellingExceptions == null)
                {
                    productSellingExceptions = new ProductSellingExceptionRepository(context, loggerFactory.CreateLogger<ProductSellingExceptionRepository>());
                }
                return productSellingExceptions;
            }
        }
        public IPayoutTransactionRepository PayoutTransactions
        {
            get
            {
                if (payoutTransactions == null)
                {
                    // Writes made through this repository stay pending in the context until
                    // CompleteAsync is awaited, together with those of any other repository
                    // reached from this object.
                    payoutTransactions = new PayoutTransactionRepository(context, loggerFactory.CreateLogger<PayoutTransactionRepository>());
                }
                return payoutTransactions;
            }
        }
        public INotificationMessageRepository NotificationMessages
        {
            get
            {
                if (notificationMessages == null)
                {
                    notificationMessages = new NotificationMessageRepository(context, loggerFactory.CreateLogger<NotificationMessageRepository>());
                }
                return notificationMessages;
            }
        }
        public INotificationMessageTextRepository NotificationMessageTexts
        {
            get
            {
                if (notificationMessageTexts == null)
                {
                    notificationMessageTexts = new NotificationMessageTextRepository(context, loggerFactory.CreateLogger<NotificationMessageTextRepository>());
                }
                return notificationMessageTexts;
            }
        }

        public ILogRepository Logs
        {
            get
            {
                if (logs == null)
                {
                    // This is the only repository built with a third argument: the named argument
                    // SourceModule is fixed to "CommissionManager". The value is the same no
                    // matter which caller first reaches this property.
                    logs = new LogRepository(context, loggerFactory.CreateLogger<LogRepository>(), SourceModule: "CommissionManager");
                }
                return logs;
            }
        }

        public IInstantCommissionRequestLogRepository InstantCommissionRequestLogs
        {
            get
            {
                if (instantCommissionRequestLogs == null)
                {
                    // Built with the usual two arguments, without the SourceModule value that Logs
                    // receives.
                    instantCommissionRequestLogs = new InstantCommissionRequestLogRepository(context, loggerFactory.CreateLogger<InstantCommissionRequestLogRepository>());
                }
                return instantCommissionRequestLogs;
            }
        }

        public IInstantCommissionRequestRepository InstantCommissionRequests
        {
            get
            {
                if (instantCommissionRequests == null)
                {
                    instantCommissionRequests = new InstantCommissionRequestRepository(context, loggerFactory.CreateLogger<InstantCommissionRequestRepository>());
                }
                return instantCommissionRequests;
            }
        }

        public IEvaluationResultRepository EvaluationResults
        {
            get
            {
                if (evaluationResults == null)
                {
                    evaluationResults = new EvaluationResultRepository(context, loggerFactory.CreateLogger<EvaluationResultRepository>());
                }
                return evaluationResults;
            }
        }

        public IElementRepository Elements
        {
            get
            {
                if (elements == null)
                {
                    elements = new ElementRepository(context, loggerFactory.CreateLogger<ElementRepository>());
                }
                return elements;
            }
        }
        public IEarningCommissionDatumRepository EarningCommissionDatums
        {
            get
            {
                if (earningCommissionDatums == null)
                {
                    earningCommissionDatums = new EarningCommissionDatumRepository(context, loggerFactory.CreateLogger<EarningCommissionDatumRepository>());
                }
                return earningCommissionDatums;
            }
        }

        public IDwhtryRepository Dwhtrys
        {
            get
            {
                if (dwhtrys == null)
                {
                    dwhtrys = new DwhtryRepository(context, loggerFactory.CreateLogger<DwhtryRepository>());
                }
                return dwhtrys;
            }
        }

        public IDwhdumpsTrialRepository DwhdumpsTrials
        {
            get
            {
                if (dwhdumpsTrials == null)
                {
                    dwhdumpsTrials = new DwhdumpsTrialRepository(context, loggerFactory.CreateLogger<DwhdumpsTrialRepository>());
                }
                return dwhdumpsTrials;
            }
        }

        public IDealerSuspensionRepository DealerSuspensions
        {
            get
            {
                if (dealerSuspensions == null)
                {
                    dealerSuspensions = new DealerSuspensionRepository(context, loggerFactory.CreateLogger<DealerSuspensionRepository>());
                }
                return dealerSuspensions;
            }
        }

        public IDealerCycleTransactionActivationDatumRepository DealerCycleTransactionActivationDatums
        {
            get
            {
                if (dealerCycleTransactionActivationDatums == null)
                {
                    dealerCycleTransactionActivationDatums = new DealerCycleTransactionActivationDatumRepository(context, loggerFactory.CreateLogger<DealerCycleTransactionActivationDatumRepository>());
                }
                return dealerCycleTransactionActivationDatums;
            }
        }
        public IDealerCommissionDataDetailRepository DealerCommissionDataDetails
        {
            get
            {
                if (dealerCommissionDataDetails == null)
                {
                    dealerCommissionDataDetails = new DealerCommissionDataDetailRepository(context, loggerFactory.CreateLogger<DealerCommissionDataDetailRepository>());
                }
                return dealerCommissionDataDetails;
            }
        }
        public IDataDumpsTrialRepository DataDumpsTrials
        {
            get
            {
                if (dataDumpsTrials == null)
                {
                    dataDumpsTrials = new DataDumpsTrialRepository(context, loggerFactory.CreateLogger<DataDumpsTrialRepository>());
                }
                return dataDumpsTrials;
            }
        }

        public ICycleTransactionSchemaRepository CycleTransactionSchemas
        {
            get
            {
                if (cycleTransactionSchemas == null)
                {
                    cycleTransactionSchemas = new CycleTransactionSchemaRepository(context, loggerFactory.CreateLogger<CycleTransactionSchemaRepository>());
                }
                return cycleTransactionSchemas;
            }
        }

        public ICycleTransactionRepository CycleTransactions
        {
            get
            {
                if (cycleTransactions == null)
                {
                    // CycleTransactions and Cycles are separate cached instances. Reading a cycle
                    // through one and changing transactions through the other still goes through
                    // the same tracked context.
                    cycleTransactions = new CycleTransactionRepository(context, loggerFactory.CreateLogger<CycleTransactionRepository>());
                }
                return cycleTransactions;
            }
        }

        public ICycleRepository Cycles
        {
            get
            {
                if (cycles == null)
                {
                    cycles = new CycleRepository(context, loggerFactory.CreateLogger<CycleRepository>());
                }
                return cycles;
            }
        }

        public ICrossSellingMappingRepository CrossSellingMappings
        {
            get
            {
                if (crossSellingMappings == null)
                {
                    crossSellingMappings = new CrossSellingMappingRepository(context, loggerFactory.CreateLogger<CrossSellingMappingRepository>());
                }
                return crossSellingMappings;
            }
        }
        public IDealerCommissionDatumRepository DealerCommissionDatum
        {
            get
            {
                if (dealerCommissionDatum == null)
                {
                    dealerCommissionDatum = new DealerCommissionDatumRepository(context, loggerFactory.CreateLogger<DealerCommissionDatumRepository>());
                }
                return dealerCommissionDatum;
            }
        }

        public ISystemConfigurationRepositrory SystemConfigurations
        {
            get
            {
                if (systemConfigurations == null)
                {
                    // The interface and class names are spelled Repositrory, so references
                    // elsewhere must use that exact spelling.
                    systemConfigurations = new SystemConfigurationRepositrory(context, loggerFactory.CreateLogger<SystemConfigurationRepositrory>());
                }
                return systemConfigurations;
            }
        }
        public IDumpTrialsRepository DumpTrials
        {
            get
            {
                if (dumpTrials == null)
                {
                    dumpTrials = new DumpTrialsRepository(context, loggerFactory.CreateLogger<DumpTrialsRepository>());
                }
                return dumpTrials;
            }
        }

        public IDumpTypesRepository DumpTypes
        {
            get
            {
                if (dumpTypes == null)
                {
                    dumpTypes = new DumpTypesRepository(context, loggerFactory.CreateLogger<DumpTypesRepository>());
                }
                return dumpTypes;
            }
        }

        public IUpgradeHistoryRepository UpgradeStatuses
        {
            get
            {
                if (upgradeStatuses == null)
                {
                    // The property speaks of statuses, but the instance is an
                    // UpgradeHistoryRepository.
                    upgradeStatuses = new UpgradeHistoryRepository(context, loggerFactory.CreateLogger<UpgradeHistoryRepository>());
                }
                return upgradeStatuses;
            }
        }


        /// <summary>
        /// Saves every pending change tracked by the shared context, whichever repository made it,
        /// and returns the number of state entries written, as SaveChangesAsync reports it. Nothing
        /// done through the repositories is persisted until this is awaited. The raw SQL helpers
        /// below bypass the context, so their effects are neither part of this save nor undone by
        /// skipping it.
        /// </summary>
        public async Task<int> CompleteAsync()
        {
            return await context.SaveChangesAsync();
        }


        /// <summary>
        /// Execute Store Procedure
        /// </summary>
        /// <param name="storeProcedure">storeProcedure , storeProcedure Name</param>
        /// <param name="parameters">List of parameter , example: new SqlParameter("param1",1), new SqlParameter("param2", 2)</param>
        /// <returns>Return Data Result in data table</returns>
        public DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters)
    {
        // Stays null unless one of the provider branches runs. With both flags false, this method
        // therefore returns null, whereas ExecuteQuery returns an empty table.
        DataTable dataTable = null;
        try
        {
            // Every call reads the environment again and opens its own connection. The shared
            // context, and any timeout set through CommandTimeOut, play no part here.
            var connSrting = System.Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
            // bool.Parse accepts only true or false in any letter case. A missing variable throws
            // ArgumentNullException and other text throws FormatException, and the catch below
            // rethrows either unchanged. Both flags must be defined even when only one provider is
            // used.
            var enableMysql = bool.Parse(System.Environment.GetEnvironmentVariable("EnableMysql"));
            var enablePostgreSQL = bool.Parse(System.Environment.GetEnvironmentVariable("EnablePostgreSQL"));

            // MySQL is checked first, so when both flags are true the PostgreSQL branch is never
            // reached.
            if (enableMysql)
                {
                    using (MySqlConnection conn = new MySqlConnection(connSrting))
                    {
                        conn.Open();
                        using (MySqlCommand cmd = new MySqlCommand())
                        {
                            cmd.CommandText = storeProcedure;
                            cmd.Connection = conn;
                            // With the StoredProcedure command type, CommandText holds only the
                            // procedure name; the provider builds the call from it and the bound
                            // parameters.
                            cmd.CommandType = CommandType.StoredProcedure;

                            // Passing null, or no arguments at all, calls the procedure without
                            // parameters.
                            if (parameters != null)
                            {
                                foreach (var entry in parameters)
                                {
                                    // Each entry is either one parameter object or an enumerable
                                    // of them, which is flattened. Items are read dynamically, so
                                    // any object with ParameterName and Value works; for example,
                                    // new SqlParameter("param1", 1) binds @param1 = 1. An item
                                    // lacking either member fails at runtime with a binder
                                    // exception.
                                    foreach (dynamic item in entry is System.Collections.IEnumerable list ? list.Cast<object>() : new[] { entry })
                                    {
                                        // The "@" prefix is added here, so callers pass bare
                                        // names; a name that already starts with "@" would end up
                                        // with two.
                                        cmd.Parameters.AddWithValue("@" + item.ParameterName, item.Value);
                                    }
                                }
                            }

                            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                            {
                                dataTable = new DataTable();
                                // Fill runs the procedure and loads its first result set into the
                                // table, with column types taken from the provider's reader.
                                adapter.Fill(dataTable);
                                // The connection is closed here and then disposed again by the
                                // enclosing using when the return leaves the block.
                                conn.Close();
                                return dataTable;
                            }
                        }

                    }
                }
            else if (enablePostgreSQL)
            {
                // Mirrors the MySQL branch with Npgsql types, including the dynamic parameter
                // flattening and the "@" prefix on each name.
                using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(connSrting))
                {
                    conn.Open();
                    using (Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand())
                    {
                        cmd.CommandText = storeProcedure;
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;

                        if (parameters != null)
                        {
                            foreach (var entry in parameters)
                            {
                                foreach (dynamic item in entry is System.Collections.IEnumerable list ? list.Cast<object>() : new[] { entry })
                                {
                                    cmd.Parameters.AddWithValue("@" + item.ParameterName, item.Value);
                                }
                            }
                        }

                        using (Npgsql.NpgsqlDataAdapter adapter = new Npgsql.NpgsqlDataAdapter(cmd))
                        {
                            dataTable = new DataTable();
                            adapter.Fill(dataTable);
                            conn.Close();
                            return dataTable;
                        }
                    }
                }
            }
                // Reached only when both flags are false; it returns the null set above, so
                // callers must be ready for a null table.
                return dataTable;
        }
        catch (Exception)
        {
            // Rethrows the original exception with its stack trace intact; this method adds no
            // wrapping, unlike ExecuteQuery and ExecuteSQLView.
            throw;
        }
    }

        /// <summary>
        /// Execute Query
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Returns data in DataTable</returns>
        public DataTable ExecuteQuery(string query)
        {
            // Created up front so the fall-through return at the end gives an empty table, not
            // null, when both flags are false.
            DataTable dataTable = new DataTable();
            try
            {
                var connSrting = System.Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                var enableSqlVar = System.Environment.GetEnvironmentVariable("EnableMysql");
                // Unlike ExecuteStoreProcedure, an absent or empty flag is reported with an
                // explicit message before parsing. This message calls the variable enableSqlVar.
                // The connection string itself is not checked.
                if (string.IsNullOrEmpty(enableSqlVar))
                {
                    throw new Exception($"enableSqlVar invironment variable is not defined");
                }
                var enableMysql = bool.Parse(enableSqlVar);
                var enablePostgreSqlVar = System.Environment.GetEnvironmentVariable("EnablePostgreSQL");
                if (string.IsNullOrEmpty(enablePostgreSqlVar))
                {
                    throw new Exception($"EnablePostgreSQL invironment variable is not defined");
                }
                var enablePostgreSQL = bool.Parse(enablePostgreSqlVar);
                // As in ExecuteStoreProcedure, MySQL takes precedence when both flags are true.
                if (enableMysql)
                    {
                            using (var connection = new MySqlConnection(connSrting))
                            {
                                connection.Open();
                                using (var cmd = new MySqlCommand(query, connection))
                                {
                                    // Load pulls all rows from the reader into the table. The
                                    // query text runs exactly as given with no parameters, so any
                                    // values must already be part of the string.
                                    dataTable.Load(cmd.ExecuteReader());
                                }
                                connection.Close();
                                return dataTable;
                            }
                    }
                else if (enablePostgreSQL)
                {
                    using (var connection = new Npgsql.NpgsqlConnection(connSrting))
                    {
                        connection.Open();
                        using (var cmd = new Npgsql.NpgsqlCommand(query, connection))
                        {
                            // PostgreSQL path, identical to the MySQL one apart from the Npgsql
                            // types.
                            dataTable.Load(cmd.ExecuteReader());
                        }
                        connection.Close();
                        return dataTable;
                    }
                }
                // Reached only when both flags are false; it returns the empty table made at the
                // start.
                return dataTable;
            }
            catch (Exception ex)
            {
                // Every failure, including the explicit flag errors above, reaches callers as a
                // plain Exception with this prefix. Only ex.Message is carried over, so the
                // original exception type and stack trace are not available to them.
                throw new Exception("Error While Executing Query , " + ex.Message);
            }
        }

        /// <summary>
        /// Execute Query
        /// </summary>
        /// <param name="query">Query</param>
        /// <param name="parameters">parameters</param>
        /// <returns>Returns data in DataTable</returns>
        public DataTable ExecuteQuery(string query, Dictionary<string, string> parameters)
        {
            DataTable dataTable = new DataTable();
            try
            {
                var connSrting = System.Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                var enableSqlVar = System.Environment.GetEnvironmentVariable("EnableMysql");
                if (string.IsNullOrEmpty(enableSqlVar))
                {
                    throw new Exception($"enableSqlVar invironment variable is not defined");
                }
                var enableMysql = bool.Parse(enableSqlVar);
                var enablePostgreSqlVar = System.Environment.GetEnvironmentVariable("EnablePostgreSQL");
                if (string.IsNullOrEmpty(enablePostgreSqlVar))
                {
                    throw new Exception($"EnablePostgreSQL invironment variable is not defined");
                }
                var enablePostgreSQL = bool.Parse(enablePostgreSqlVar);
                if (enableMysql)
                    {

                        using (var connection = new MySqlConnection(connSrting))
                        {
                            connection.Open();
                            using (var cmd = new MySqlCommand(query, connection))
                            {
                                // MySQL gets the dictionary keys unchanged, so each key must match
                                // the placeholder in the query text, e.g. "@id" for "WHERE id =
                                // @id". Every value is bound as a string. A null dictionary throws
                                // here, and the catch rewraps that error.
                                foreach (var parameter in parameters)
                                {
                                    cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                                }
                                dataTable.Load(cmd.ExecuteReader());
                            }
                            connection.Close();
                            return dataTable;
                        }
                    }
                else if (enablePostgreSQL)
                {
                    using (var connection = new Npgsql.NpgsqlConnection(connSrting))
                    {
                        connection.Open();
                        using (var cmd = new Npgsql.NpgsqlCommand(query, connection))
                        {
                            foreach (var parameter in parameters)
                            {
                                Npgsql.NpgsqlParameter npgsqlParameter = new Npgsql.NpgsqlParameter();
                                npgsqlParameter.ParameterName = parameter.Key;
                                // Keys whose lowercase form contains "date" are bound as DateTime.
                                // For example, "FromDate" becomes "fromdate" and matches, and so
                                // does "UpdatedBy", because "updatedby" contains those four
                                // letters. Such values must be exactly in yyyy-MM-dd form, or
                                // ParseExact throws FormatException, which the catch rewraps.
                                if (parameter.Key.ToLower().Contains("date"))
                                {
                                    npgsqlParameter.DbType = System.Data.DbType.DateTime;
                                    // The parsed value has no time part and an Unspecified Kind.
                                    npgsqlParameter.Value = DateTime.ParseExact(parameter.Value, "yyyy-MM-dd", null);
                                }
                                else
                                {
                                    // Values for all other keys are sent as text, so the server
                                    // must accept a string for those placeholders.
                                    npgsqlParameter.Value = parameter.Value;
                                }
                                cmd.Parameters.Add(npgsqlParameter);
                            }

                            dataTable.Load(cmd.ExecuteReader());
                        }
                        connection.Close();
                        return dataTable;
                    }
                }
                    return dataTable;
            }
            catch (Exception ex)
            {
                // The same wrapping as in the parameterless overload: message prefixed, original
                // exception not attached.
                throw new Exception("Error While Executing Query , " + ex.Message);
            }
        }

        /// <summary>
        /// Execute SQL View
        /// </summary>
        /// <typeparam name="T">T stands for model object for the query will be result example for mapping</typeparam>
        /// <returns>Returns data in DataTable</returns>
        public DataTable ExecuteSQLView<T>(string viewName, string whereQuery = "")
    {
        // The flags are parsed before the try, so a missing or malformed flag escapes as the raw
        // ArgumentNullException or FormatException rather than the wrapped view error below.
        var enableMysql = bool.Parse(System.Environment.GetEnvironmentVariable("EnableMysql"));
        var enablePostgreSQL = bool.Parse(System.Environment.GetEnvironmentVariable("EnablePostgreSQL"));
        // The column list comes from T's public properties as reflection reports them. T is used
        // only for these names; the result is still an untyped DataTable, not a list of T.
        PropertyInfo[] properties = typeof(T).GetProperties();
        List<string> propertiesName = new List<string>();
        DataTable dataTable = new DataTable();
        try
        {
            var connSrting = System.Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
            if (enableMysql)
                {

                    // In MySQL the property names are used bare; for example, a T with Id and Name
                    // gives "SELECT Id,Name FROM " followed by viewName.
                    foreach (var property in properties)
                    {
                        propertiesName.Add(property.Name);
                    }
                    var colNames = string.Join(',', propertiesName);
                    // A T with no public properties makes the join empty, so every column of the
                    // view is selected instead.
                    if (string.IsNullOrEmpty(colNames))
                    {
                        colNames = "*";
                    }
                    var query = $"SELECT {colNames} FROM {viewName}";
                    if (!string.IsNullOrEmpty(whereQuery))
                    {
                        // whereQuery is appended as SQL text after the keyword; for example, "Id >
                        // 5" yields "... where Id > 5", so it must not begin with WHERE itself.
                        query += $" where " + whereQuery;
                    }
                    using (var connection = new MySqlConnection(connSrting))
                    {
                        connection.Open();
                        using (var cmd = new MySqlCommand(query, connection))
                        {
                            dataTable.Load(cmd.ExecuteReader());
                        }
                        connection.Close();
                        return dataTable;
                    }
                }
                else if (enablePostgreSQL)
                {
                    foreach (var property in properties)
                    {
                        // In PostgreSQL each name is quoted and prefixed with the alias s, so Id
                        // becomes s."Id". Quoting keeps the property's exact letter case, which
                        // PostgreSQL would otherwise fold to lower case.
                        propertiesName.Add($"s.\"{property.Name}\"");
                    }
                    var colNames = string.Join(',', propertiesName);
                    if (string.IsNullOrEmpty(colNames))
                    {
                        colNames = "*";
                    }
                    // The alias s is declared here, after the view name, so whereQuery may refer
                    // to columns as s."Column".
                    var query = $"SELECT {colNames} FROM {viewName} s";
                    if (!string.IsNullOrEmpty(whereQuery))
                    {
                        query += $" where " + whereQuery;
                    }
                    using (var connection = new Npgsql.NpgsqlConnection(connSrting))
                    {
                        connection.Open();
                        using (var cmd = new Npgsql.NpgsqlCommand(query, connection))
                        {
                            dataTable.Load(cmd.ExecuteReader());
                        }
                        connection.Close();
                        return dataTable;
                    }
                }
                // Reached only when both flags are false; it returns the empty table.
                return dataTable;
        }
        catch (Exception ex)
        {
            // Only the message of the original error is kept, prefixed with this text.
            throw new Exception("Error While Executing View , " + ex.Message);
        }
    }

        /// <summary>
        /// Sets the timeout, in seconds, for commands issued through the shared context; null
        /// returns to the provider default. The SQL helpers above build their own commands and
        /// ignore this setting.
        /// </summary>
        public void CommandTimeOut(int? x)
        {
            context.Database.SetCommandTimeout(x);
        }
        /// <summary>
        /// Dispose context
        /// </summary>
        public void Dispose()
        {
            // Disposes the shared context. Repositories already handed out keep their reference to
            // it, so later use through them, or CompleteAsync, fails with an object-disposed
            // error. The SQL helpers never touch the context and keep working.
            context.Dispose();
        }
        public object Context()
        {
            // Returns the same shared context, typed as object, so callers must cast it to
            // CommissionContext. Changes they make through it are saved by CompleteAsync along
            // with those of the repositories.
            return context;
        }
    }
}
