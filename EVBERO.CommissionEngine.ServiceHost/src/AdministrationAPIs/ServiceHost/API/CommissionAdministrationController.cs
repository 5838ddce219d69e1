// The admin API: the cycle, schema, element, suspension and lookup operations of ICommissionServices
// for the admin web. Its page and controller post to ExtendedServicesURL + "/<action>" (ExtendedServicesURL
// ends in api/v1), the rule builder to AdministrationAPIs_ServiceHost_URL + "CommissionAdministration/<action>",
// so the controller answers at both api/v1/<action> and api/v1/CommissionAdministration/<action>.
using EVBERO.CommissionEngine.AdministrationAPIs.Servies.Services.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost
{
    /// <summary>
    /// With [ApiController], complex parameters such as CycleSchemaModel bind from the JSON body.
    /// Simple ones such as int cycleId or string code bind from the query string, which is why the
    /// page appends ?cycleId=, ?schemaId= and ?code= to its POST URLs.
    /// </summary>
    [AllowAnonymous]
    [ClaimRequirement("", "")]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/[controller]/[Action]")]
    [Route("api/v{version:apiVersion}/[Action]")]
    public class CommissionAdministrationController : ControllerBase
    {
        /// <summary>
        /// Most actions hand their work to this service. The exceptions are GetBrand,
        /// GetCommissionTargetList and the two enum lists.
        /// </summary>
        private readonly ICommissionServices commissionServices;
        /// <summary>
        /// Read only by GetBrand, which lists schemas straight from the repository rather than
        /// through the service.
        /// </summary>
        private readonly EVBERO.CommissionEngine.Core.Persistence.Interfaces.IUnitOfWork unitOfWork;

        public CommissionAdministrationController(ICommissionServices commissionServices, EVBERO.CommissionEngine.Core.Persistence.Interfaces.IUnitOfWork unitOfWork)
        {
            this.commissionServices = commissionServices;
            this.unitOfWork = unitOfWork;
        }

        [HttpPost]
        public async Task<BusinessResponse> AddCycle(CycleSchemaModel cycleSchema)
        {
            try
            {
                var cycle = await commissionServices.AddCycle(cycleSchema.cycleModel, cycleSchema.schemaModels);
                // The service signals rejected input by returning null, which becomes
                // InvalidInputParameters. Otherwise the new cycle's ID goes back in ResultData.
                return cycle == null ? new BusinessResponse(ResponseCode.InvalidInputParameters) : new BusinessResponse(ResponseCode.Success, "Cycle saved successfully.") { ResultData = cycle.ID };
            }
            catch (Exception ex)
            {
                // Any exception from the service is wrapped in a BusinessResponse and returned as
                // the result instead of escaping the action.
                return new BusinessResponse(ex);
            }
        }

        [HttpPost]
        public async Task<BusinessResponse> UpdateCycle(CycleModel cycle)
        {
            try
            {
                var updated = await commissionServices.UpdateCycle(cycle);
                // Same null-means-invalid convention as AddCycle; ResultData carries the ID of the
                // cycle the service returned.
                return updated == null ? new BusinessResponse(ResponseCode.InvalidInputParameters) : new BusinessResponse(ResponseCode.Success, "Cycle updated successfully.") { ResultData = updated.ID };
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// From here on, actions return the service result directly with no try/catch, so a service
        /// exception propagates out of the action. AddCycle, UpdateCycle and GenerateResultRules
        /// catch instead.
        /// </summary>
        [HttpPost]
        public async Task<List<CommissionCycleView>> GetAllCycles() => await commissionServices.GetAllCycles();

        /// <summary>
        /// cycleId comes from the query string; when it is absent, binding leaves the default 0 and
        /// that is passed on.
        /// </summary>
        [HttpPost]
        public async Task<CommissionCycleViewAdmin> GetCycleByID(int cycleId) => await commissionServices.GetCycleByID(cycleId);

        [HttpPost]
        public async Task<List<SchemaModel>> GetCycleSchemas(int cycleId) => await commissionServices.GetCycleSchemas(cycleId);

        [HttpPost]
        public async Task<BusinessResponse> AddSchema(SchemaModel schema) => await commissionServices.AddSchema(schema);

        [HttpPost]
        public async Task<BusinessResponse> UpdateSchema(SchemaModel schema) => await commissionServices.UpdateSchema(schema);

        [HttpPost]
        public async Task<BusinessResponse> AddElement(CommissionElement element) => await commissionServices.AddElement(element);

        [HttpPost]
        public async Task<BusinessResponse> UpdateElement(CommissionElement element) => await commissionServices.UpdateElement(element);

        /// <summary>
        /// code is read from the query string, where the page sends it URL-encoded.
        /// </summary>
        [HttpPost]
        public async Task<BusinessResponse> AddDealerCode(string code) => await commissionServices.AddDealerCode(code);

        [HttpPost]
        // The page reads the suspensions under their class's names (sus.DealerCode, v.Id), so this list keeps them.
        public async Task<JsonResult> GetDealerSuspensionList(int schemaId) => new JsonResult(await commissionServices.GetDealerSuspensionList(schemaId), new Newtonsoft.Json.JsonSerializerSettings());

        [HttpPost]
        public async Task<BusinessResponse> AddSuspensionList(List<SuspensionList> suspensionList) => await commissionServices.AddSuspensionList(suspensionList);

        /// <summary>
        /// The codes to delete arrive as the JSON body and the schema id in the query, matching the
        /// page's post to DeleteSuspendedDealers?schemaId=N with the code array as body.
        /// </summary>
        [HttpPost]
        public async Task<BusinessResponse> DeleteSuspendedDealers([FromBody] List<string> deletedCodesList, [FromQuery] int schemaId) => await commissionServices.DeleteSuspendedDealers(deletedCodesList, schemaId);

        [HttpPost]
        public async Task<List<Lookup>> GetChannelType() => await commissionServices.GetChannelTypes();

        [HttpPost]
        public async Task<List<Lookup>> GetChannelMemberClass() => await commissionServices.GetChannelMemberClass();

        [HttpPost]
        public async Task<List<SubscriptionPlan>> GetSubscriptionPlans() => await commissionServices.GetSubscriptionPlans();

        /// <summary>
        /// This action and GetSchemaCalculationSpecifications answer both GET and POST; the rest
        /// are POST only.
        /// </summary>
        [HttpPost, HttpGet]
        public async Task<List<CommissionableEvent>> GetCommissionableEventList() => await commissionServices.GetCommissionableEventList();

        /// <summary>
        /// The page posts here with no salesType, so the service receives null, and the result
        /// fills the cycle Sales Type list.
        /// </summary>
        [HttpPost]
        public async Task<List<EVBERO.CommissionEngine.Common.DataContract.HierarchyType>> GetAvailableHierarchyTypes(string salesType) => await commissionServices.GetAvailableHierarchyTypes(salesType);

        /// <summary>
        /// Makes the same service call as GetAvailableHierarchyTypes. The page reaches it as
        /// GetHierarchyTypes with a chosen sales type, once per loaded cycle and on each Sales Type
        /// change, to fill Channel Member Type.
        /// </summary>
        [HttpPost]
        public async Task<List<EVBERO.CommissionEngine.Common.DataContract.HierarchyType>> GetSalesTypesChannels(string salesType) => await commissionServices.GetAvailableHierarchyTypes(salesType);

        [HttpPost, HttpGet]
        public async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications() => await commissionServices.GetSchemaCalculationSpecifications();

        [HttpPost]
        // The page's schema select lists each specification's name as its description.
        public async Task<List<object>> GetCalculationSpecifications() => (await commissionServices.GetSchemaCalculationSpecifications()).Select(s => (object)new { s.ID, s.Name, Description = s.Name }).ToList();

        // The page's brand list (GetBrandList): the brands the stored schemas carry.
        [HttpPost]
        public async Task<List<object>> GetBrand() => (await unitOfWork.Schemas.ListAllAsync()).Select(s => s.BrandId).Distinct().OrderBy(id => id).Select(id => (object)new { Value = id, Text = id.ToString() }).ToList();

        /// <summary>
        /// Served from Enums with no service call, so the action is synchronous.
        /// </summary>
        [HttpPost]
        public List<Lookup<string>> GetCommissionTargetList() => Enums.GetCommissionTargetList();

        /// <summary>
        /// Built from the enum type at request time, so an added enum member becomes an option with
        /// no other change.
        /// </summary>
        [HttpPost]
        public List<object> GetFrequencyEnum() => GetIntEnumAsList(typeof(CommissionFrequency));

        [HttpPost]
        public List<object> GetCycleTypeEnum() => GetIntEnumAsList(typeof(TypeOfCycle));

        [HttpPost]
        public async Task<List<RuleBuilderDto>> GetCommissionRuleBuilders() => await commissionServices.GetCommissionRulesBuilder();

        [HttpPost]
        public async Task<BusinessResponse> GenerateResultRules(GenerateResultRulesRequest request)
        {
            try
            {
                // The generated queries come back in RulesQueries with an empty message. rules and
                // schema are passed on as received, unchecked here.
                return new BusinessResponse(ResponseCode.Success, "") { RulesQueries = await commissionServices.GenerateResultQueries(request.rules, request.schema) };
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// Enum.GetValues orders members by value, and each boxed value is unboxed to int, which
        /// needs an int-based enum. A member A with value 2 yields { Id = 2, Name = "A" }.
        /// </summary>
        private static List<object> GetIntEnumAsList(Type enumType)
        {
            // The page's selects read id and name (value.id as value.name).
            return Enum.GetValues(enumType).Cast<object>().Select(value => (object)new { Id = (int)value, Name = value.ToString() }).ToList();
        }

        /// <summary>
        /// Shape of the GenerateResultRules JSON body: the builder's rule list and the schema as a
        /// single string.
        /// </summary>
        public class GenerateResultRulesRequest
        {
            public List<BuilderRule> rules { get; set; }
            public string schema { get; set; }
        }
    }
}
