/*
 * Lets users list pending point-redemption requests and approve or reject a batch of them through
 * the commission backend's REST API. Every call goes through RESTAPIWrapper to the host named by
 * the BackendAPIs_ServiceHost_URL environment variable, with an api-key header built once in the
 * constructor. Approval and rejection both post to the same SubmitPointRedemption endpoint and
 * differ only in the IsApproved flag and the fields each sets. Each batch gets one boolean result
 * from the backend, which is copied onto every request ID in the reply.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.UI.Web.Common;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{

    public class RedeemController : BaseController
    {
		
        private readonly BackendAppSettings AppSettings;

        private string GetAuthorization()
        {
            var authToken = "";
            return authToken;
        }
        /// <summary>
        /// Holds the api-key header sent with every backend call; the constructor replaces this
        /// initial empty dictionary.
        /// </summary>
        Dictionary<string, string> _headerParams = new Dictionary<string, string>();
        public RedeemController(IHostingEnvironment environment, IOptions<BackendAppSettings> appSettings)
            : base(environment)
        {            
            AppSettings = appSettings.Value;
            _headerParams = GetHeaderParams();
        }

        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> GetPendingRequests()
        {
            // The host is read from the environment variable on every call rather than taken from
            // AppSettings.
            var PendingRequests = await RESTAPIWrapper.Call<List<RedeemRequest>>(
                System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
                "CommissionBackEnd/GetRequestedToRedeemPointsList", GetAuthorization(), "", null,
                RESTAPIWrapper.RESTType.GET,
                _headerParams, "Basic");
            
            return Json(PendingRequests);
        }

        [HttpPost]
        public async Task<JsonResult> ApproveRedemptionRequest([FromBody] ApproveRedemptionRequest request)
        {
            var isSuccess = false; 
            var req = new List<RedeemRequest>();
            // A null reqIDs throws here, while an empty one skips the backend call and returns an
            // empty array.
            foreach (var reqID in request.reqIDs)
            {
                // Product and ReferenceID are shared by every request in the batch.
                req.Add(new RedeemRequest
                {
                    ID = reqID,
                    IsApproved = true,
                    Product = request.product,
                    ReferenceID = request.refId
                }) ;
            }
            if (req.Count>0)
            {
                string apiParams = "?";                
                apiParams += "agent=T";
                // One call submits the whole batch; for example, three IDs become one POST of
                // three items with the query ?agent=T.
                var response = await RESTAPIWrapper.Call<bool>(
                    System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
                    "CommissionBackEnd/SubmitPointRedemption", GetAuthorization(), apiParams, req,
                    RESTAPIWrapper.RESTType.POST,
                    _headerParams, "Basic");
                isSuccess = response;
            }

            // The single backend result is repeated for every ID, so with IDs 4 and 7 and a false
            // result, both entries report isSuccess false.
            var resp = request.reqIDs.Select((d) => new { redeemRequestId = d , isSuccess }).ToList();
            return Json(resp);
        }

        [HttpPost]
        public async Task<JsonResult> RejectRedemptionRequest([FromBody] RejectRedemptionRequest request)
        {
            var isSuccess = false;
            var req = new List<RedeemRequest>();
            foreach (var reqID in request.reqIDs)
            {
                // Same as approval, but with IsApproved false and one reason applied to every
                // request.
                req.Add(new RedeemRequest
                {
                    ID = reqID,
                    IsApproved = false,
                    Reason = request.reason
                });
            }
            if (req.Count > 0)
            {
                string apiParams = "?";                
                apiParams += "agent=T";
                var response = await RESTAPIWrapper.Call<bool>(
                    System.Environment.GetEnvironmentVariable("BackendAPIs_ServiceHost_URL"),
                    "CommissionBackEnd/SubmitPointRedemption", GetAuthorization(), apiParams, req,
                    RESTAPIWrapper.RESTType.POST,
                    _headerParams, "Basic");
                isSuccess = response;
            }
            var resp = request.reqIDs.Select((d) => new { redeemRequestId = d, isSuccess }).ToList();
            return Json(resp);
        }

        private Dictionary<string, string> GetHeaderParams()
        {
            Dictionary<string, string> nvc = new Dictionary<string, string>();
            // If the ApiKey variable is unset, the header value is null.
            var ApiKeyValue = System.Environment.GetEnvironmentVariable("ApiKey");
            nvc.Add("api-key", ApiKeyValue);
            return nvc;
        }

    }
}
