/*
 * Rejects MVC requests whose api-key header does not equal the ApiKey environment variable.
 * Placing ClaimRequirementAttribute on a controller or action makes MVC, through
 * TypeFilterAttribute, create a ClaimRequirementFilter with the Claim built from the attribute's
 * two arguments. The filter's OnAuthorization runs before the action, and setting context.Result
 * there ends the request with that response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Net;
using System.Security.Claims;

namespace EVBERO.CommissionEngine;

public class ClaimRequirementAttribute : TypeFilterAttribute
{
    public ClaimRequirementAttribute(string claimType, string claimValue) : base(typeof(ClaimRequirementFilter))
    {
        Arguments = new object[] { new Claim(claimType, claimValue) };
    }
}

public class ClaimRequirementFilter : IAuthorizationFilter
{
    readonly Claim _claim;

    public ClaimRequirementFilter(Claim claim)
    {
        _claim = claim;
    }

    public void OnAuthorization(AuthorizationFilterContext context)
    {

        try
        {
            if (!context.HttpContext.Request.Headers.TryGetValue("api-key", out var apiKeyHeaderValues))
            {
                context.Result = new ContentResult { StatusCode = (int)HttpStatusCode.Unauthorized, Content = "API Key was not provided" };
            }
            else
            {
                // Only the first value counts when the header is repeated; the comparison below is
                // ordinal and case-sensitive.
                var providedApiKey = apiKeyHeaderValues.FirstOrDefault();
                
                var apiKey = Environment.GetEnvironmentVariable("ApiKey");

                if (providedApiKey != apiKey)
                {
                    context.Result = new ContentResult { StatusCode = (int)HttpStatusCode.Unauthorized, Content = "API Key was not valid" };

                }
                else
                {
                    // Everything is OK, perform the HTTP request
                }

            }


        }
        catch (Exception)
        {
            // Any exception during the check also ends in 401 instead of reaching the action.
            context.Result = new ContentResult { StatusCode = (int)HttpStatusCode.Unauthorized, Content = "API Key unauthorized" };
        }
    }
}
