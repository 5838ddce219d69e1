/*
 * Serves the administration web page and relays its requests to a separate administration back-end
 * over HTTP. Index places the back-end base URL, the api key and the notification lists into the
 * ViewBag, so the rendered page can use them. Each POST action creates a client through
 * CreateApiClient and posts to the base URL plus a route name. Input goes either as a JSON body or
 * as query parameters, and the reply is deserialized into a BusinessResponse or a list and
 * returned as JSON. The base URL is read lazily from the ExtendedServicesURL environment variable
 * and cached in a field for the life of the controller instance.
 */
using EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.Common;
using EVBERO.CommissionEngine.Common.DataContract;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    /// <summary>
    /// Both attributes apply to every action in the class. ServiceFilter resolves
    /// CustomAuthorizationFilter from the dependency injection container, so that filter must be
    /// registered there or requests to this controller fail.
    /// </summary>
    [Authorize]
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class HomeController : Controller
    {
        private readonly IConfiguration _configuration;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContextAccessor;

        public HomeController(IConfiguration configuration, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor)
        {
            this._configuration = configuration;
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Backing field for the property below. It is null until the first read.
        /// </summary>
        string _administrationAPIs_ServiceHost_URL;
        string administrationAPIs_ServiceHost_URL
        {
            get
            {
                // Because the check is IsNullOrEmpty, an unset or empty environment variable is
                // looked up again on every access instead of being cached.
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    // If ExtendedServicesURL is unset, the base is null and every route becomes a
                    // relative path such as "/AddCycle". HttpClient then throws because it has no
                    // BaseAddress. Actions with a catch turn that into a BusinessResponse; the
                    // others let it propagate.
                    string strTempGCCUrl = System.Environment.GetEnvironmentVariable("ExtendedServicesURL");
                    _administrationAPIs_ServiceHost_URL = strTempGCCUrl;
                }

                return _administrationAPIs_ServiceHost_URL;
            }
        }

        /// <summary>
        /// A client for the admin API that sends the api-key header, as the page's requests do.
        /// </summary>
        private static HttpClient CreateApiClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("api-key", System.Environment.GetEnvironmentVariable("ApiKey"));
            return httpClient;
        }

        private string GetAuthorization()
        {
            string strToken = "";

            return strToken;
        }

        /// <summary>
        /// Index makes no back-end call of its own. It hands the base URL and api key to the view,
        /// plus two JSON strings.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            ViewBag.API_URLs = administrationAPIs_ServiceHost_URL;
            ViewBag.API_Key = System.Environment.GetEnvironmentVariable("ApiKey");
            // The camel-case resolver makes the page receive keys "id" and "name" from
            // NotificationEvent's Id and Name. If GetAllNotificationEvents returns null, this
            // serializes to the JSON text null.
            ViewBag.NotificationEvents = Newtonsoft.Json.JsonConvert.SerializeObject(GetAllNotificationEvents(), new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });
            // Serialized with default settings, so property names keep their original casing,
            // unlike NotificationEvents above.
            ViewBag.NotificationIds = Newtonsoft.Json.JsonConvert.SerializeObject(Enums.GetCommissionnotificationsList());

            return View();
        }

        [HttpPost]
        public async Task<JsonResult> AddCycle(CycleModel oCycle, List<SchemaModel> cycleSchemas)
        {
            BusinessResponse oResponse = new BusinessResponse();

            // The wrapper is built before validation; the back-end receives the cycle and its
            // schemas together as one JSON object.
            CycleSchemaModel oCycleSchemaModel = new CycleSchemaModel();
            oCycleSchemaModel.cycleModel = oCycle;
            oCycleSchemaModel.schemaModels = cycleSchemas;

            try
            {

                // A cycle must arrive with at least one schema. A missing cycle, or a null or
                // empty schema list, is rejected here without calling the back-end.
                if (oCycle == null || cycleSchemas == null || cycleSchemas.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidInputParameters);
                }
                else
                {
                    // NullValueHandling.Include writes null properties explicitly as JSON null
                    // rather than omitting them.
                    var settings = new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Include };
                    var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(oCycleSchemaModel, settings), Encoding.UTF8, "application/json");

                    var httpClient = CreateApiClient();
                    HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/AddCycle", oStringPayload);
                    var responseString = await response.Content.ReadAsStringAsync();
                    // The reply body is parsed as a BusinessResponse whatever the HTTP status was.
                    // A body that is not valid JSON throws here and ends in the catch below.
                    BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            // Reached only after a validation failure or an exception; a successful back-end call
            // returns inside the try.
            return Json(oResponse);
        }

        [HttpPost]
        public async Task<JsonResult> UpdateCycle(CycleModel oCycle)
        {
            BusinessResponse oResponse;

            try
            {
                var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(oCycle), Encoding.UTF8, "application/json");
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/UpdateCycle", oStringPayload);
                var responseString = await response.Content.ReadAsStringAsync();
                BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }

            return Json(oResponse);
        }

        [HttpPost]
        public async Task<JsonResult> AddSchema(SchemaModel oSchema)
        {
            BusinessResponse oResponse;

            try
            {
                // The schema must carry at least one commission element. A null schema also gets
                // SchemaElementsAreMandatory rather than InvalidInputParameters.
                if (oSchema == null || oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.SchemaElementsAreMandatory);
                }
                else
                {
                    var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(oSchema), Encoding.UTF8, "application/json");
                    var httpClient = CreateApiClient();
                    HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/AddSchema", oStringPayload);
                    var responseString = await response.Content.ReadAsStringAsync();
                    BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        [HttpPost]
        public async Task<JsonResult> UpdateSchema(SchemaModel schema)
        {
            BusinessResponse oResponse;

            try
            {
                var settings = new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Include };
                var httpClient = CreateApiClient();
                var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(schema, settings), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/UpdateSchema", oStringPayload);
                var responseString = await response.Content.ReadAsStringAsync();
                BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);

        }
        [HttpPost]
        public async Task<JsonResult> AddElement(CommissionElement element)
        {
            BusinessResponse oResponse;

            try
            {
                // Only a null element is rejected; field contents are left for the back-end to
                // judge.
                if (element == null)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidInputParameters);
                }
                else
                {
                    var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(element), Encoding.UTF8, "application/json");
                    var httpClient = CreateApiClient();
                    HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/AddElement", oStringPayload);
                    var responseString = await response.Content.ReadAsStringAsync();
                    BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        [HttpPost]
        public async Task<JsonResult> UpdateElement(CommissionElement element)
        {
            BusinessResponse oResponse;

            try
            {
                // An update needs an existing element, so an ID of 0 is rejected as well as a null
                // element.
                if (element == null || element.ID == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidInputParameters);
                }
                else
                {
                    var httpClient = CreateApiClient();
                    var settings = new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Include };
                    var oStringPayload = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(element, settings), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/UpdateElement", oStringPayload);
                    var responseString = await response.Content.ReadAsStringAsync();
                    BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        /// <summary>
        /// Builds the notification event list that Index serializes. The enum member is cast to int
        /// so the page receives a number for Id. If anything throws, null is returned instead of a
        /// list, and Index then emits JSON null.
        /// </summary>
        private List<object> GetAllNotificationEvents()
        {
            List<object> oEventTypes = new List<object>();
            try
            {
                oEventTypes.Add(new NotificationEvent { Id = (int)Enums.NotificationEvents.Tala, Name = "Tala" });
            }
            catch (Exception)
            {
                oEventTypes = null;
            }

            return oEventTypes;

        }
        [HttpPost]
        public async Task<JsonResult> GetCycleSchemas(int cycleId)
        {
            // The id is an integer, so it needs no escaping. For example, cycleId 7 gives base +
            // "/GetCycleSchemas?cycleId=7". The POST carries no body.
            string apiParams = "?";
            apiParams += $"cycleId={cycleId}";

            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetCycleSchemas" + apiParams, null);
            var responseString = await response.Content.ReadAsStringAsync();
            // There is no try/catch in this action, so a network or parse error propagates to the
            // ASP.NET Core pipeline instead of becoming a BusinessResponse.
            List<SchemaModel> result = JsonConvert.DeserializeObject<List<SchemaModel>>(responseString);
            return Json(result);
        }

        [HttpPost]
        public async Task<JsonResult> GetAllCycles()
        {
            try
            {
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetAllCycles", null);
                var responseString = await response.Content.ReadAsStringAsync();
                // The back-end is expected to return a JSON array of cycles; the list is passed
                // through to the page unchanged.
                List<CommissionCycleView> result = JsonConvert.DeserializeObject<List<CommissionCycleView>>(responseString);
                return Json(result);


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes a long id, unlike GetCycleSchemas. It returns the admin view of one cycle, and
        /// exceptions propagate.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCycleByID(long cycleId)
        {
            string apiParams = "?";
            apiParams += $"cycleId={cycleId}";

            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetCycleByID" + apiParams, null);
            var responseString = await response.Content.ReadAsStringAsync();
            CommissionCycleViewAdmin result = JsonConvert.DeserializeObject<CommissionCycleViewAdmin>(responseString);
            return Json(result);
        }


        /// <summary>
        /// Lists the suspended dealers for one schema, sending the schema id as a query parameter
        /// with no body.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetDealerSuspensionList(int schemaId)
        {
            string apiParams = "?";
            apiParams += $"schemaId={schemaId}";
            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetDealerSuspensionList" + apiParams, null);
            var responseString = await response.Content.ReadAsStringAsync();
            List<SuspensionList> result = JsonConvert.DeserializeObject<List<SuspensionList>>(responseString);
            return Json(result);

        }

        [HttpPost]
        public async Task<JsonResult> AddDealerCode(string code)
        {
            string apiParams = "?";
            // The code is escaped because it is free text. For example, "A B&C" becomes
            // "A%20B%26C". A null code is sent as an empty value, giving "code=".
            apiParams += $"code={Uri.EscapeDataString(code ?? string.Empty)}";

            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/AddDealerCode" + apiParams, null);
            var responseString = await response.Content.ReadAsStringAsync();
            BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
            return Json(result);
        }

        private async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }

        [HttpPost]
        public async Task<JsonResult> AddSuspensionList(List<SuspensionList> suspensionList)
        {
            BusinessResponse oResponse;
            try
            {
                // A null or empty list is rejected before any call is made.
                if (suspensionList == null || suspensionList.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidInputParameters);
                }
                else
                {
                    var httpClient = CreateApiClient();
                    HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/AddSuspensionList", new StringContent(JsonConvert.SerializeObject(suspensionList), Encoding.UTF8, "application/json"));
                    // The reply is assigned to oResponse and returned by the shared return below,
                    // which has the same effect as the early returns in the other actions.
                    oResponse = JsonConvert.DeserializeObject<BusinessResponse>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);

        }

        [HttpPost]
        public async Task<JsonResult> DeleteSuspendedDealers(List<string> deletedCodesList, int schemaId)
        {
            BusinessResponse oResponse;
            string apiParams = "?";

            // The schema ID is placed in the query and the codes in the JSON body.
            apiParams += $"schemaId={schemaId}";

            try
            {
                var httpClient = CreateApiClient();
                // The codes list is not checked. A null list is posted as JSON null, and an empty
                // list as [].
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/DeleteSuspendedDealers" + apiParams, new StringContent(JsonConvert.SerializeObject(deletedCodesList), Encoding.UTF8, "application/json"));
                var responseString = await response.Content.ReadAsStringAsync();
                BusinessResponse result = JsonConvert.DeserializeObject<BusinessResponse>(responseString);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);

        }



        /// <summary>
        /// Precondition: oElement must not be null, since its properties are read directly. Name
        /// and foreign name are checked before Rules, so the first failing check decides the
        /// message. Whitespace-only text counts as missing, and validationMsg is empty on success.
        /// </summary>
        private bool IsValidElement(CommissionElement oElement, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oElement.Name) || string.IsNullOrWhiteSpace(oElement.ForeignName))
            {
                validationMsg = "Commission element name and foreign name are mandatory";
                return false;
            }
            if (string.IsNullOrWhiteSpace(oElement.Rules))
            {
                validationMsg = "The rules must be defined for each element.";
                return false;
            }

            validationMsg = "";
            return true;
        }
        /// <summary>
        /// Turns each enum member into an object with Value and Text. For example, an enum {A = 1,
        /// B = 2} gives [{Value = 1, Text = "A"}, {Value = 2, Text = "B"}].
        /// </summary>
        private List<object> GetIntEnumAsList(Type enumType)
        {
            List<object> oList = new List<object>();

            var values = Enum.GetValues(enumType);
            foreach (var value in values)
            {
                // The (int) cast unboxes the value, so it works only for enums whose underlying
                // type is int; any other underlying type throws InvalidCastException.
                oList.Add(new { Value = (int)value, Text = value.ToString() });
            }
            return oList;

        }

        /// <summary>
        /// Any failure, whether network, HTTP or JSON, is swallowed and yields an empty list.
        /// Callers cannot tell a failure apart from a back-end with no classes.
        /// </summary>
        public async Task<List<Lookup>> GetRequesterClasses()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetChannelMemberClass", null);
                var responseString = await response.Content.ReadAsStringAsync();
                List<Lookup> result = JsonConvert.DeserializeObject<List<Lookup>>(responseString);

                // A JSON null reply deserializes to null, so the method can also return null
                // rather than an empty list.
                return result;
            }
            catch (Exception)
            {
                return results;
            }
        }

        /// <summary>
        /// Shares its back-end route with GetSchemaCalculationSpecifications below. This one wraps
        /// the list in a JsonResult, while the other returns the list object itself.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSchemaCalculationSpecificationsAsJson()
        {
            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetSchemaCalculationSpecifications", null);
            var responseString = await response.Content.ReadAsStringAsync();
            List<Core.Domain.SchemaCalculationSpecification> result = JsonConvert.DeserializeObject<List<Core.Domain.SchemaCalculationSpecification>>(responseString);

            return Json(result);
        }

        /// <summary>
        /// There is no error handling here, so failures propagate to the caller.
        /// </summary>
        [HttpPost]
        public async Task<List<Core.Domain.SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {

            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetSchemaCalculationSpecifications", null);
            var responseString = await response.Content.ReadAsStringAsync();
            List<Core.Domain.SchemaCalculationSpecification> result = JsonConvert.DeserializeObject<List<Core.Domain.SchemaCalculationSpecification>>(responseString);

            return result;

        }
        [HttpPost]
        public async Task<List<Lookup>> GetChannelsType()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetChannelType", null);
                var responseString = await response.Content.ReadAsStringAsync();
                List<Lookup> result = JsonConvert.DeserializeObject<List<Lookup>>(responseString);

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public async Task<List<HierarchyType>> GetAvailableHierarchyTypes()
        {
            // The results variable is overwritten by the deserialized reply. A JSON null reply
            // therefore returns null; an exception is passed on.
            List<HierarchyType> results = new List<HierarchyType>();
            try
            {
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetAvailableHierarchyTypes", null);
                var responseString = await response.Content.ReadAsStringAsync();
                results = JsonConvert.DeserializeObject<List<HierarchyType>>(responseString);

                return results;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<List<Lookup>> GetChannel()
        {
            // The same applies as in GetAvailableHierarchyTypes. This method and
            // GetChannelsType call the same back-end route.
            List<Lookup> results = new List<Lookup>();
            try
            {
                var httpClient = CreateApiClient();
                HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetChannelType", null);
                var responseString = await response.Content.ReadAsStringAsync();
                results = JsonConvert.DeserializeObject<List<Lookup>>(responseString);

                return results;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HttpPost]
        public async Task<JsonResult> GetHierarchyTypes(string salesType)
        {
            // The sales type is escaped because it is free text, and a null value is sent as
            // empty, giving "?salesType=". For example, "retail" gives base +
            // "/GetSalesTypesChannels?salesType=retail".
            string apiParams = "?salesType=" + Uri.EscapeDataString(salesType ?? string.Empty);
            var httpClient = CreateApiClient();
            HttpResponseMessage response = await httpClient.PostAsync(administrationAPIs_ServiceHost_URL + "/GetSalesTypesChannels" + apiParams, null);
            var responseString = await response.Content.ReadAsStringAsync();
            // The reply is parsed as HierarchyType entries and relayed unchanged. There is no
            // try/catch, so errors propagate.
            List<HierarchyType> results = JsonConvert.DeserializeObject<List<HierarchyType>>(responseString);

            return Json(results);
        }
        /// <summary>
        /// Shape of one notification event entry. Index serializes a list of these with camel-case
        /// keys for the page.
        /// </summary>
        public class NotificationEvent
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
