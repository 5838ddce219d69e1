/*
 * Supplies shared behavior for the web controllers. After every action it clears model state and
 * turns messages collected with AddValidationError into either a 400 text response for AJAX calls
 * or the Error view. When RedirectToAction was called during an AJAX request, it replaces the
 * result with a 302 whose body is the target URL. It then fills ViewBag with the page title, theme
 * stylesheet path and menu HTML. The menu is rebuilt from Menu.xml under the web root on each
 * action, and the signed-in user is kept as JSON in session under DRMSSession.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.UI.Web.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// Export files are written to this folder by plain string concatenation, so a value
        /// supplied through the environment variable must end with a path separator, as the default
        /// does.
        /// </summary>
        public static readonly string ExportTempFolder = System.Environment.GetEnvironmentVariable("ExportTempFolder") ?? "C:\\CommissionEngine\\ExportTemp\\";

        public IHostingEnvironment Environment;
        public BaseController(IHostingEnvironment environment)
        {
            this.Environment = environment;
        }
        /// <summary>
        /// Filled during an action by AddValidationError and read once by RenderErrorMessages after
        /// the action; it stays null when no error was added.
        /// </summary>
        private List<string> ErrorMessages;
        private string Theme = "";

        /// <summary>
        /// Round-trips the user through session as JSON under the DRMSSession key. Each get
        /// deserializes a new object, so changes made to it are not stored until it is assigned
        /// back through the setter.
        /// </summary>
        public DRMSSession CurrentUser
        {
            get
            {
                string userFromSession = this.HttpContext.Session.GetString("DRMSSession");
                return JsonConvert.DeserializeObject<DRMSSession>(userFromSession);
            }
            set
            {
                var serializedObject = JsonConvert.SerializeObject(value);
                this.HttpContext.Session.SetString("DRMSSession", serializedObject);
            }
        }
        /// <summary>
        /// Set only by RedirectToAction for AJAX requests and consumed by Redirect in
        /// OnActionExecuted.
        /// </summary>
        private string redirectURL = null;
        /// <summary>
        /// Redirect runs after RenderErrorMessages, so when both an error and an AJAX redirect are
        /// pending, the 302 result overwrites the 400 or Error view result.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            this.ModelState.Clear();
            RenderErrorMessages(filterContext);
            Redirect(filterContext);
            ViewBag.PageTitle = GetPageTitle();
            SetThemeURL();
            ViewBag.MenuData = GetMenuHTML();

            base.OnActionExecuted(filterContext);
        }
        /// <summary>
        /// Stores a new session user carrying the current Theme value and freshly rendered menu
        /// HTML; only the user name is taken from the arguments.
        /// </summary>
        [NonAction]
        public void DoLogin(string UserName, string Password = null)
        {
            var user = new DRMSSession();
            user.UserName = UserName;
            user.Theme = Theme;
            user.UserMenu = GetMenuHTML();
            CurrentUser = user;
        }
        /// <summary>
        /// For requests sent with X-Requested-With set to XMLHttpRequest, no redirect result is
        /// produced and callers receive null. The target URL is kept in redirectURL, and
        /// OnActionExecuted later sends it as the body of a 302 so client script can navigate
        /// itself. Other requests get the normal redirect.
        /// </summary>
        public override RedirectToActionResult RedirectToAction(string actionName, string controllerName, object routeValues)
        {
            if (this.HttpContext.Request.Headers["X-Requested-With"] == "XMLHttpRequest")
            {
                this.Response.StatusCode = 302;
                redirectURL = this.Url.Action(actionName, controllerName, routeValues);
                return null;
            }

            return base.RedirectToAction(actionName, controllerName, routeValues);
        }
        [NonAction]
        public void SetThemeURL()
        {
            // The theme folder in the stylesheet path is fixed to LightBlue.
            ViewBag.ThemeURL = string.Format("~/css/Themes/{0}/jquery-ui-1.10.3.custom.css", "LightBlue");
        }
        /// <summary>
        /// Each message is followed by \n\r, so messages A and B become A\n\rB\n\r. AJAX callers
        /// get that text with status 400; other callers get the Error view with the text in
        /// TempData under Message.
        /// </summary>
        private void RenderErrorMessages(ActionExecutedContext filterContext)
        {
            if (ErrorMessages != null)
            {
                string Msg = "";
                foreach (string msg in ErrorMessages)
                {
                    Msg = Msg + msg + "\n\r";
                }
                if (this.HttpContext.Request.Headers["X-Requested-With"] == "XMLHttpRequest")
                {
                    this.Response.StatusCode = 400;
                    //Setting ExceptionHandled to true prevents ASP.NET MVC pipeline
                    //from going any further like issuing a 302
                    filterContext.ExceptionHandled = true;
                    filterContext.Result = new ContentResult { Content = Msg, StatusCode = 400 };
                }
                else
                {
                    TempData["Message"] = Msg;
                    filterContext.Result = new ViewResult
                    {
                        ViewName = "Error",
                        ViewData = this.ViewData,
                        TempData = this.TempData
                    };
                    filterContext.ExceptionHandled = true;
                }
            }
        }
        private void Redirect(ActionExecutedContext filterContext)
        {
            if (redirectURL != null)
            {
                this.Response.StatusCode = 302;
                //Setting ExceptionHandled to true prevents ASP.NET MVC pipeline
                //from going any further like issuing a 302
                filterContext.ExceptionHandled = true;
                filterContext.Result = new ContentResult { Content = redirectURL, StatusCode = 302 };
            }
        }
        private string GetPageTitle()
        {
            if (!this.HttpContext.Request.Headers["X-Requested-With"].Equals("XMLHttpRequest"))
            {
                var routeData = this.HttpContext.GetRouteData();
                string pageTitle = "";
                bool editMode = false;
                foreach (var key in routeData.Values.Keys)
                {
                    var value = routeData.Values[key].ToString();
                    if (key.Equals("Id", StringComparison.OrdinalIgnoreCase))
                        continue;
                    else if (!key.Equals("Action", StringComparison.OrdinalIgnoreCase) && !key.Equals("controller", StringComparison.OrdinalIgnoreCase))
                        pageTitle += value + "_";
                }
                pageTitle = routeData.Values["Controller"]?.ToString() + "_" + routeData.Values["Action"]?.ToString() + "_" + pageTitle;
                if (editMode)
                    pageTitle += ("Edit");
                else if (pageTitle.Length > 0)
                    pageTitle = pageTitle.Remove((pageTitle.Length - 1), 1);
                string partialPageTitle = null;
                return partialPageTitle == null ? "" : partialPageTitle;
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Messages accumulate in call order and are shown only after the action finishes, through
        /// OnActionExecuted.
        /// </summary>
        [NonAction]
        public void AddValidationError(string Message)
        {
            if (ErrorMessages == null)
                ErrorMessages = new List<string>();
            ErrorMessages.Add(Message);
        }
        /// <summary>
        /// Every menu element must carry ViewUrl and Local attributes; imageUrl is optional. Links
        /// are prefixed with the request PathBase, so PathBase /app and ViewUrl
        /// Commission/CommissionList give the href /app/Commission/CommissionList.
        /// </summary>
        private string GetMenuHTML()
        {
            string MenuPath = Path.Combine(Environment.WebRootPath, "Menu.xml");
            var MenuXML = XDocument.Load(MenuPath);
            List<XElement> Menu = MenuXML.Element("Menu").Elements().ToList();
            StringBuilder HTML = new StringBuilder();
            HTML.Append("<ul style='display:none' class='FirstUL'>");
            for (int i = 0; i < Menu.Count(); i++)
            {
                var Item = Menu[i];
                string Child = GetHtmlUL(Item);
                // A placeholder item whose ViewUrl is # is dropped when nothing renderable sits
                // beneath it.
                if (Item.Attribute("ViewUrl").Value == "#" && string.IsNullOrEmpty(Child))
                    continue;
                // FirstElement goes to the item at index 0 only; if that item was skipped, no
                // rendered item gets the class.
                HTML.AppendFormat("<li class='level1'><a class='level1Link {0}' href='{1}'>{2}{3}</a>{4}</li>", i == 0 ? "FirstElement" : "", this.Request.PathBase + "/" + Item.Attribute("ViewUrl").Value, Item.Attribute("imageUrl") == null ? " " : "<span class='MenuLinkImg'><img src='" + this.Request.PathBase + "/" + Item.Attribute("imageUrl").Value + "'/></span>", "<span class='MenuLinkText'>" + Item.Attribute("Local").Value + "</span>", Child);
            }
            HTML.Append("</ul>");
            return HTML.ToString();
        }
        /// <summary>
        /// Recursively renders the children of Parent, applying the same skip rule at every depth.
        /// It returns an empty string both for a leaf and when every child was skipped. It wraps
        /// its output in ul tags only when something was rendered, which is what makes a # parent
        /// with only empty # descendants vanish entirely.
        /// </summary>
        private string GetHtmlUL(XElement Parent)
        {
            if (Parent.Elements().Count() == 0)
                return "";
            List<XElement> Menu = Parent.Elements().ToList();
            StringBuilder HTML = new StringBuilder();
            for (int i = 0; i < Menu.Count(); i++)
            {
                var Item = Menu[i];
                string Child = GetHtmlUL(Item);
                if (Item.Attribute("ViewUrl").Value == "#" && string.IsNullOrEmpty(Child))
                    continue;
                HTML.AppendFormat("<li class='level1'><a href='{0}'>{1}{2}</a>{3}</li>", this.Request.PathBase + "/" + Item.Attribute("ViewUrl").Value, Item.Attribute("imageUrl") == null ? " " : "<img src='" + this.Request.PathBase + "/" + Item.Attribute("imageUrl").Value + "'/>", Item.Attribute("Local").Value, Child);
            }
            if (HTML.Length > 0)
            {
                HTML.Insert(0, "<ul>");
                HTML.Append("</ul>");
            }
            return HTML.ToString();
        }
        /// <summary>
        /// Unboxes each value as int, so an enum whose underlying type is not int throws
        /// InvalidCastException; Name is the member's identifier.
        /// </summary>
        [NonAction]
        public List<Lookup> GetIntEnumAsList(Type enumType)
        {
            var ListOfValues = new List<Lookup>();
            var EnuValues = Enum.GetValues(enumType);
            foreach (var value in EnuValues)
            {
                ListOfValues.Add(new Lookup() { Id = (int)value, Name = $"{value.ToString()}" });
            }
            return ListOfValues;
        }
    }
}
