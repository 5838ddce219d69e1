/*
 * Serves the portal's Home page: the attributes on HomeController carry its page URL, navigation
 * and menu metadata, and Index returns the default view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.CommissionEngine.UI.Web.Security;
using EVBERO.CommissionEngine.BackendAPIs.DataContract.OT;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    [PortalPageUrl("Home")]
    [PortalPageNavigation(SectionName = "Modules", ModuleName = "Home", IsSubItem = false)]
    [MenuOptions(Root = "Module", Icon = "fa fa-table", Order = 100, Title = "Home")]

    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;

        public HomeController(ILogger<HomeController> logger)
        {
            _logger = logger;
        }

        public IActionResult Index()
        {
            // No model or view data is set here, and the view is found by the action name, Index,
            // under MVC's usual conventions.
            return View();
        }
    }
}
