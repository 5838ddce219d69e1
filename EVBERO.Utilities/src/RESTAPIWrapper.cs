/*
 * Sends one GET or POST request to a REST endpoint through a new HttpClient per call. The result
 * is either the JSON response body deserialized into a caller-chosen type, or the raw
 * HttpResponseMessage. Both methods set the base address and a three-minute timeout, may widen the
 * process-wide TLS settings, add an Authorization header and any extra headers, then send a JSON
 * body for POST or nothing for GET. The request path is Api followed by UrlParam, resolved against
 * BaseURL, and any failure is rethrown as a plain Exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace EVBERO.Utilities
{
    public class RESTAPIWrapper
    {
        /// <summary>
        /// Each alias shares the value of GET (1) or POST (2), so Get, HttpGet and GET compare
        /// equal; a value other than 1 or 2 matches neither branch in Call, so no request is sent.
        /// </summary>
        public enum RESTType
        {
            GET = 1,
            POST = 2,
            Get = GET,
            Post = POST,
            HttpGet = GET,
            HttpPost = POST,
        }

        public static async Task<T> Call<T>(string BaseURL, string Api, string AuthToken, string UrlParam, object Body, RESTType Type, System.Collections.Generic.Dictionary<string, string> HeaderParameters = null, string authTokenSchema = "Basic")
        {
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseURL ?? "");
                client.Timeout = new TimeSpan(0, 3, 0);
                // ServicePointManager.SecurityProtocol is process-wide, so this OR adds TLS 1.0,
                // 1.1 and 1.2 for every later connection in the process and never removes a
                // protocol; the check matches "https" anywhere in BaseURL.
                if (BaseURL.Contains("https")) System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;

                if (!string.IsNullOrEmpty(AuthToken))
                {
                    // authTokenSchema becomes the scheme, so the default sends "Basic
                    // <AuthToken>"; a null or empty token leaves the header off.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(authTokenSchema, AuthToken);
                }
                if (HeaderParameters != null && HeaderParameters.Count > 0)
                {
                    // Headers go on DefaultRequestHeaders, which rejects content headers such as
                    // Content-Type; that exception lands in the catch below.
                    foreach (var (key, value) in HeaderParameters)
                        client.DefaultRequestHeaders.Add(key, value);
                }
                HttpResponseMessage response = new HttpResponseMessage();

                if (Type == RESTType.POST)
                {
                    if (Body != null)
                    {
                        StringContent stringContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Body), System.Text.Encoding.UTF8, "application/json");
                        // The path is plain string concatenation, e.g. Api "orders" and UrlParam
                        // "/5" give "orders/5", which HttpClient then resolves against
                        // BaseAddress.
                        response = await client.PostAsync(Api + UrlParam, stringContent);
                    }
                    else
                    {
                        response = await client.PostAsync(Api + UrlParam, null);
                    }

                }
                if (Type == RESTType.GET)
                {
                    response = await client.GetAsync(Api + UrlParam);
                }

                // The body is read whatever the status code, so an error response is also handed
                // to the deserializer; a body that does not fit T makes JsonConvert throw.
                string responseString = await response.Content.ReadAsStringAsync();
                response.Dispose();

                T result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseString);
                return result;
            }
            catch (System.Exception ex)
            {
                // The original exception is not attached as InnerException; only its message and
                // stack trace survive, as text.
                throw new Exception($"Error While calling URL : {BaseURL} , API : {Api} , message : {ex.Message} , stackTrace : {ex.StackTrace}");

            }

        }
        /// <summary>
        /// Unlike Call&lt;T&gt;, the response is returned undisposed with its status unchecked, so
        /// the caller reads the content and disposes it.
        /// </summary>
        public static async Task<HttpResponseMessage> Call(string BaseURL, string Api, string BasicAuthToken, string UrlParam, object Body, RESTType Type, System.Collections.Generic.Dictionary<string, string> HeaderParameters = null, string authTokenSchema = "Basic")
        {
            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseURL ?? "");
                client.Timeout = new TimeSpan(0, 3, 0);
                if (BaseURL.Contains("https")) System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;

                if (!string.IsNullOrEmpty(BasicAuthToken))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(authTokenSchema, BasicAuthToken);
                }
                if (HeaderParameters != null && HeaderParameters.Count > 0)
                {
                    foreach (var (key, value) in HeaderParameters)
                        client.DefaultRequestHeaders.Add(key, value);
                }
                if (Type == RESTType.POST)
                {
                    if (Body != null)
                    {
                        StringContent stringContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Body), System.Text.Encoding.UTF8, "application/json");
                        response = await client.PostAsync(Api + UrlParam, stringContent);
                    }
                    else
                    {
                        response = await client.PostAsync(Api + UrlParam, null);
                    }

                }
                if (Type == RESTType.GET)
                {
                    response = await client.GetAsync(Api + UrlParam);
                }
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

    }
}
