// Stand-in (stubs/): the few members of the outside dealer-portal framework that the portal's RefreshController
// uses (its base DmsCustomController, its page/menu attributes, grid paging and the lookup callback).
// The framework is a host program that can't be had; this stand-in lets the controller run inside this
// site: DmsCustomController is this site's BaseController (menu, theme, layout), and a lookup filters, sorts and
// pages the rows of its type that the stand-in reads from its data file (setting DmsPortal:DataFile, relative to
// the content root: one JSON object with an array per lookup type, e.g. "MasterRequestView").
using EVBERO.CommissionEngine.UI.Web.Controllers;
using LP.BackendAPIs.Storage.DataContract.OT;
using LPWeb;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LP.BackendAPIs.Storage.DataContract.OT
{
    public enum LookupType
    {
        MasterRequestView
    }
}

namespace LPWeb
{
    /// <summary>jqGrid paging of a request (query keys page and rows).</summary>
    public class GridParameters
    {
        public int Page { get; set; } = 1;
        public int Rows { get; set; } = 20;
    }

    /// <summary>A lookup of the portal: the rows of one data source, filtered by the source itself.</summary>
    public class PortalLookup
    {
        /// <summary>Data sources by lookup type: each turns the rows of its type in the data file into its row objects
        /// and keeps those the filter asks for.</summary>
        public static readonly Dictionary<LookupType, Func<JsonArray, object, IEnumerable<object>>> Sources = new()
        {
            [LookupType.MasterRequestView] = MasterRequest.Filter
        };

        public LookupType Type { get; set; }
        /// <summary>The stand-in's data file.</summary>
        public string DataFile { get; set; }

        public IEnumerable<object> Rows(object filter)
        {
            var data = File.Exists(DataFile) ? JsonNode.Parse(File.ReadAllText(DataFile)) as JsonObject : null;
            return Sources.TryGetValue(Type, out var source) ? source(data?[Type.ToString()] as JsonArray ?? new JsonArray(), filter) : new List<object>();
        }
    }

    /// <summary>A master request of the refresh page.</summary>
    public class MasterRequest
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public DateTime RequestDate { get; set; }
        public bool IsSchedule { get; set; }
        public string RequestedBy { get; set; }

        /// <summary>The rows whose name holds the keyword (any case), requested within the dates (days, both ends
        /// included) and scheduled as isSchedule says.</summary>
        public static IEnumerable<object> Filter(JsonArray rows, object filter)
        {
            dynamic f = filter;
            string keyword = f.searchKeyword;
            DateTime? from = f.fromDate, to = f.toDate;
            bool isSchedule = f.isSchedule;
            return rows.Deserialize<List<MasterRequest>>().Where(r => (string.IsNullOrEmpty(keyword) || (r.Name ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase))
                && (from == null || r.RequestDate.Date >= from.Value.Date) && (to == null || r.RequestDate.Date <= to.Value.Date) && r.IsSchedule == isSchedule);
        }
    }

    /// <summary>Session helpers of the portal (imported by the controllers; no member is called).</summary>
    public static class SessionManager
    {
    }
}

namespace LPWeb.CommExportExtensions
{
    public static class LookupExtensions
    {
        /// <summary>Runs the lookup with the filter, sorts by the column and returns one jqGrid page.</summary>
        public static object Callback(this PortalLookup lookup, object filter, GridParameters paging, string sortColumn, bool ascending)
        {
            paging ??= new GridParameters();
            var rows = lookup.Rows(filter).ToList();
            if (!string.IsNullOrEmpty(sortColumn))
            {
                Func<object, object> key = r => r.GetType().GetProperty(sortColumn)?.GetValue(r);
                rows = (ascending ? rows.OrderBy(key) : rows.OrderByDescending(key)).ToList();
            }
            var size = Math.Max(paging.Rows, 1);
            return new
            {
                total = (int)Math.Ceiling(rows.Count / (double)size),
                page = paging.Page,
                records = rows.Count,
                rows = rows.Skip((Math.Max(paging.Page, 1) - 1) * size).Take(size).ToList()
            };
        }
    }
}

namespace LPWeb.DMS.Controllers
{
    /// <summary>Base of the portal's module controllers; here it is this site's BaseController.</summary>
    public abstract class DmsCustomController : BaseController
    {
        protected DmsCustomController() : base(null)
        {
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            Environment = context.HttpContext.RequestServices.GetRequiredService<IHostingEnvironment>();
            base.OnActionExecuting(context);
        }

        protected PortalLookup GetLookup(LookupType type)
        {
            var file = HttpContext.RequestServices.GetRequiredService<IConfiguration>()["DmsPortal:DataFile"] ?? "dmsportal-data.json";
            return new PortalLookup { Type = type, DataFile = Path.Combine(Environment.ContentRootPath, file) };
        }
    }
}

namespace EVBERO.CommissionEngine.UI.Web.Security
{
    /// <summary>The page's address in the portal.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PortalPageUrlAttribute : Attribute
    {
        public PortalPageUrlAttribute(string url) { Url = url; }
        public string Url { get; }
    }

    /// <summary>Where the page stands in the portal's navigation.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class PortalPageNavigationAttribute : Attribute
    {
        public string SectionName { get; set; }
        public string ModuleName { get; set; }
        public bool IsSubItem { get; set; }
        public bool HasParent { get; set; }
        public float Order { get; set; }
        public int ParentOrder { get; set; }
    }

    /// <summary>The page's menu entry in the portal.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class MenuOptionsAttribute : Attribute
    {
        public string Root { get; set; }
        public string Icon { get; set; }
        public int Order { get; set; }
        public string Title { get; set; }
    }

    /// <summary>The portal function (privilege) an action belongs to.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class PortalPageFunctionAttribute : Attribute
    {
        public string Name { get; set; }
        public string FunctionCode { get; set; }
        public bool IsFilter { get; set; }
        public bool SelfAssigned { get; set; }
        public bool IsGeneric { get; set; }
        public string BackendOperationName { get; set; }
        public bool IsProfileAuthorization { get; set; }
    }
}
