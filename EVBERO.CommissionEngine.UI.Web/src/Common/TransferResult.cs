/*
 * Redirects the client to a stored URL: the constructor keeps the target, and executing the result
 * issues a redirect response on the current HTTP context.
 */
using Microsoft.AspNetCore.Mvc;
namespace EVBERO.CommissionEngine.UI.Web.Common
{
    public class TransferResult : ActionResult
    {
        public string Url { get; private set; }

        public TransferResult(string url)
        {
            Url = url;
        }

        public override void ExecuteResult(ActionContext context)
        {
            context.HttpContext.Response.Redirect(Url);
        }
    }
}
