/*
 * Drives sign-in and sign-out for the admin web app through the OpenIdConnect handler. SignIn
 * issues a challenge that returns to Home/Index after login. SignOut ends both the Cookies and
 * OpenIdConnect sessions and comes back to SignedOut, which sends users who are still
 * authenticated home and otherwise renders its view.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using EVBERO.CommissionEngine.Administration.Web.Controllers;

namespace EVBERO.CommissionEngine.Administration.Web.OT.Controllers
{
    public class AccountController : Controller
    {
        [HttpGet, HttpPost]
        public IActionResult SignIn()
        {
            var redirectUrl = Url.Action(nameof(HomeController.Index), "Home");

            return Challenge(
                new AuthenticationProperties { RedirectUri = redirectUrl },
                "OpenIdConnect");
        }

        [HttpGet]
        public IActionResult SignOut()
        {

            // Passing the request scheme makes Url.Action build an absolute URL instead of a
            // relative path.
            var callbackUrl = Url.Action("SignedOut", "Account", values: null, protocol: Request.Scheme);

            return SignOut(
                new AuthenticationProperties { RedirectUri = callbackUrl },
                "Cookies",
                "OpenIdConnect");
        }

        [HttpGet]
        public IActionResult SignedOut()
        {
            if (HttpContext.User.Identity!.IsAuthenticated)
            {
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }

            return View();
        }

        [HttpGet]
        public IActionResult AccessDenied()
        {
            return View();
        }
    }
}
