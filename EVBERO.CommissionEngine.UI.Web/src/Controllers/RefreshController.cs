/*
 * Exposes the Refresh module, whose Index action returns the page view and whose MasterRequestList
 * action answers list requests with JSON. The list action packs the search keyword, an optional
 * date range and a schedule flag into an anonymous filter object. It hands that object, together
 * with the paging and sort settings, to the MasterRequestView lookup obtained through the
 * inherited GetLookup. Attributes on the class and its actions carry menu, navigation and function
 * metadata, including the backend operation name MD.Request.List.
 */
using LP.BackendAPIs.Storage.DataContract.OT;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.CommissionEngine.UI.Web.Security;
using LPWeb;
using LPWeb.CommExportExtensions;
using LPWeb.DMS.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using static LPWeb.SessionManager;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    [PortalPageUrl("Refresh")]
    [PortalPageNavigation(SectionName = "Modules", ModuleName = "Refresh", IsSubItem = false)]
    [MenuOptions(Root = "Module", Icon = "fa fa-table", Order = 100, Title = "Refresh")]
    public class RefreshController : DmsCustomController
    {
        [PortalPageNavigation(HasParent = true, IsSubItem = true, Order = 1, ParentOrder = 1)]
        [MenuOptions(Root = "Refresh", Icon = "fa fa-table", Order = 101, Title = "User Defined Refresh")]
        [PortalPageFunction(Name = "MD.Refresh.View", FunctionCode = "V-MD_Refresh", IsFilter = false, SelfAssigned = false, IsGeneric = false, BackendOperationName = "MD.Request.List", IsProfileAuthorization = false)]
        public IActionResult Index()
        {
            return View();
        }


        #region Master Request

        /// <summary>
        /// Names the same FunctionCode and BackendOperationName as the Index view function, so
        /// viewing and listing share one function code.
        /// </summary>
        [PortalPageFunction(Name = "MD.Refresh.List", FunctionCode = "V-MD_Refresh", BackendOperationName = "MD.Request.List", IsProfileAuthorization = false)]
        [MenuOptions(Root = "Refresh", Icon = "fa fa-id-card", Order = 102, Title = "Refresh")]

        [Route("Refresh/MasterRequestList")]
        public IActionResult MasterRequestList(GridParameters paging, string searchKeyword, DateTime? fromDate, DateTime? toDate, bool isSchedule = false, string sortColumn = null, bool ascending = true)
        {
            // With only paging supplied, the sort column stays null, ascending is true and
            // isSchedule is false; null fromDate or toDate values are passed on as null rather
            // than replaced.
            var result = GetLookup(LookupType.MasterRequestView).Callback(new
            {
                searchKeyword,
                fromDate,
                toDate,
                isSchedule
            }, paging, sortColumn, ascending);

            return new JsonResult(result);
        }

        #endregion

    }
}
