/*
 * Gives callers one object through which to reach every table repository, all built on one shared
 * CommissionContext. Each repository is created on its first access with a logger from the factory
 * and then cached, so later reads return the same instance, and changes they track wait in the
 * same context until CompleteAsync saves them in one call. ExecuteStoreProcedure, ExecuteQuery and
 * ExecuteSQLView instead run raw SQL on fresh connections opened from the
 * CommissionEngineConnectionString environment variable. They choose MySQL or PostgreSQL from the
 * EnableMysql and EnablePostgreSQL flags and work outside the context and its pending changes.
 * Dispose ends the shared context.
 */
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using EVBERO.CommissionEngine.Core.Persistence.Repositories;
using EVBERO.CommissionEngine.Core.Persistence.Repositories.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence
{
    public class UnitOfWork : IUnitOfWork
    {
        #region Constructor

        /// <summary>
        /// Handed to every repository created below, so they all read and write through one change
        /// tracker and one connection.
        /// </summary>
        private readonly CommissionContext context;
        /// <summary>
        /// Creates the typed logger for each repository at the moment it is first built.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// Both arguments are kept as given; no repository exists until its property is first read.
        /// </summary>
        public UnitOfWork(CommissionContext context, ILoggerFactory loggerFactory)
        {
            this.context = context;
            this.loggerFactory = loggerFactory;
        }

        #endregion

        #region Properties

        private ICacheUpdatedTableRepository cacheUpdatedTables;
        /// <summary>
        /// Every repository property follows this pattern. The backing field starts null, the first
        /// get builds the repository with the shared context and a logger for its concrete type,
        /// and later gets return the cached instance. There is no setter, so a repository cannot be
        /// replaced once built.
        /// </summary>
        public ICacheUpdatedTableRepository CacheUpdatedTables
        {
            get 
            { 
                if (cacheUpdatedTables == null) cacheUpdatedTables = new CacheUpdatedTableRepository(context, loggerFactory.CreateLogger<CacheUpdatedTableRepository>()); 
                return cacheUpdatedTables; 
            }
        }


        private ICycleTypeRepository cycleTypes;
        public ICycleTypeRepository CycleTypes
        {
            get 
            { 
                if (cycleTypes == null) cycleTypes = new CycleTypeRepository(context, loggerFactory.CreateLogger<CycleTypeRepository>()); 
                return cycleTypes; 
            }
        }


        private IEventTypeRepository eventTypes;
        public IEventTypeRepository EventTypes
        {
            get 
            { 
                if (eventTypes == null) eventTypes = new EventTypeRepository(context, loggerFactory.CreateLogger<EventTypeRepository>()); 
                return eventTypes; 
            }
        }


        private IFrequencyRepository frequencies;
        public IFrequencyRepository Frequencies
        {
            get 
            { 
                if (frequencies == null) frequencies = new FrequencyRepository(context, loggerFactory.CreateLogger<FrequencyRepository>()); 
                return frequencies; 
            }
        }


        private ILanguageRepository languages;
        public ILanguageRepository Languages
        {
            get 
            { 
                if (languages == null) languages = new LanguageRepository(context, loggerFactory.CreateLogger<LanguageRepository>()); 
                return languages; 
            }
        }


        private IPaymentStatusRepository paymentStatuses;
        public IPaymentStatusRepository PaymentStatuses
        {
            get 
            { 
                if (paymentStatuses == null) paymentStatuses = new PaymentStatusRepository(context, loggerFactory.CreateLogger<PaymentStatusRepository>()); 
                return paymentStatuses; 
            }
        }


        private IStatusRepository statuses;
        public IStatusRepository Statuses
        {
            get 
            { 
                if (statuses == null) statuses = new StatusRepository(context, loggerFactory.CreateLogger<StatusRepository>()); 
                return statuses; 
            }
        }


        private IAchievedEventRepository achievedEvents;
        public IAchievedEventRepository AchievedEvents
        {
            get 
            { 
                if (achievedEvents == null) achievedEvents = new AchievedEventRepository(context, loggerFactory.CreateLogger<AchievedEventRepository>()); 
                return achievedEvents; 
            }
        }


        private IActivationRepository activations;
        public IActivationRepository Activations
        {
            get 
            { 
                if (activations == null) activations = new ActivationRepository(context, loggerFactory.CreateLogger<ActivationRepository>()); 
                return activations; 
            }
        }


        private IMasterDatumRepository masterData;
        public IMasterDatumRepository MasterData
        {
            get 
            { 
                if (masterData == null) masterData = new MasterDatumRepository(context, loggerFactory.CreateLogger<MasterDatumRepository>()); 
                return masterData; 
            }
        }


        private ISubscriptionRefillRepository subscriptionRefills;
        public ISubscriptionRefillRepository SubscriptionRefills
        {
            get 
            { 
                if (subscriptionRefills == null) subscriptionRefills = new SubscriptionRefillRepository(context, loggerFactory.CreateLogger<SubscriptionRefillRepository>()); 
                return subscriptionRefills; 
            }
        }

        private ISchemaRepository schemas;
        public ISchemaRepository Schemas
        {
            get 
            { 
                if (schemas == null) schemas = new SchemaRepository(context, loggerFactory.CreateLogger<SchemaRepository>()); 
                return schemas; 
            }
        }


        private ISchemaDealerRepository schemaDealers;
        public ISchemaDealerRepository SchemaDealers
        {
            get 
            { 
                if (schemaDealers == null) schemaDealers = new SchemaDealerRepository(context, loggerFactory.CreateLogger<SchemaDealerRepository>()); 
                return schemaDealers; 
            }
        }


        private ISchemaCalculationSpecificationRepository schemaCalculationSpecifications;
        public ISchemaCalculationSpecificationRepository SchemaCalculationSpecifications
        {
            get 
            { 
                if (schemaCalculationSpecifications == null) schemaCalculationSpecifications = new SchemaCalculationSpecificationRepository(context, loggerFactory.CreateLogger<SchemaCalculationSpecificationRepository>()); 
                return schemaCalculationSpecifications; 
            }
        }


        private IProductSellingRepository productSellings;
        public IProductSellingRepository ProductSellings
        {
            get 
            { 
                if (productSellings == null) productSellings = new ProductSellingRepository(context, loggerFactory.CreateLogger<ProductSellingRepository>()); 
                return productSellings; 
            }
        }


        private IProductSellingExceptionRepository productSellingExceptions;
        public IProductSellingExceptionRepository ProductSellingExceptions
        {
            get 
            { 
                if (productSellingExceptions == null) productSellingExceptions = new ProductSellingExceptionRepository(context, loggerFactory.CreateLogger<ProductSellingExceptionRepository>()); 
                return productSellingExceptions; 
            }
        }


        private IPayoutTransactionRepository payoutTransactions;
        public IPayoutTransactionRepository PayoutTransactions
        {
            get 
            { 
                if (payoutTransactions == null) payoutTransactions = new PayoutTransactionRepository(context, loggerFactory.CreateLogger<PayoutTransactionRepository>()); 
                return payoutTransactions; 
            }
        }


        private INotificationMessageRepository notificationMessages;
        public INotificationMessageRepository NotificationMessages
        {
            get 
            { 
                if (notificationMessages == null) notificationMessages = new NotificationMessageRepository(context, loggerFactory.CreateLogger<NotificationMessageRepository>()); 
                return notificationMessages; 
            }
        }


        private INotificationMessageTextRepository notificationMessageTexts;
        public INotificationMessageTextRepository NotificationMessageTexts
        {
            get 
            { 
                if (notificationMessageTexts == null) notificationMessageTexts = new NotificationMessageTextRepository(context, loggerFactory.CreateLogger<NotificationMessageTextRepository>()); 
                return notificationMessageTexts; 
            }
        }


        private ILogRepository logs;
        /// <summary>
        /// LogRepository's request-log overload calls SaveChanges itself on this shared context,
        /// which also commits any changes pending in the other repositories of this unit.
        /// </summary>
        public ILogRepository Logs
        {
            get 
            { 
                // The application name "CommissionManager" is fixed here. LogRepository uses it as
                // the prefix of its daily file name and as its event log source, so every fallback
                // log file written through this property starts with that name.
                if (logs == null) logs = new LogRepository(context, loggerFactory.CreateLogger<LogRepository>(),"CommissionManager"); 
                return logs; 
            }
        }


        private IInstantCommissionRequestLogRepository instantCommissionRequestLogs;
        public IInstantCommissionRequestLogRepository InstantCommissionRequestLogs
        {
            get 
            { 
                if (instantCommissionRequestLogs == null) instantCommissionRequestLogs = new InstantCommissionRequestLogRepository(context, loggerFactory.CreateLogger<InstantCommissionRequestLogRepository>()); 
                return instantCommissionRequestLogs; 
            }
        }


        private IInstantCommissionRequestRepository instantCommissionRequests;
        public IInstantCommissionRequestRepository InstantCommissionRequests
        {
            get 
            { 
                if (instantCommissionRequests == null) instantCommissionRequests = new InstantCommissionRequestRepository(context, loggerFactory.CreateLogger<InstantCommissionRequestRepository>()); 
                return instantCommissionRequests; 
            }
        }


        private IEvaluationResultRepository evaluationResults;
        public IEvaluationResultRepository EvaluationResults
        {
            get 
            { 
                if (evaluationResults == null) evaluationResults = new EvaluationResultRepository(context, loggerFactory.CreateLogger<EvaluationResultRepository>()); 
                return evaluationResults; 
            }
        }


        private IElementRepository elements;
        public IElementRepository Elements
        {
            get 
            { 
                if (elements == null) elements = new ElementRepository(context, loggerFactory.CreateLogger<ElementRepository>()); 
                return elements; 
            }
        }


        private IEarningCommissionDatumRepository earningCommissionDatums;
        public IEarningCommissionDatumRepository EarningCommissionDatums
        {
            get 
            { 
                if (earningCommissionDatums == null) earningCommissionDatums = new EarningCommissionDatumRepository(context, loggerFactory.CreateLogger<EarningCommissionDatumRepository>()); 
                return earningCommissionDatums; 
            }
        }


        private IDwhtryRepository dwhtrys;
        public IDwhtryRepository Dwhtrys
        {
            get 
            { 
                if (dwhtrys == null) dwhtrys = new DwhtryRepository(context, loggerFactory.CreateLogger<DwhtryRepository>()); 
                return dwhtrys; 
            }
        }


        private IDwhdumpsTrialRepository dwhdumpsTrials;
        public IDwhdumpsTrialRepository DwhdumpsTrials
        {
            get 
            { 
                if (dwhdumpsTrials == null) dwhdumpsTrials = new DwhdumpsTrialRepository(context, loggerFactory.CreateLogger<DwhdumpsTrialRepository>()); 
                return dwhdumpsTrials; 
            }
        }


        private IDealerSuspensionRepository dealerSuspensions;
        public IDealerSuspensionRepository DealerSuspensions
        {
            get 
            { 
                if (dealerSuspensions == null) dealerSuspensions = new DealerSuspensionRepository(context, loggerFactory.CreateLogger<DealerSuspensionRepository>()); 
                return dealerSuspensions; 
            }
        }


        private IDealerCycleTransactionActivationDatumRepository dealerCycleTransactionActivationDatums;
        public IDealerCycleTransactionActivationDatumRepository DealerCycleTransactionActivationDatums
        {
            get 
            { 
                if (dealerCycleTransactionActivationDatums == null) dealerCycleTransactionActivationDatums = new DealerCycleTransactionActivationDatumRepository(context, loggerFactory.CreateLogger<DealerCycleTransactionActivationDatumRepository>()); 
                return dealerCycleTransactionActivationDatums; 
            }
        }


        private IDealerCommissionDataDetailRepository dealerCommissionDataDetails;
        public IDealerCommissionDataDetailRepository DealerCommissionDataDetails
        {
            get 
            { 
                if (dealerCommissionDataDetails == null) dealerCommissionDataDetails = new DealerCommissionDataDetailRepository(context, loggerFactory.CreateLogger<DealerCommissionDataDetailRepository>()); 
                return dealerCommissionDataDetails; 
            }
        }


        private IDataDumpsTrialRepository dataDumpsTrials;
        public IDataDumpsTrialRepository DataDumpsTrials
        {
            get 
            { 
                if (dataDumpsTrials == null) dataDumpsTrials = new DataDumpsTrialRepository(context, loggerFactory.CreateLogger<DataDumpsTrialRepository>()); 
                return dataDumpsTrials; 
            }
        }

        private ICycleTransactionSchemaRepository cycleTransactionSchemas;
        public ICycleTransactionSchemaRepository CycleTransactionSchemas
        {
            get 
            { 
                if (cycleTransactionSchemas == null) cycleTransactionSchemas = new CycleTransactionSchemaRepository(context, loggerFactory.CreateLogger<CycleTransactionSchemaRepository>()); 
                return cycleTransactionSchemas; 
            }
        }


        private ICycleTransactionRepository cycleTransactions;
        public ICycleTransactionRepository CycleTransactions
        {
            get 
            { 
                if (cycleTransactions == null) cycleTransactions = new CycleTransactionRepository(context, loggerFactory.CreateLogger<CycleTransactionRepository>()); 
                return cycleTransactions; 
            }
        }


        private ICycleRepository cycles;
        public ICycleRepository Cycles
        {
            get 
            { 
                if (cycles == null) cycles = new CycleRepository(context, loggerFactory.CreateLogger<CycleRepository>()); 
                return cycles; 
            }
        }


        private ICrossSellingMappingRepository crossSellingMappings;
        public ICrossSellingMappingRepository CrossSellingMappings
        {
            get 
            { 
                if (crossSellingMappings == null) crossSellingMappings = new CrossSellingMappingRepository(context, loggerFactory.CreateLogger<CrossSellingMappingRepository>()); 
                return crossSellingMappings; 
            }
        }

        private IDealerCommissionDatumRepository dealerCommissionDatum;
        public IDealerCommissionDatumRepository DealerCommissionDatum
        {
            get 
            { 
                if (dealerCommissionDatum == null) dealerCommissionDatum = new DealerCommissionDatumRepository(context, loggerFactory.CreateLogger<DealerCommissionDatumRepository>()); 
                return dealerCommissionDatum; 
            }
        }

        private ISystemConfigurationRepositrory systemConfigurations;
        public ISystemConfigurationRepositrory SystemConfigurations
        {
            get 
            { 
                if (systemConfigurations == null) systemConfigurations = new SystemConfigurationRepositrory(context, loggerFactory.CreateLogger<SystemConfigurationRepositrory>()); 
                return systemConfigurations; 
            }
        }

        private IDumpTrialsRepository dumpTrials;
        public IDumpTrialsRepository DumpTrials
        {
            get 
            { 
                if (dumpTrials == null) dumpTrials = new DumpTrialsRepository(context, loggerFactory.CreateLogger<DumpTrialsRepository>()); 
                return dumpTrials; 
            }
        }

        private IDumpTypesRepository dumpTypes;
        public IDumpTypesRepository DumpTypes
        {
            get 
            { 
                if (dumpTypes == null) dumpTypes = new DumpTypesRepository(context, loggerFactory.CreateLogger<DumpTypesRepository>()); 
                return dumpTypes; 
            }
        }



        private IPaymentHistoryRepository paymentHistories;
        public IPaymentHistoryRepository PaymentHistories
        {
            get 
            { 
                if (paymentHistories == null) paymentHistories = new PaymentHistoryRepository(context, loggerFactory.CreateLogger<PaymentHistoryRepository>()); 
                return paymentHistories; 
            }
        }

        private IOrderHistoryRepository orderHistories;
        public IOrderHistoryRepository OrderHistories
        {
            get 
            { 
                if (orderHistories == null) orderHistories = new OrderHistoryRepository(context, loggerFactory.CreateLogger<OrderHistoryRepository>()); 
                return orderHistories; 
            }
        }

        private IUpgradeHistoryRepository upgradeHistories;
        public IUpgradeHistoryRepository UpgradeHistories
        {
            get 
            { 
                if (upgradeHistories == null) upgradeHistories = new UpgradeHistoryRepository(context, loggerFactory.CreateLogger<UpgradeHistoryRepository>()); 
                return upgradeHistories; 
            }
        }

        private IChannelMemberRepository channelMembersRepository;
        public IChannelMemberRepository ChannelMembers
        {
            get 
            { 
                if (channelMembersRepository == null) channelMembersRepository = new ChannelMemberRepository(context, loggerFactory.CreateLogger<ChannelMemberRepository>()); 
                return channelMembersRepository; 
            }
        }

        private IChannelMembersCriteriaRepository channelMembersCriteriaRepository;
        public IChannelMembersCriteriaRepository ChannelMembersCriteria
        {
            get 
            { 
                if (channelMembersCriteriaRepository == null) channelMembersCriteriaRepository = new ChannelMembersCriteriaRepository(context, loggerFactory.CreateLogger<ChannelMembersCriteriaRepository>()); 
                return channelMembersCriteriaRepository; 
            }
        }

        private ICommissionInfoCaptureRepository commissionInfoCaptureRepository;
        public ICommissionInfoCaptureRepository CommissionInfoCapture
        {
            get 
            { 
                if (commissionInfoCaptureRepository == null) commissionInfoCaptureRepository = new CommissionInfoCaptureRepository(context, loggerFactory.CreateLogger<CommissionInfoCaptureRepository>()); 
                return commissionInfoCaptureRepository; 
            }
        }

        private ICommissionInfoTypesRepository commissionInfoTypesRepository;
        public ICommissionInfoTypesRepository CommissionInfoTypes
        {
            get 
            { 
                if (commissionInfoTypesRepository == null) commissionInfoTypesRepository = new CommissionInfoTypesRepository(context, loggerFactory.CreateLogger<CommissionInfoTypesRepository>()); 
                return commissionInfoTypesRepository; 
            }
        }

        private ICommissionRulesRepository commissionRulesRepository;
        public ICommissionRulesRepository CommissionRules
        {
            get 
            { 
                if (commissionRulesRepository == null) commissionRulesRepository = new CommissionRulesRepository(context, loggerFactory.CreateLogger<CommissionRulesRepository>()); 
                return commissionRulesRepository; 
            }
        }

        private ICommissionRulesOperationsRepository commissionRulesOperationsRepository;
        public ICommissionRulesOperationsRepository CommissionRulesOperations
        {
            get 
            { 
                if (commissionRulesOperationsRepository == null) commissionRulesOperationsRepository = new CommissionRulesOperationsRepository(context, loggerFactory.CreateLogger<CommissionRulesOperationsRepository>()); 
                return commissionRulesOperationsRepository; 
            }
        }

        private ICommissionRulesDataTypeRepository commissionRulesDataTypeRepository;
        public ICommissionRulesDataTypeRepository CommissionRulesDataType
        {
            get 
            { 
                if (commissionRulesDataTypeRepository == null) commissionRulesDataTypeRepository = new CommissionRulesDataTypeRepository(context, loggerFactory.CreateLogger<CommissionRulesDataTypeRepository>()); 
                return commissionRulesDataTypeRepository; 
            }
        }

        private ICommissionRulesOperationsDataTypeRepository commissionRulesOperationsDataTypeRepository;
        public ICommissionRulesOperationsDataTypeRepository CommissionRulesOperationsDataType
        {
            get 
            { 
                if (commissionRulesOperationsDataTypeRepository == null) commissionRulesOperationsDataTypeRepository = new CommissionRulesOperationsDataTypeRepository(context, loggerFactory.CreateLogger<CommissionRulesOperationsDataTypeRepository>()); 
                return commissionRulesOperationsDataTypeRepository; 
            }
        }

        private IHierarchyTypeRepository hierarchyTypeRepository;
        public IHierarchyTypeRepository HierarchyType
        {
            get 
            { 
                if (hierarchyTypeRepository == null) hierarchyTypeRepository = new HierarchyTypeRepository(context, loggerFactory.CreateLogger<HierarchyTypeRepository>()); 
                return hierarchyTypeRepository; 
            }
        }

        private IDMSHayyakPlusRepository dMSHayyakPlusRepository;
        public IDMSHayyakPlusRepository DMSHayyakPlus
        {
            get 
            { 
                if (dMSHayyakPlusRepository == null) dMSHayyakPlusRepository = new DMSHayyakPlusRepository(context, loggerFactory.CreateLogger<DMSHayyakPlusRepository>()); 
                return dMSHayyakPlusRepository; 
            }
        }

        private IUserAuthorizationRepository userAuthorizationRepository;
        public IUserAuthorizationRepository UserAuthorization
        {
            get 
            { 
                if (userAuthorizationRepository == null) userAuthorizationRepository = new UserAuthorizationRepository(context, loggerFactory.CreateLogger<UserAuthorizationRepository>()); 
                return userAuthorizationRepository; 
            }
        }

        private IUserRepository users1Repository;
        public IUserRepository Users1
        {
            get 
            { 
                if (users1Repository == null) users1Repository = new UserRepository(context, loggerFactory.CreateLogger<UserRepository>()); 
                return users1Repository; 
            }
        }

        private IPayoutTransactionActualizationRepository payoutTransactionActualizationsRepository;
        public IPayoutTransactionActualizationRepository PayoutTransactionActualizations
        {
            get 
            { 
                if (payoutTransactionActualizationsRepository == null) payoutTransactionActualizationsRepository = new PayoutTransactionActualizationRepository(context, loggerFactory.CreateLogger<PayoutTransactionActualizationRepository>()); 
                return payoutTransactionActualizationsRepository; 
            }
        }

        private IEvents_RecordsRepository events_RecordsRepository;
        public IEvents_RecordsRepository Events_Records
        {
            get 
            { 
                if (events_RecordsRepository == null) events_RecordsRepository = new Events_RecordsRepository(context, loggerFactory.CreateLogger<Events_RecordsRepository>()); 
                return events_RecordsRepository; 
            }
        }

        private IDTMCommandRepository dTMCommandRepository;
        public IDTMCommandRepository DTMCommand
        {
            get 
            { 
                if (dTMCommandRepository == null) dTMCommandRepository = new DTMCommandRepository(context, loggerFactory.CreateLogger<DTMCommandRepository>()); 
                return dTMCommandRepository; 
            }
        }

        private IDMSRechargeHistoryRepository dMSRechargeHistoryRepository;
        public IDMSRechargeHistoryRepository DMSRechargeHistory
        {
            get 
            { 
                if (dMSRechargeHistoryRepository == null) dMSRechargeHistoryRepository = new DMSRechargeHistoryRepository(context, loggerFactory.CreateLogger<DMSRechargeHistoryRepository>()); 
                return dMSRechargeHistoryRepository; 
            }
        }
        private IDMSBillPaymentHistoryRepository dMSBillPaymentHistoryRepository;
        public IDMSBillPaymentHistoryRepository DMSBillPaymentHistory
        {
            get 
            { 
                if (dMSBillPaymentHistoryRepository == null) dMSBillPaymentHistoryRepository = new DMSBillPaymentHistoryRepository(context, loggerFactory.CreateLogger<DMSBillPaymentHistoryRepository>()); 
                return dMSBillPaymentHistoryRepository; 
            }
        }
        private ICalculatorConfigRepository calculatorConfigRepository;
        public ICalculatorConfigRepository CalculatorConfig
        {
            get 
            { 
                if (calculatorConfigRepository == null) calculatorConfigRepository = new CalculatorConfigRepository(context, loggerFactory.CreateLogger<CalculatorConfigRepository>()); 
                return calculatorConfigRepository; 
            }
        }

        #endregion

        /// <summary>
        /// Saves everything the shared context tracks, from all repositories obtained here, in one
        /// call, and returns the number of entries written. Changes a repository has tracked but
        /// not saved itself wait for this call.
        /// </summary>
        public async Task<int> CompleteAsync()
        {
            return await context.SaveChangesAsync();
        }

        public DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters)
        {
            DataTable dt = null;
            try
            {
                #region connectionString

                // Read on every call, so a changed environment takes effect without rebuilding
                // this object.
                var connectionString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                // Boolean.Parse throws when a flag is missing or is not "true" or "false" in some
                // casing, and the catch below rethrows, so both variables must be set before
                // calling.
                var enableSql = Boolean.Parse(Environment.GetEnvironmentVariable("EnableMysql"));
                var enablePostgresSql = Boolean.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL"));

                #endregion

                #region MysqlUaeSchema

                    // MySQL is checked first and returns, so when both flags are true PostgreSQL
                    // is never used; when both are false the method returns null.
                    if (enableSql)
                    {
                        using (MySqlConnection conn = new MySqlConnection(connectionString))
                        {
                            conn.Open();
                            using (MySqlCommand cmd = new MySqlCommand())
                            {
                                cmd.CommandText = storeProcedure;
                                cmd.Connection = conn;
                                cmd.CommandType = CommandType.Text;

                                #region parameter

                                if (parameters != null && parameters.Length > 0)
                                {
                                    // Dynamic dispatch accepts any collection of parameter objects
                                    // here, so an element lacking ParameterName or Value fails
                                    // only at run time.
                                    foreach (dynamic parameter in (dynamic)parameters[0])
                                    {
                                        cmd.Parameters.AddWithValue("@" + parameter.ParameterName, parameter.Value);
                                    }
                                }

                                #endregion

                                // The adapter executes the command and fills the table, taking the
                                // column names from the result.
                                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                                {
                                    dt = new DataTable();
                                    da.Fill(dt);
                                    conn.Close();

                                    return dt;
                                }
                            }
                        }
                    }
                #endregion

                if (enablePostgresSql)
                {
                    using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
                    {
                        conn.Open();
                        using (NpgsqlCommand cmd = new NpgsqlCommand())
                        {
                            cmd.CommandText = storeProcedure;
                            cmd.Connection = conn;
                            cmd.CommandType = CommandType.Text;

                            #region parameter

                            if (parameters != null && parameters.Length > 0)
                            {
                                foreach (dynamic parameter in (dynamic)parameters[0])
                                {
                                    cmd.Parameters.AddWithValue("@" + parameter.ParameterName, parameter.Value);
                                }
                            }

                            #endregion
                            // Same binding and fill as the MySQL branch, against a PostgreSQL
                            // connection.
                            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
                            {
                                dt = new DataTable();
                                da.Fill(dt);
                                conn.Close();

                                return dt;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so connection, parse and execution
                // errors all reach the caller unchanged.
                throw;
            }
            // Reached only when neither flag is true, and dt is then still null.
            return dt;
        }


        /// <summary>
        /// Runs a complete SQL text and returns its result as a DataTable. It uses MySQL when
        /// EnableMysql is true, otherwise PostgreSQL when EnablePostgreSQL is true, and returns an
        /// empty table when both are false. Any failure, including the flag checks below, is
        /// rethrown as a new Exception whose message is "Error While Executing Query , " followed
        /// by the original message, without the original attached as inner exception.
        /// </summary>
        public DataTable ExecuteQuery(string query)
        {
            DataTable dt = new DataTable();
            try
            {
                #region connectionString

                var connectionString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");
                var enableSqlVar = Environment.GetEnvironmentVariable("EnableMysql");
                // An unset or empty flag is reported with its own message before Boolean.Parse
                // could throw a generic one.
                if (String.IsNullOrEmpty(enableSqlVar))
                {
                    throw new Exception("enableSqlVar invironment variable is not defined");
                }
                var enableSql = Boolean.Parse(enableSqlVar);
                var enablePostgresSqlVar = Environment.GetEnvironmentVariable("EnablePostgreSQL");
                if (String.IsNullOrEmpty(enablePostgresSqlVar))
                {
                    throw new Exception("EnablePostgreSQL invironment variable is not defined");
                }
                var enablePostgresSql = Boolean.Parse(enablePostgresSqlVar);

                #endregion

                if (enableSql)
                {
                    using (var conn = new MySqlConnection(connectionString))
                    {
                        conn.Open();
                        using (var cmd = new MySqlCommand(query, conn))
                        {
                            // DataTable.Load reads the result into the table; the using then
                            // disposes the command before the connection closes.
                            dt.Load(cmd.ExecuteReader());
                        }
                        conn.Close();
                        return dt;
                    }
                }
                if (enablePostgresSql)
                {
                    using (var conn = new NpgsqlConnection(connectionString))
                    {
                        conn.Open();
                        using (var cmd = new NpgsqlCommand(query, conn))
                        {
                            dt.Load(cmd.ExecuteReader(CommandBehavior.Default));
                        }
                        conn.Close();
                        return dt;
                    }
                }

               
                return dt;
            }
            catch(Exception ex)
            {
                throw new Exception("Error While Executing Query , " + ex.Message);
            }
        }

        /// <summary>
        /// Selects, from the view or table named viewName, the columns whose names match the public
        /// properties of T, and returns them as a DataTable. T serves only as a column list, and no
        /// instance of it is created. The flag variables are parsed before the try, so a missing
        /// flag throws to the caller. Any later failure returns the table as it stands, so an empty
        /// table can mean no rows, a failed query or neither flag set.
        /// </summary>
        public DataTable ExecuteSQLView<T>(string viewName, string whereQuery = "")
        {

            #region SqlVariable

            var enableSql = Boolean.Parse(Environment.GetEnvironmentVariable("EnableMysql"));
            var enablePostgresSql = Boolean.Parse(Environment.GetEnvironmentVariable("EnablePostgreSQL"));

            #endregion

            #region properties

                var properties = typeof(T).GetProperties();
                List<String> fieldsName = new List<String>();
                DataTable dt = new DataTable();

            #endregion


            try
            {
                var connectionString = Environment.GetEnvironmentVariable("CommissionEngineConnectionString");

                // MySQL names are used bare: a T with properties ID and Name against view v gives
                // SELECT ID,Name FROM v.
                if (enableSql)
                {
                    foreach (var property in properties)
                    {
                        fieldsName.Add(property.Name);
                    }

                    #region query

                    var commaSaparatedFieldsName = String.Join(',', fieldsName);
                    // A type with no public properties leaves the list empty, and "*" then selects
                    // every column.
                    if (String.IsNullOrEmpty(commaSaparatedFieldsName))
                    {
                        commaSaparatedFieldsName = "*";
                    }

                    var query = "SELECT " + commaSaparatedFieldsName + " FROM " + viewName;

                    // whereQuery is appended verbatim after " where ", so it must be a complete
                    // condition written in the dialect of the chosen database.
                    if (!String.IsNullOrEmpty(whereQuery))
                    {
                        query = query + " where " + whereQuery;
                    }

                    #endregion


                    using (var conn = new MySqlConnection(connectionString))
                    {
                        conn.Open();
                        using (var cmd = new MySqlCommand(query, conn))
                        {
                            dt.Load(cmd.ExecuteReader());
                        }
                        conn.Close();
                        return dt;
                    }
                }
                if (enablePostgresSql)
                {
                    foreach (var property in properties)
                    {
                        // PostgreSQL folds unquoted names to lower case, so each property name is
                        // double-quoted to keep its case and prefixed with the alias s that the
                        // FROM clause gives the view. The same T then gives SELECT s."ID",s."Name"
                        // FROM v s.
                        fieldsName.Add("s.\"" + property.Name + "\"");
                    }

                    #region query

                    var commaSaparatedFieldsName = String.Join(',', fieldsName);
                    if (String.IsNullOrEmpty(commaSaparatedFieldsName))
                    {
                        commaSaparatedFieldsName = "*";
                    }

                    var query = "SELECT " + commaSaparatedFieldsName + " FROM " + viewName + " s";

                    // Here whereQuery can refer to columns through the alias s.
                    if (!String.IsNullOrEmpty(whereQuery))
                    {
                        query = query + " where " + whereQuery;
                    }

                    #endregion
                    using (var conn = new NpgsqlConnection(connectionString))
                    {
                        conn.Open();
                        using (var cmd = new NpgsqlCommand(query, conn))
                        {
                            dt.Load(cmd.ExecuteReader(CommandBehavior.Default));
                        }
                        conn.Close();
                        return dt;
                    }
                }

                return dt;
            }
            catch (Exception ex)
            {
                // The exception is dropped and dt is returned in whatever state the failure left
                // it.
                return dt;
            }
        }

        /// <summary>
        /// Sets the timeout, in seconds, for commands the shared context sends from now on, so it
        /// affects every repository that uses the context; null falls back to the provider's
        /// default. The raw SQL helpers above open their own connections and are not affected.
        /// </summary>
        public void CommandTimeOut(int? x)
        {
            context.Database.SetCommandTimeout(x);
        }

        /// <summary>
        /// Disposes the shared context, while the cached repositories keep their reference to it,
        /// so neither this object nor any repository taken from it can be used afterwards.
        /// </summary>
        public void Dispose()
        {
            context.Dispose();
        }

        /// <summary>
        /// Returns the shared context typed as object, so callers must cast it to CommissionContext
        /// to use it.
        /// </summary>
        public object Context()
        {
            return context;
        }
    }
}
