/*
 * Plain holder for an HTTP response's status code, body, error text, success flag and status
 * description.
 */
using System.Net;

namespace EVBERO.Utilities
{
    public class RestSharpBaseResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsSuccessful { get; set; }

        public string StatusDescription { get; set; }
    }
}
