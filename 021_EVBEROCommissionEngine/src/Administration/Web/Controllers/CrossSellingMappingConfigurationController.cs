/*
 * Serves the cross-selling mapping page and the JSON endpoints it calls. Lookup data is serialized
 * with Newtonsoft.Json first and then passed to Json, so clients receive a JSON string holding
 * JSON text and must parse it a second time.
 */
using EVBERO.CommissionEngine.Administration.Web.Helper;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Common.DataContract.CommonViewModel;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    public class CrossSellingMappingConfigurationController : Controller
    {
        public ActionResult Index()
        {
            // GetRequesterClasses returns null, so the view receives the text null.
            ViewBag.Requester = JsonConvert.SerializeObject(GetRequesterClasses());
            return View();
        }

        public JsonResult GetActivatorSoldTo(int activatorId)
        {
            return Json(JsonConvert.SerializeObject(GetActivatorSoldToClasses(activatorId)));
        }

        public JsonResult SaveMapping(int activatorId, int[] soldTo)
        {
            return Json("Successfully Added");
        }

        public JsonResult GetMappingList()
        {
            return Json(JsonConvert.SerializeObject(null));
        }

        public JsonResult RemoveCrossSellingMapping(string activator)
        {
            return Json(true);
        }
        
        public JsonResult RemoveRetailerClassFromSoldTo(string activatorName, string retailerName)
        {
            return Json(true);
        }

        List<CrossSellingMappingViewModel> GetActivatorSoldToClasses(int activatorId)
        {
            // Returning null makes GetActivatorSoldTo answer with the serialized text null for any
            // activatorId.
            List<CrossSellingMappingViewModel> soldToList = null;
            return soldToList;
        }

        List<Lookup<int>> GetRequesterClasses()
        {
            List<Lookup<int>> requesterClasses = null;
            return requesterClasses;
        }
    }
}
