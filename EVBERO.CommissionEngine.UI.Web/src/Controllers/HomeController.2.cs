/*
 * Serves the home page, sends the client to a posted URL through TransferResult, and returns a
 * fixed PDF from the web root.
 */
using EVBERO.CommissionEngine.UI.Web.Common;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    public class HomeController : BaseController
    {
        public HomeController(IHostingEnvironment environment) : base(environment)
        {
        }

        public ActionResult Index()
        {
            ViewBag.Message = "";
            return View();
        }

        [HttpPost]
        public ActionResult TempActionRedirection(string ActionUrl)
        {
            // The posted URL is passed on unchanged, and the client receives a redirect to it.
            return new TransferResult(ActionUrl);
        }

        public FileContentResult Download(string fileName)
        {
            // Always reads this one PDF, whatever fileName is; if the file is missing,
            // ReadAllBytes throws.
            string RegistrationGuidelinesFilePath = Path.Combine(Environment.WebRootPath, "Registration Guideline.pdf");
            var Extension = RegistrationGuidelinesFilePath.Split('.')[1];
            var FileBytes = System.IO.File.ReadAllBytes(RegistrationGuidelinesFilePath);
            // fileName only names the file in the header, and inline asks the browser to show the
            // file rather than save it.
            Response.Headers.Append("Content-Disposition", "inline; filename=" + fileName);
            return File(FileBytes, "application/pdf");
        }
    }
}
