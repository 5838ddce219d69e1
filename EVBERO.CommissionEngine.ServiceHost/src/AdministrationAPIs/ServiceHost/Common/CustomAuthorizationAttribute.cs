/*
 * Gates MVC actions on a per-user allow list read through the unit of work. The attribute wraps
 * CustomAuthorizationFilter in a TypeFilterAttribute, so the filter's constructor dependencies are
 * resolved from the DI container. On each request, OnAuthorization gets the signed-in identity's
 * name from GetCurrentUserEmail. It redirects anonymous requests to Account/SignOut, and redirects
 * to Account/AccessDenied when no matching UserAuthorization record exists or its IsAllow flag is
 * false. Leaving context.Result unset lets the action run.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;
using EVBERO.CommissionEngine.Administration.Web.OT.Controllers;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Domain.Data;
using System.Linq.Expressions;

namespace EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.Common
{
    public class CustomAuthorizationAttribute : TypeFilterAttribute
    {
        public CustomAuthorizationAttribute() : base(typeof(CustomAuthorizationFilter))
        {
        }
    }

    public class CustomAuthorizationFilter : IAuthorizationFilter
    {
        private readonly IConfiguration _configuration;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IUnitOfWork unityOfWork;
        public CustomAuthorizationFilter(IUnitOfWork unityOfWork, IConfiguration configuration, IHttpContextAccessor httpContextAccessor)
        {
            _configuration = configuration;
            _httpContextAccessor = httpContextAccessor;
            this.unityOfWork = unityOfWork;
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var userEmail = GetCurrentUserEmail();
            if (string.IsNullOrEmpty(userEmail))
            {
                //not email means not login
                context.Result = new RedirectToActionResult(nameof(AccountController.SignOut), "Account", null);
            }
            else
            {
                var userauth = unityOfWork.UserAuthorization.ListAllAsync(x => x.Email.ToLower() == userEmail.ToLower()).Result.FirstOrDefault();
                if (userauth != null)
                {
                    if (userauth.IsAllow == false)
                    {
                        context.Result = new RedirectToActionResult(nameof(AccountController.AccessDenied), "Account", null);
                    }
                }
                else
                {
                    context.Result = new RedirectToActionResult(nameof(AccountController.AccessDenied), "Account", null);
                }
            }
        }

        /// <summary>
        /// Returns the identity's Name, which the filter treats as the email, or null when the
        /// request is not authenticated.
        /// </summary>
        public string GetCurrentUserEmail()
        {
            if (_httpContextAccessor.HttpContext.User.Identity.IsAuthenticated)
            {
                var user = _httpContextAccessor.HttpContext.User.Identity.Name;
                return user;
            }
            return null;
        }

    }
}
