/*
 * Declares the asynchronous contract for commission administration. It covers creating, reading
 * and updating cycles, schemas and elements, keeping per-schema dealer suspension lists, and
 * reading the lookups and rule-builder metadata that screens need. It also turns builder rules
 * into result queries and reads or sets a user's authorization by email. Every member returns a
 * Task, and the interface itself imposes no order of calls.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.AdministrationAPIs.Servies.Services.Interface
{
    /// <summary>The administration service (CommissionServices): cycles, schemas, elements, rules, suspensions and lookups.</summary>
    public interface ICommissionServices
    {
        /// <summary>
        /// Receives the cycle and its schema list in one call and hands back the Cycle entity, not
        /// the view it was given.
        /// </summary>
        Task<Cycle> AddCycle(CommissionCycleView oCycle, List<SchemaModel> cycleSchemas);
        Task<List<Lookup>> GetChannelTypes();
        Task<List<Lookup>> GetChannelMemberClass();
        Task<List<SubscriptionPlan>> GetSubscriptionPlans();
        Task LongRunningOperationAsync();
        Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications();
        /// <summary>
        /// Suspended dealers are removed by code within one schema id, and the outcome comes back
        /// as a BusinessResponse.
        /// </summary>
        Task<BusinessResponse> DeleteSuspendedDealers(List<string> deletedCodesList, int schemaId);
        Task<BusinessResponse> AddSuspensionList(List<SuspensionList> suspensionList);
        Task<BusinessResponse> AddDealerCode(string code);
        Task<List<SuspensionList>> GetDealerSuspensionList(int schemaId);
        Task<BusinessResponse> AddElement(CommissionElement element);
        Task<BusinessResponse> AddSchema(SchemaModel oSchema);
        Task<List<CommissionCycleView>> GetAllCycles();
        Task<CommissionCycleViewAdmin> GetCycleByID(int cycleId);
        Task<List<SchemaModel>> GetCycleSchemas(int cycleId);
        Task<Cycle> UpdateCycle(CommissionCycleView oCycle);
        Task<BusinessResponse> UpdateElement(CommissionElement element);
        Task<BusinessResponse> UpdateSchema(SchemaModel schema);
        Task<List<CommissionableEvent>> GetCommissionableEventList();
        Task<List<EVBERO.CommissionEngine.Common.DataContract.HierarchyType>> GetAvailableHierarchyTypes(string salesType);
        Task<List<RuleBuilderDto>> GetCommissionRulesBuilder();
        Task<List<CommissionRulesOperations>> GetCommissionRulesOperations();
        Task<List<CommissionRulesDataType>> GetCommissionRulesDataType();
        Task<List<CommissionRulesOperationsDataType>> GetCommissionRulesOperationsDataType();
        Task<List<CommissionRules>> GetCommissionRules();
        Task<List<string>> GenerateResultQueries(List<BuilderRule> Rules, string schema);
        Task<List<CommissionInfoTypes>> GetCommissionInfoTypes();
        Task<CommissionInfoTypes> GetCommissionInfoTypeCommand(long Id);
        Task<UserAuthorization> GetUserAuthorization(string email);
        /// <summary>
        /// Returns only a bool, so a caller cannot tell from the result alone whether the email was
        /// added or updated.
        /// </summary>
        Task<bool> AddUpdateUserAuthorization(string email, bool isActive);
    }
}
