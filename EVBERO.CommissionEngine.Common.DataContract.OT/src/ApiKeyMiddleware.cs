/*
 * Rejects any request to the ASP.NET Core pipeline that lacks an api-key header, or whose header
 * value differs from the ApiKey configuration entry, with a 401 and a plain-text reason. Only a
 * matching request reaches the next middleware.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class ApiKeyMiddleware
    {
        private readonly RequestDelegate _next;
        private const string APIKEY = "api-key";
        public ApiKeyMiddleware(RequestDelegate next)
        {
            _next = next;
        }
        public async Task InvokeAsync(HttpContext context)
        {
            if (!context.Request.Headers.TryGetValue(APIKEY, out var extractedApiKey))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Api Key was not provided ");
                return;
            }
            // The expected key is read from configuration on every request; it is not cached in
            // the constructor.
            var appSettings = context.RequestServices.GetRequiredService<IConfiguration>();
            var apiKey = appSettings.GetValue<string>("ApiKey");

            // The comparison is ordinal and case-sensitive. A header sent twice casts to its
            // values joined by a comma, for example "k1,k2", so it fails against "k1".
            if (!apiKey.Equals((string)extractedApiKey))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Unauthorized client");
                return;
            }

            await _next(context);
        }
    }
}
