/*
 * Backs the cross-selling mapping screen: Index renders the view with the requester classes placed
 * in ViewBag.Requester as JSON text, and the remaining actions answer the page's AJAX calls with
 * JSON. The lookups go through the private helpers at the bottom, whose results are serialized
 * with Json.NET before being handed to the MVC Json result. The actions share no state, so they
 * may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using EVBERO.CommissionEngine.Administration.Web.Helper;
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Xml.XPath;
using Microsoft.AspNetCore.Http;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    public class CrossSellingMappingConfigurationController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Requester = JsonConvert.SerializeObject(GetRequesterClasses());
            return View();
        }

        /// <summary>
        /// The list is first turned into a JSON string and then wrapped by Json, so the response
        /// body is a JSON string literal, and the client must parse it a second time to get the
        /// array.
        /// </summary>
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

        private List<CommonViewModel.CrossSellingMappingViewModel> GetActivatorSoldToClasses(int activatorId)
        {
            List<CommonViewModel.CrossSellingMappingViewModel> lst = null;
            return lst;
        }
               
        private List<Lookup<int>> GetRequesterClasses()
        {
            List<Lookup<int>> lst = null;
            return lst;
        }

        
    }
}
