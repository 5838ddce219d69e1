/*
 * Gathers the persistence layer behind one disposable object. It exposes sixty get-only repository
 * properties, one per entity set, plus an awaited CompleteAsync and synchronous helpers that run
 * stored procedures, raw queries and views into DataTables. No property has a setter, so callers
 * reach each repository through this object and cannot swap it out. The Tables.Data using brings
 * in the repository interfaces declared under that namespace, such as IChannelMemberRepository.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    /// <summary>
    /// Because it derives from IDisposable, whoever creates the unit owns its lifetime and disposes
    /// it, for example with a using block.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Each repository is a get-only property typed by its own interface. A few property names
        /// differ from their interface names, such as Users1 for IUserRepository and
        /// DealerCommissionDatum for IDealerCommissionDatumRepository.
        /// </summary>
        ICacheUpdatedTableRepository CacheUpdatedTables { get; }
        ICycleTypeRepository CycleTypes { get; }
        IEventTypeRepository EventTypes { get; }
        IFrequencyRepository Frequencies { get; }
        ILanguageRepository Languages { get; }
        IPaymentStatusRepository PaymentStatuses { get; }
        IStatusRepository Statuses { get; }
        IAchievedEventRepository AchievedEvents { get; }
        IActivationRepository Activations { get; }
        IMasterDatumRepository MasterData { get; }
        ISubscriptionRefillRepository SubscriptionRefills { get; }
        ISchemaRepository Schemas { get; }
        ISchemaDealerRepository SchemaDealers { get; }
        ISchemaCalculationSpecificationRepository SchemaCalculationSpecifications { get; }
        IProductSellingRepository ProductSellings { get; }
        IProductSellingExceptionRepository ProductSellingExceptions { get; }
        IPayoutTransactionRepository PayoutTransactions { get; }
        INotificationMessageRepository NotificationMessages { get; }
        INotificationMessageTextRepository NotificationMessageTexts { get; }
        ILogRepository Logs { get; }
        IInstantCommissionRequestLogRepository InstantCommissionRequestLogs { get; }
        IInstantCommissionRequestRepository InstantCommissionRequests { get; }
        IEvaluationResultRepository EvaluationResults { get; }
        IElementRepository Elements { get; }
        IEarningCommissionDatumRepository EarningCommissionDatums { get; }
        IDwhtryRepository Dwhtrys { get; }
        IDwhdumpsTrialRepository DwhdumpsTrials { get; }
        IDealerSuspensionRepository DealerSuspensions { get; }
        IDealerCycleTransactionActivationDatumRepository DealerCycleTransactionActivationDatums { get; }
        IDealerCommissionDataDetailRepository DealerCommissionDataDetails { get; }
        IDataDumpsTrialRepository DataDumpsTrials { get; }
        ICycleTransactionSchemaRepository CycleTransactionSchemas { get; }
        ICycleTransactionRepository CycleTransactions { get; }
        ICycleRepository Cycles { get; }
        ICrossSellingMappingRepository CrossSellingMappings { get; }
        IDealerCommissionDatumRepository DealerCommissionDatum { get; }
        ISystemConfigurationRepositrory SystemConfigurations { get; }
        IDumpTrialsRepository DumpTrials { get; }
        IDumpTypesRepository DumpTypes { get; }
        IPaymentHistoryRepository PaymentHistories { get; }
        IOrderHistoryRepository OrderHistories { get; }
        IUpgradeHistoryRepository UpgradeHistories { get; }
        IChannelMemberRepository ChannelMembers { get; }
        IChannelMembersCriteriaRepository ChannelMembersCriteria { get; }
        ICommissionInfoCaptureRepository CommissionInfoCapture { get; }
        ICommissionInfoTypesRepository CommissionInfoTypes { get; }
        ICommissionRulesRepository CommissionRules { get; }
        ICommissionRulesOperationsRepository CommissionRulesOperations { get; }
        ICommissionRulesDataTypeRepository CommissionRulesDataType { get; }
        ICommissionRulesOperationsDataTypeRepository CommissionRulesOperationsDataType { get; }
        IHierarchyTypeRepository HierarchyType { get; }
        IDMSHayyakPlusRepository DMSHayyakPlus { get; }
        IUserAuthorizationRepository UserAuthorization { get; }
        IUserRepository Users1 { get; }
        IPayoutTransactionActualizationRepository PayoutTransactionActualizations { get; }
        IEvents_RecordsRepository Events_Records { get; }
        IDTMCommandRepository DTMCommand { get; }
        IDMSRechargeHistoryRepository DMSRechargeHistory { get; }
        IDMSBillPaymentHistoryRepository DMSBillPaymentHistory { get; }
        ICalculatorConfigRepository CalculatorConfig { get; }
        /// <summary>
        /// This is the only awaited member on the unit itself. Every other method here blocks the
        /// caller until it returns.
        /// </summary>
        Task<int> CompleteAsync();
        /// <summary>
        /// Because of params, callers list values inline. A call with just the procedure name
        /// passes an empty array, and a lone null literal passes a null array rather than one null
        /// value.
        /// </summary>
        DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters);
        DataTable ExecuteQuery(string query);
        /// <summary>
        /// T appears in neither the parameters nor the result, so C# cannot infer it and every call
        /// must name it, as in ExecuteSQLView&lt;Schema&gt;(viewName).
        /// </summary>
        DataTable ExecuteSQLView<T>(string viewName, string whereQuery = "");
        void CommandTimeOut(int? x);
        /// <summary>
        /// Returns a plain object, so a caller must cast it to the concrete context type to use it.
        /// That cast ties the caller to the implementation.
        /// </summary>
        object Context();
    }
}
