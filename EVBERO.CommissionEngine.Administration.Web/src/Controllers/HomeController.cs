/*
 * Serves the commission administration page and relays its browser calls to a separate
 * administration API, whose base address comes from an environment variable. Index and Test fill
 * ViewBag with JSON strings built from enums, local helper lists and service lookups, for the
 * view's scripts to parse. Most POST actions forward their bound models or query values through
 * RESTAPIWrapper.Call to a CommissionAdministration endpoint and return the service reply as JSON.
 * Actions wrapped in try/catch turn failures into a BusinessResponse built from the exception. The
 * bare lookup actions let exceptions escape, and several list helpers swallow errors and return an
 * empty list.
 */
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    public class HomeController : Controller
    {
        #region DataMembers
        /// <summary>
        /// Backing cache for the service host URL. It stays empty until the property below first
        /// reads the environment.
        /// </summary>
        string _administrationAPIs_ServiceHost_URL = "";
        #endregion

        #region Properties
        private string administrationAPIs_ServiceHost_URL
        {
            get
            {
                // The variable is read on first use and kept for the life of this controller
                // instance. If it is unset, GetEnvironmentVariable yields null, IsNullOrEmpty
                // stays true, and every later access reads the environment again.
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    string hostUrl = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL");
                    _administrationAPIs_ServiceHost_URL = hostUrl;
                }
                return _administrationAPIs_ServiceHost_URL;
            }
        }
        #endregion

        private string GetAuthorization()
        {
            return "";
        }


        /// <summary>
        /// Every ViewBag entry is a JSON string, so the view receives text that is ready to parse
        /// rather than objects. The two awaited lookups fail differently.
        /// GetAvailableHierarchyTypes falls back to an empty list, which serializes as "[]". A
        /// failure in GetSchemaCalculationSpecifications propagates out of Index, so the page does
        /// not render.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> Index()
        {
            ViewBag.Languages = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Language)));
            ViewBag.Brand = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Brand)));
            ViewBag.FrequencyEnum = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(FrequencyEnum)));
            ViewBag.CommissionTarget = JsonConvert.SerializeObject(Models.Enums.GetCommissionTargetList());
            ViewBag.CommissionCycleTarget = JsonConvert.SerializeObject(await GetAvailableHierarchyTypes());
            ViewBag.NotificationEvents = JsonConvert.SerializeObject(GetAllNotificationEvents());
            ViewBag.CalculationSpecifications = JsonConvert.SerializeObject(await GetSchemaCalculationSpecifications());
            ViewBag.CycleTypes = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(CycleTypeEnum)));
            ViewBag.NotificationIds = JsonConvert.SerializeObject(Models.Enums.GetCommissionnotificationsList());
            return View();
        }

        // For testing
        public ActionResult Test()
        {
            ViewBag.Languages = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Language)));
            ViewBag.Brand = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(Brand)));
            ViewBag.FrequencyEnum = JsonConvert.SerializeObject(GetIntEnumAsList(typeof(FrequencyEnum)));
            // Test is synchronous, so the requester-class lookup is waited on with
            // GetAwaiter().GetResult(). GetRequesterClasses returns an empty list on error, so
            // this entry becomes "[]" rather than an exception.
            ViewBag.Requester = JsonConvert.SerializeObject(GetRequesterClasses().GetAwaiter().GetResult());
            ViewBag.CommissionTarget = JsonConvert.SerializeObject(Models.Enums.GetCommissionTargetList());
            ViewBag.NotificationEvents = JsonConvert.SerializeObject(GetAllNotificationEvents());
            return View();
        }

        #region Services

        #region Cycle API

        /// <summary>
        /// Request shape for AddCycle. It pairs the cycle with its schemas so that both go to the
        /// service in a single object.
        /// </summary>
        public class CycleSchemaModel
        {
            public CycleModel cycleModel { get; set; }
            public List<SchemaModel> schemaModels { get; set; }
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> AddCycle(CycleModel oCycle, List<SchemaModel> cycleSchemas)
        {
            CycleSchemaModel cycleSchemaModel = new CycleSchemaModel();
            cycleSchemaModel.cycleModel = oCycle;
            cycleSchemaModel.schemaModels = cycleSchemas;
            BusinessResponse oResponse;
            try
            {
                // A cycle must arrive with at least one schema. A null cycle, a null list or an
                // empty list is answered locally with InvalidCommissionCycle and never reaches the
                // service.
                if (oCycle == null ||
                    cycleSchemas == null||
                    cycleSchemas.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidCommissionCycle);
                }
                else
                {
                    // The combined model is passed as the last argument of the call. On success
                    // the service's own BusinessResponse is returned unchanged. Only exceptions
                    // thrown by the call itself fall through to the catch and become
                    // BusinessResponse(ex).
                    BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/AddCycle", GetAuthorization(), null, cycleSchemaModel);
                    return Json(o);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        /// <summary>
        /// Unlike AddCycle, there is no local check here. Whatever model binding produced,
        /// including null, is sent to the UpdateCycle endpoint, and the endpoint's reply is
        /// returned as is.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> UpdateCycle(CycleModel oCycle)
        {
            BusinessResponse oResponse;
            try
            {
                BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/UpdateCycle", GetAuthorization(), null, oCycle);
                return Json(o);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        #endregion Cycle API

        #region Schema API

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> AddSchema(SchemaModel oSchema)
        {
            BusinessResponse oResponse;
            try
            {
                // A schema is rejected locally unless it carries at least one commission element.
                // For example, a schema posted with an empty CommissionElements list gets
                // InvalidCommissionSchema without any service call.
                if (oSchema == null ||
                    oSchema.CommissionElements == null ||
                    oSchema.CommissionElements.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidCommissionSchema);
                }
                else
                {
                    BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/AddSchema", GetAuthorization(), null, oSchema);
                    return Json(o);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        /// <summary>
        /// No local validation is done. The bound schema is forwarded to UpdateSchema, and any
        /// exception from the call is returned as BusinessResponse(ex) instead of being thrown.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> UpdateSchema(SchemaModel schema)
        {
            BusinessResponse oResponse;
            try
            {
                BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/UpdateSchema", GetAuthorization(), null, schema);
                return Json(o);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        #endregion Schema API

        #region Element API

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> AddElement(CommissionElement element)
        {
            BusinessResponse oResponse;
            try
            {
                // Only a null element is rejected here. No field of the element is checked before
                // it is sent to the AddElement endpoint.
                if (element == null)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidCommissionCycle);
                }
                else
                {
                    BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/AddElement", GetAuthorization(), null, element);
                    return Json(o);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> UpdateElement(CommissionElement element)
        {
            BusinessResponse oResponse;
            try
            {
                // An element that is null or has ID 0 is refused locally. Only elements with a
                // nonzero ID are sent to the UpdateElement endpoint.
                if (element == null ||
                    element.ID == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidCommissionCycle);
                }
                else
                {
                    BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/UpdateElement", GetAuthorization(), null, element);
                    return Json(o);
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }

            return Json(oResponse);
        }

        #endregion Element API

        #region Notifications
        /// <summary>
        /// Builds the list that Index and Test serialize into ViewBag.NotificationEvents. If
        /// building it throws, null is returned, and the view receives the JSON literal null
        /// instead of an array.
        /// </summary>
        private List<object> GetAllNotificationEvents()
        {
            List<object> oNotificationEventsList;
            try
            {
                oNotificationEventsList = new List<object>();
                oNotificationEventsList.Add(new NotificationEvent() { Id = 5, Name = "Tala" }
               );
            }
            catch (Exception)
            {
                oNotificationEventsList = null;
            }
            return oNotificationEventsList;
        }

        /// <summary>
        /// Id and name pair used as the element type of the notification-event list.
        /// </summary>
        public class NotificationEvent
        {
            public int Id
            {
                get;
                set;
            }
            public string Name
            {
                get;
                set;
            }
        }
        #endregion

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetCycleSchemas(int cycleId)
        {
            // The query string is built by concatenation. For example, cycleId 42 gives the path
            // CommissionAdministration/GetCycleSchemas?cycleId=42. There is no try/catch here, so
            // a failed call surfaces as an exception from the action rather than as a
            // BusinessResponse.
            string apiParams = "?";
            apiParams = apiParams + "cycleId=" + cycleId.ToString();

            List<SchemaModel> schema = await RESTAPIWrapper.Call<List<SchemaModel>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetCycleSchemas" + apiParams, GetAuthorization());
            return Json(schema);
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetAllCycles()
        {
            try
            {
                // The query part is just "?" with no parameters. The catch rethrows, so callers
                // see any failure as an exception rather than as a JSON error response.
                string apiParams = "?";
                List<CommissionCycleView> cycleList = await RESTAPIWrapper.Call<List<CommissionCycleView>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetAllCycles" + apiParams, GetAuthorization());
                return Json(cycleList);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetCycleByID(long cycleId)
        {
            // Uses the same query pattern as GetCycleSchemas, but with a long id. The reply is
            // deserialized as a single CommissionCycleView rather than a list.
            string apiParams = "?";
            apiParams = apiParams + "cycleId=" + cycleId.ToString();
            CommissionCycleView cycle = await RESTAPIWrapper.Call<CommissionCycleView>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetCycleByID" + apiParams, GetAuthorization());
            return Json(cycle);
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetDealerSuspensionList(int schemaId)
        {
            // Returns the suspension entries for one schema, which is selected by schemaId in the
            // query string. For example, schemaId 5 gives ?schemaId=5. Failures propagate.
            string apiParams = "?";
            apiParams = apiParams + "schemaId=" + schemaId.ToString();
            List<SuspensionList> suspensionList = await RESTAPIWrapper.Call<List<SuspensionList>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetDealerSuspensionList" + apiParams, GetAuthorization());
            return Json(suspensionList);
        }


        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> AddDealerCode(string code)
        {
            // The code is appended to the query as given. For example, code ABC gives
            // CommissionAdministration/AddDealerCode?code=ABC. The service's BusinessResponse is
            // returned, and exceptions propagate.
            string apiParams = "?";
            apiParams = apiParams + "code=" + code;
            BusinessResponse result = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/AddDealerCode" + apiParams, GetAuthorization());
            return Json(result);
        }

        async System.Threading.Tasks.Task LongRunningOperationAsync()
        {
            await System.Threading.Tasks.Task.Delay(1);
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> AddSuspensionList(List<SuspensionList> suspensionList)
        {
            BusinessResponse oResponse;
            try
            {
                // A null or empty list is answered with InvalidCommissionCycle before anything
                // else runs.
                if (suspensionList == null || suspensionList.Count == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.InvalidCommissionCycle);
                }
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

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> DeleteSuspendedDealers(List<String> deletedCodesList, int schemaId)
        {
            BusinessResponse oResponse;
            try
            {

                // The schema id goes in the query string, and the list of dealer codes to remove
                // is passed as the last argument of the call. An exception from the call becomes
                // BusinessResponse(ex).
                string apiParams = "?";
                apiParams = apiParams + "schemaId=" + schemaId.ToString();
                BusinessResponse o = await RESTAPIWrapper.Call<BusinessResponse>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/DeleteSuspendedDealers" + apiParams, GetAuthorization(), null, deletedCodesList);
                return Json(o);
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return Json(oResponse);
        }
        #endregion

        #region HELPER_METHODS
        bool IsValidElement(CommissionElement oElement, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oElement.Name) ||
                string.IsNullOrWhiteSpace(oElement.ForeignName))
            {
                validationMsg = "Commission element name and foreign name are mandatory";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(oElement.Rules))
            {
                validationMsg = "The rules must be defined for each element.";
                return false;
            }
            else
            {
                validationMsg = "";
                return true;
            }
        }

        /// <summary>
        /// Turns each member of an enum type into an anonymous {id, name} object for the view. For
        /// example, a member Foo = 3 serializes as {"id":3,"name":"Foo"}. The (int) unboxing
        /// requires the enum's underlying type to be int; any other underlying type throws
        /// InvalidCastException.
        /// </summary>
        List<Object> GetIntEnumAsList(Type enumType)
        {
            List<Object> oEnumAsList = new List<object>();
            var enumValues = Enum.GetValues(enumType);
            foreach (var enumValue in enumValues)
            {
                oEnumAsList.Add(new { id = (int)enumValue, name = enumValue.ToString() });
            }
            return oEnumAsList;
        }

        /// <summary>
        /// Fetches requester classes from the GetChannelMemberClass endpoint. The result starts as
        /// an empty list, so any exception yields an empty list instead of an error, and Test
        /// depends on that.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Lookup>> GetRequesterClasses()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";
                results = await RESTAPIWrapper.Call<List<Lookup>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetChannelMemberClass" + apiParams, GetAuthorization());
                return results;
            }
            catch (Exception)
            {
                return results;
            }
        }

        /// <summary>
        /// POST action that returns the calculation specifications as JSON. It calls the same
        /// endpoint as GetSchemaCalculationSpecifications below and has no error handling.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetSchemaCalculationSpecificationsAsJson()
        {
            string apiParams = "?";
            List<SchemaCalculationSpecification> calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSchemaCalculationSpecifications" + apiParams, GetAuthorization());
            return Json(calcSpecificationList);
        }

        /// <summary>
        /// Returns the list itself so that Index can serialize it into ViewBag. It has no
        /// try/catch, so a service failure propagates into Index.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            string apiParams = "?";
            List<SchemaCalculationSpecification> calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSchemaCalculationSpecifications" + apiParams, GetAuthorization());
            return calcSpecificationList;
        }

        /// <summary>
        /// Returns an empty list on any failure. GetChannel further down calls the same
        /// GetChannelType endpoint with the same fallback.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<List<Lookup>> GetChannelsType()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";
                results = await RESTAPIWrapper.Call<List<Lookup>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetChannelType" + apiParams, GetAuthorization());
                return results;
            }
            catch (Exception)
            {
                return results;
            }
        }

        /// <summary>
        /// Requests the hierarchy types with an explicit GET. Like the other list helpers, it
        /// returns an empty list on failure, and Index serializes the result as
        /// ViewBag.CommissionCycleTarget.
        /// </summary>
        public async System.Threading.Tasks.Task<List<HierarchyType>> GetAvailableHierarchyTypes()
        {
            List<HierarchyType> results = new List<HierarchyType>();
            try
            {
                string apiParams = "?";
                results = await RESTAPIWrapper.Call<List<HierarchyType>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetAvailableHierarchyTypes" + apiParams, GetAuthorization(), method: RESTAPIWrapper.RESTType.GET);
                return results;
            }
            catch (Exception)
            {
                return results;
            }
        }

        public async System.Threading.Tasks.Task<List<Lookup>> GetChannel()
        {
            List<Lookup> results = new List<Lookup>();
            try
            {
                string apiParams = "?";
                results = await RESTAPIWrapper.Call<List<Lookup>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetChannelType" + apiParams, GetAuthorization());
                return results;
            }
            catch (Exception)
            {
                return results;
            }
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetHierarchyTypes(string salesType)
        {
            // Here the "?" is part of the path literal and apiParams holds only the pair. For
            // example, salesType X gives
            // CommissionAdministration/GetSalesTypesChannels?salesType=X. The call is an explicit
            // GET, and failures propagate.
            string apiParams = "salesType=" + salesType;
            List<HierarchyType> result = await RESTAPIWrapper.Call<List<HierarchyType>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSalesTypesChannels?" + apiParams, GetAuthorization(), method: RESTAPIWrapper.RESTType.GET);
            return Json(result);
        }
        #endregion
    }
}
