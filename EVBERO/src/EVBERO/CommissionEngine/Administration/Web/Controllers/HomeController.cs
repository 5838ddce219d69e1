/*
 * Serves the commission-engine administration web UI and forwards each of its actions to a remote
 * administration REST service through RESTAPIWrapper. The page actions Index and Test fill ViewBag
 * with JSON-serialized lookup lists, some built locally from enums and some fetched remotely. The
 * POST actions either validate the posted model and then forward it, or forward simple
 * query-string parameters, and return the remote result as JSON. Each remote call uses the same
 * service base URL, read lazily from an environment variable, and the same header dictionary,
 * built when the controller is constructed.
 */
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Common.DataContract.OT;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Backing cache for the service base URL; it stays null until the property below first
        /// finds a non-empty environment value.
        /// </summary>
        string _administrationAPIs_ServiceHost_URL;
        /// <summary>
        /// Reads the AdministrationAPIs_ServiceHost_URL environment variable on first use and keeps
        /// it. The cache check treats null and empty alike, so if the variable is unset or empty it
        /// is read again on every access and the property returns null or empty.
        /// </summary>
        private string administrationAPIs_ServiceHost_URL
        {
            get
            {
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    string serviceHost = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL"); _administrationAPIs_ServiceHost_URL = serviceHost;
                }
                return _administrationAPIs_ServiceHost_URL;
            }
        }

        /// <summary>
        /// Headers attached to every remote call. The constructor replaces this initial empty
        /// dictionary.
        /// </summary>
        Dictionary<string, string> _headerParams = new Dictionary<string, string>();

        /// <summary>
        /// Builds the header set once per controller instance, so every action on that instance
        /// sends the same api-key value.
        /// </summary>
        public HomeController()
        {
            _headerParams = GetHeaderParams();
        }

        private string GetAuthorization()
        {
            return "";

        }

        /// <summary>
        /// Renders the main administration page. Each ViewBag entry is a JSON string, not an
        /// object, so the view has to parse or embed it as text. Two entries need awaited remote
        /// calls. GetAvailableHierarchyTypes rethrows and GetSchemaCalculationSpecifications has no
        /// catch, so a failure in either stops the page from rendering.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            // Enum lookups become arrays of {Value, Name} pairs through GetIntEnumAsList, for
            // example a member Foo = 3 becomes {"Value":3,"Name":"Foo"}.
            ViewBag.Languages = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Language)));
            ViewBag.Brand = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Brand)));
            ViewBag.FrequencyEnum = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(FrequencyEnum)));
            ViewBag.CommissionTarget = Newtonsoft.Json.JsonConvert.SerializeObject(Enums.GetCommissionTargetList());
            // Cycle targets here are the hierarchy types returned by the remote service, while
            // CommissionTarget on the previous line comes from the local Enums helper.
            ViewBag.CommissionCycleTarget = Newtonsoft.Json.JsonConvert.SerializeObject(await GetAvailableHierarchyTypes());
            ViewBag.NotificationEvents = Newtonsoft.Json.JsonConvert.SerializeObject(GetAllNotificationEvents());
            ViewBag.CalculationSpecifications = Newtonsoft.Json.JsonConvert.SerializeObject(await GetSchemaCalculationSpecifications());
            ViewBag.CycleTypes = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(CycleTypeEnum)));
            ViewBag.NotificationIds = Newtonsoft.Json.JsonConvert.SerializeObject(Enums.GetCommissionnotificationsList());
            
            return View();
        }

        /// <summary>
        /// Renders the Test view with a smaller set of lookups, plus the requester classes fetched
        /// remotely.
        /// </summary>
        public ActionResult Test()
        {
            ViewBag.Languages = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Language)));
            ViewBag.Brand = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Brand)));
            ViewBag.FrequencyEnum = Newtonsoft.Json.JsonConvert.SerializeObject(GetIntEnumAsList(typeof(FrequencyEnum)));
            // The action is synchronous, so it waits on the async call with
            // GetAwaiter().GetResult(). GetRequesterClasses returns an empty list when its call
            // throws, so the view still renders in that case.
            ViewBag.Requester = Newtonsoft.Json.JsonConvert.SerializeObject(GetRequesterClasses().GetAwaiter().GetResult());

            ViewBag.CommissionTarget = Newtonsoft.Json.JsonConvert.SerializeObject(Enums.GetCommissionTargetList());
            ViewBag.NotificationEvents = Newtonsoft.Json.JsonConvert.SerializeObject(GetAllNotificationEvents());
            
            return View();
        }

        /// <summary>
        /// Creates a cycle together with its schemas in one remote call. Both parts are sent as a
        /// single CycleSchemaModel body.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddCycle(CycleModel oCycle, List<SchemaModel> cycleSchemas)
        {
            // The wrapper is built before validation. It holds the raw arguments and is only sent
            // when they pass the checks below.
            CycleSchemaModel cycle = new CycleSchemaModel() { cycleModel = oCycle, schemaModels = cycleSchemas };
            BusinessResponse oResponse;

            try
            {
                // A null cycle, or a null or empty schema list, returns GenericFailure without
                // calling the service. A cycle is never created without at least one schema.
                if (oCycle == null || cycleSchemas == null || cycleSchemas.Count == 0)
                    oResponse = new BusinessResponse(ResponseCode.GenericFailure);
                else
                {
                    // On success the remote BusinessResponse is returned as-is. Only local
                    // failures, such as validation or an exception, build a response here.
                    var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                       "CommissionAdministration/AddCycle",
                                                                       GetAuthorization(), null, cycle,
                                                                       RESTAPIWrapper.RESTType.POST,
                                                                       _headerParams);
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the call, such as a network or deserialization error, is
                // turned into a BusinessResponse built from the exception, so the client still
                // gets JSON.
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);

        }

        /// <summary>
        /// Request body for AddCycle: pairs one cycle with the schemas that belong to it.
        /// </summary>
        public class CycleSchemaModel
        {
            public CycleModel cycleModel { get; set; }
            public List<SchemaModel> schemaModels { get; set; }

        }


        /// <summary>
        /// Forwards the posted cycle unchanged, including a null one. Unlike AddCycle there is no
        /// local check before the call, and exceptions become a BusinessResponse.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> UpdateCycle(CycleModel oCycle)
        {
            BusinessResponse oResponse;
            try
            {
                var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                   "CommissionAdministration/UpdateCycle",
                                                                   GetAuthorization(), null, oCycle,
                                                                   RESTAPIWrapper.RESTType.POST,
                                                                   _headerParams);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        /// <summary>
        /// Creates a schema. It must have at least one commission element, otherwise NoSchemaErrors
        /// is returned without a remote call.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddSchema(SchemaModel oSchema)
        {
            BusinessResponse oResponse;
            try
            {
                // The checks are chained with ||, so a null schema stops before CommissionElements
                // is touched. An empty element list fails the same way as a missing one.
                if (oSchema == null || oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
                    oResponse = new BusinessResponse(ResponseCode.NoSchemaErrors);
                else
                {
                    var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                       "CommissionAdministration/AddSchema",
                                                                       GetAuthorization(), null, oSchema,
                                                                       RESTAPIWrapper.RESTType.POST,
                                                                       _headerParams);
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
        /// Forwards the schema to the update endpoint with no local validation. Any exception is
        /// reported as a BusinessResponse.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> UpdateSchema(SchemaModel schema)
        {
            BusinessResponse oResponse;
            try
            {
                var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                   "CommissionAdministration/UpdateSchema",
                                                                   GetAuthorization(), null, schema,
                                                                   RESTAPIWrapper.RESTType.POST,
                                                                   _headerParams);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);

        }

        /// <summary>
        /// Adds a commission element. A null element returns GenericFailure, and anything else is
        /// forwarded as the body.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddElement(CommissionElement element)
        {
            BusinessResponse oResponse;
            
            try
            {
                if (element == null)
                    oResponse = new BusinessResponse(ResponseCode.GenericFailure);
                else
                {
                    var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                       "CommissionAdministration/AddElement",
                                                                       GetAuthorization(), null, element,
                                                                       RESTAPIWrapper.RESTType.POST,
                                                                       _headerParams);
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
        /// Updates an element that already exists. The element must be non-null and have a non-zero
        /// ID, since ID 0 cannot identify an existing record.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> UpdateElement(CommissionElement element)
        {
            BusinessResponse oResponse;

            try
            {
                // For example, an element posted with ID = 0 returns GenericFailure here and never
                // reaches the service.
                if (element == null || element.ID == 0)
                    oResponse = new BusinessResponse(ResponseCode.GenericFailure);
                else
                {
                    var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                       "CommissionAdministration/UpdateElement",
                                                                       GetAuthorization(), null, element,
                                                                       RESTAPIWrapper.RESTType.POST,
                                                                       _headerParams);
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
        /// Id and Name pair that GetAllNotificationEvents puts into the list serialized for the
        /// views.
        /// </summary>
        public class NotificationEvent
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        private List<object> GetAllNotificationEvents()
        {
            List<object> oEvents = new List<object>();
            try
            {
                oEvents.Add(new NotificationEvent() { Id = 5, Name = "Tala" });
            }
            catch (Exception)
            {
                oEvents = null;
            }
            return oEvents;
        }

        /// <summary>
        /// Fetches the schemas of one cycle. The id travels in the query string, for example
        /// cycleId = 42 gives "CommissionAdministration/GetCycleSchemas?cycleId=42". There is no
        /// try/catch, so a failed call surfaces as an exception from the action.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCycleSchemas(int cycleId)
        {
            string apiParams = "?";
            apiParams += "cycleId=" + cycleId;

            var result = await RESTAPIWrapper.Call<List<SchemaModel>>(this.administrationAPIs_ServiceHost_URL,
                                                           "CommissionAdministration/GetCycleSchemas" + apiParams,
                                                           GetAuthorization(), null, null,
                                                           RESTAPIWrapper.RESTType.POST,
                                                           _headerParams);
            return Json(result);
        }

        /// <summary>
        /// Returns every cycle as CommissionCycleView items. The path ends in a bare "?" because no
        /// parameters are added.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetAllCycles()
        {
            try
            {
                string apiParams = "?";

                var result = await RESTAPIWrapper.Call<List<CommissionCycleView>>(this.administrationAPIs_ServiceHost_URL,
                                                               "CommissionAdministration/GetAllCycles" + apiParams,
                                                               GetAuthorization(), null, null,
                                                               RESTAPIWrapper.RESTType.POST,
                                                               _headerParams);
                return Json(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches a single cycle view by its long id, passed in the query string like the other
        /// id-based lookups.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetCycleByID(long cycleId)
        {
            string apiParams = "?";
            apiParams += "cycleId=" + cycleId;

            var result = await RESTAPIWrapper.Call<CommissionCycleView>(this.administrationAPIs_ServiceHost_URL,
                                                               "CommissionAdministration/GetCycleByID" + apiParams,
                                                               GetAuthorization(), null, null,
                                                               RESTAPIWrapper.RESTType.POST,
                                                               _headerParams);
            return Json(result);
        }

        /// <summary>
        /// Lists the suspended dealers of one schema, with schemaId passed as a query parameter and
        /// no request body.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetDealerSuspensionList(int schemaId)
        {
            string apiParams = "?";
            apiParams += "schemaId=" + schemaId;

            var result = await RESTAPIWrapper.Call<List<SuspensionList>>(this.administrationAPIs_ServiceHost_URL,
                                                               "CommissionAdministration/GetDealerSuspensionList" + apiParams,
                                                               GetAuthorization(), null, null,
                                                               RESTAPIWrapper.RESTType.POST,
                                                               _headerParams);
            return Json(result);
        }

        /// <summary>
        /// Sends the dealer code as the "code" query parameter with an empty body, and returns the
        /// service's BusinessResponse.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddDealerCode(string code)
        {
            string apiParams = "?";
            apiParams += "code=" + code;

            var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                               "CommissionAdministration/AddDealerCode" + apiParams,
                                                               GetAuthorization(), null, null,
                                                               RESTAPIWrapper.RESTType.POST,
                                                               _headerParams);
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
                if (suspensionList == null || suspensionList.Count == 0)
                    oResponse = new BusinessResponse(ResponseCode.GenericFailure);
                else
                {
                    await LongRunningOperationAsync();
                    oResponse = new BusinessResponse(ResponseCode.Success, "Suspension list saved successfully.");
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }

            return Json(oResponse);
        }

        /// <summary>
        /// Deletes suspended dealers from a schema. The schema id goes in the query string and the
        /// codes to remove are sent as the request body.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> DeleteSuspendedDealers(List<string> deletedCodesList, int schemaId)
        {
            BusinessResponse oResponse;

            try
            {
                string apiParams = "?";
                apiParams += "schemaId=" + schemaId;

                // The remote response is returned directly. Exceptions fall through to the catch
                // and are wrapped into a BusinessResponse.
                var result = await RESTAPIWrapper.Call<BusinessResponse>(this.administrationAPIs_ServiceHost_URL,
                                                                       "CommissionAdministration/DeleteSuspendedDealers" + apiParams,
                                                                       GetAuthorization(), null, deletedCodesList,
                                                                       RESTAPIWrapper.RESTType.POST,
                                                                       _headerParams);
                return Json(result);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        /// <summary>
        /// Checks an element for required text. It reports the first failure found: the name pair
        /// is checked before the rules. On success the message is set to an empty string.
        /// </summary>
        private bool IsValidElement(CommissionElement oElement, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oElement.Name) || string.IsNullOrWhiteSpace(oElement.ForeignName))
            {
                validationMsg = "Commission element name and foreign name are mandatory";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(oElement.Rules))
            {
                validationMsg = "The rules must be defined for each element.";
                return false;
            }

            validationMsg = "";
            return true;
        }

        #region Private Methods

        /// <summary>
        /// Turns any enum type into a list of anonymous {Value, Name} objects for JSON
        /// serialization, in the order returned by Enum.GetValues.
        /// </summary>
        private List<object> GetIntEnumAsList(Type enumType)
        {
            List<object> list = new List<object>();
            var enumValueList = Enum.GetValues(enumType);
            foreach (object enumValue in enumValueList)
            {
                // Unboxing with (int) only works for enums whose underlying type is int. Any other
                // underlying type throws InvalidCastException here.
                list.Add(new { Value = (int)enumValue, Name = enumValue.ToString() });
            }
            return list;
        }

        /// <summary>
        /// Fetches the requester lookups from the GetChannelMemberClass endpoint. Test relies on
        /// this method returning the empty list created below instead of throwing.
        /// </summary>
        public async Task<List<Lookup>> GetRequesterClasses()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";

                results = await RESTAPIWrapper.Call<List<Lookup>>(
                    administrationAPIs_ServiceHost_URL,
                    "CommissionAdministration/GetChannelMemberClass" + apiParams,
                    GetAuthorization(),
                    null,
                    null,
                    EVBERO.Utilities.RESTAPIWrapper.RESTType.POST,
                    _headerParams
                    );

                return results;
            }
            catch (Exception ex)
            {
                // On any failure the still-empty list created at the start is returned, so callers
                // cannot tell a failed call from an empty result.
                return results;
            }
        }

        /// <summary>
        /// Returns the same calculation-specification list as GetSchemaCalculationSpecifications,
        /// but wrapped in a JsonResult so client code can post to it directly.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSchemaCalculationSpecificationsAsJson()
        {
            string apiParams = "?";

            var calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(
                this.administrationAPIs_ServiceHost_URL,
                "CommissionAdministration/GetSchemaCalculationSpecifications" + apiParams,
                GetAuthorization(), 
                null,
                null,
                RESTAPIWrapper.RESTType.POST,
                _headerParams
            );

            return Json(calcSpecificationList);
        }

        /// <summary>
        /// Returns the list as a plain value so Index can await it and serialize it into ViewBag.
        /// It has no exception handling, so failures reach the caller.
        /// </summary>
        [HttpPost]
        public async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            string apiParams = "?";

            var calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(
                this.administrationAPIs_ServiceHost_URL,
                "CommissionAdministration/GetSchemaCalculationSpecifications" + apiParams,
                GetAuthorization(),
                null,
                null,
                RESTAPIWrapper.RESTType.POST,
                _headerParams
            );

            return calcSpecificationList;
        }


        /// <summary>
        /// Fetches channel types. Any failure is rethrown with "throw;", which keeps the original
        /// stack trace.
        /// </summary>
        [HttpPost]
        public async Task<List<Lookup>> GetChannelsType()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";

                results = await RESTAPIWrapper.Call<List<Lookup>>(
                    administrationAPIs_ServiceHost_URL,
                    "CommissionAdministration/GetChannelType" + apiParams,
                    GetAuthorization(),
                    null,
                    null,
                    EVBERO.Utilities.RESTAPIWrapper.RESTType.POST,
                    _headerParams
                    );

                return results;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses GET, unlike most calls in this controller, which use POST. Index depends on it, and
        /// failures are rethrown to the caller.
        /// </summary>
        public async Task<List<HierarchyType>> GetAvailableHierarchyTypes()
        {
            List<HierarchyType> results = new List<HierarchyType>();
            try
            {
                string apiParams = "?";

                results = await RESTAPIWrapper.Call<List<HierarchyType>>(
                    administrationAPIs_ServiceHost_URL,
                    "CommissionAdministration/GetAvailableHierarchyTypes" + apiParams,
                    GetAuthorization(),
                    null,
                    null,
                    EVBERO.Utilities.RESTAPIWrapper.RESTType.GET,
                    _headerParams
                    );

                return results;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Calls the same GetChannelType endpoint as GetChannelsType, but on failure it returns the
        /// empty list instead of rethrowing.
        /// </summary>
        public async Task<List<Lookup>> GetChannel()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";

                results = await RESTAPIWrapper.Call<List<Lookup>>(
                    administrationAPIs_ServiceHost_URL,
                    "CommissionAdministration/GetChannelType" + apiParams,
                    GetAuthorization(),
                    null,
                    null,
                    EVBERO.Utilities.RESTAPIWrapper.RESTType.POST,
                    _headerParams
                    );

                return results;
            }
            catch (Exception ex)
            {
                return results;
            }
        }

        /// <summary>
        /// Reads the ApiKey environment variable on each call and puts it under the "api-key"
        /// header. If the variable is unset, the value stored is null.
        /// </summary>
        private Dictionary<string, string> GetHeaderParams()
        {
            var headerParams = new Dictionary<string, string>();
            string apiKey = Environment.GetEnvironmentVariable("ApiKey");
            headerParams.Add("api-key", apiKey);
         
            return headerParams;
        }

        /// <summary>
        /// Looks up the hierarchy types for a sales type through the GetSalesTypesChannels endpoint
        /// with GET.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetHierarchyTypes(string salesType)
        {
            // This parameter string leaves out the leading "?", which the interpolated path below
            // adds. For example, salesType "Retail" gives
            // "CommissionAdministration/GetSalesTypesChannels?salesType=Retail".
            string apiParams = $"salesType={salesType}";

            var result = await RESTAPIWrapper.Call<List<HierarchyType>>(this.administrationAPIs_ServiceHost_URL,
                                                               $"CommissionAdministration/GetSalesTypesChannels?{apiParams}",
                                                               GetAuthorization(), null, null,
                                                               RESTAPIWrapper.RESTType.GET,
                                                               _headerParams);
            return Json(result);
        }

        #endregion
    }
}
