/*
 * Serves the cross-selling mapping page and the JSON endpoints it calls. Lookup data is serialized
 * with Newtonsoft.Json first and then passed to Json, so clients receive a JSON string holding
 * JSON text and must parse it a second time.
 */
using EVBERO.CommissionEngine.Administration.Web.Helper;
using EVBERO.CommissionEngine.Common.DataContract;
using static EVBERO.CommissionEngine.Common.DataContract.CommonViewModel;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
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
        /// <summary>
        /// All reads and writes go through the CrossSellingMappings repository of this unit of
        /// work; each mapping pairs one ActivatorClassId with one RetailerToClassId.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public CrossSellingMappingConfigurationController(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public ActionResult Index()
        {
            // GetRequesterClasses returns null, so the view receives the text null.
            ViewBag.Requester = JsonConvert.SerializeObject(GetRequesterClasses());
            return View();
        }

        /// <summary>
        /// Returns the stored mappings of one activator, built by GetActivatorSoldToClasses and
        /// ToViewModel; an activator with no mappings gives an empty list.
        /// </summary>
        public JsonResult GetActivatorSoldTo(int activatorId)
        {
            return Json(JsonConvert.SerializeObject(GetActivatorSoldToClasses(activatorId)));
        }

        /// <summary>
        /// Only adds mappings and never removes any. With activator 3 already mapped to class 5, a
        /// soldTo of [5, 7] adds only 7. A null soldTo adds nothing but still reports success.
        /// </summary>
        public async Task<JsonResult> SaveMapping(int activatorId, int[] soldTo)
        {
            var existing = await unitOfWork.CrossSellingMappings.ListAllAsync(x => x.ActivatorClassId == activatorId);
            foreach (int retailerToClassId in (soldTo ?? new int[0]).Where(id => !existing.Any(x => x.RetailerToClassId == id)))
                await unitOfWork.CrossSellingMappings.AddAsync(new Core.Domain.CrossSellingMapping { ActivatorClassId = activatorId, RetailerToClassId = retailerToClassId });
            return Json("Successfully Added");
        }

        public async Task<JsonResult> GetMappingList()
        {
            // Lists every mapping of every activator, with no filter.
            var mappings = await unitOfWork.CrossSellingMappings.ListAllAsync();
            return Json(JsonConvert.SerializeObject(mappings.Select(ToViewModel).ToList()));
        }

        public async Task<JsonResult> RemoveCrossSellingMapping(string activator)
        {
            // int.Parse throws if the text is not an integer, and nothing is deleted then.
            int activatorId = int.Parse(activator);
            // Deletes every mapping of the activator and returns true even when none existed.
            foreach (var mapping in await unitOfWork.CrossSellingMappings.ListAllAsync(x => x.ActivatorClassId == activatorId))
                await unitOfWork.CrossSellingMappings.DeleteAsync(mapping);
            return Json(true);
        }
        
        public async Task<JsonResult> RemoveRetailerClassFromSoldTo(string activatorName, string retailerName)
        {
            // Despite their names, both arguments must hold numeric class ids.
            int activatorId = int.Parse(activatorName), retailerToClassId = int.Parse(retailerName);
            // Only the one activator and retailer pair is deleted; the activator's other mappings
            // stay.
            foreach (var mapping in await unitOfWork.CrossSellingMappings.ListAllAsync(x => x.ActivatorClassId == activatorId && x.RetailerToClassId == retailerToClassId))
                await unitOfWork.CrossSellingMappings.DeleteAsync(mapping);
            return Json(true);
        }

        /// <summary>
        /// Copies RetailerToClassId into two fields and sets both included flags to true, since
        /// each stored mapping counts as included; ID is cast to int.
        /// </summary>
        static CrossSellingMappingViewModel ToViewModel(Core.Domain.CrossSellingMapping mapping)
        {
            return new CrossSellingMappingViewModel { Id = (int)mapping.ID, ActivatorClassIdField = mapping.ActivatorClassId, RetailerToClassId = mapping.RetailerToClassId, RetailerToClassIdField = mapping.RetailerToClassId, IsIncluded = true, IsIncludedField = true };
        }

        List<CrossSellingMappingViewModel> GetActivatorSoldToClasses(int activatorId)
        {
            // Waits on the async query through Result, so the request thread blocks until the
            // repository returns.
            List<CrossSellingMappingViewModel> soldToList = unitOfWork.CrossSellingMappings.ListAllAsync(x => x.ActivatorClassId == activatorId).Result.Select(ToViewModel).ToList();
            return soldToList;
        }

        List<Lookup<int>> GetRequesterClasses()
        {
            List<Lookup<int>> requesterClasses = null;
            return requesterClasses;
        }
    }
}
