using Newtonsoft.Json;
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVBERO.Utilities
{
    public class RESTClientWrapper
    {
        /// <summary>
        /// To define all the HTTP method types
        /// </summary>
        public enum Method { GET, POST, PUT, DELETE, HEAD, OPTIONS, PATCH, MERGE, COPY };

        private string _basicAuthToken = string.Empty;
        private string _baseURL = string.Empty;

        /// <summary>
        /// Instantiate class with no basicAuthToken
        /// </summary>
        /// <param name="baseURL"></param>
        public RESTClientWrapper(string baseURL)
        {
            _baseURL = baseURL.EndsWith("/") ? baseURL : baseURL + "/"; ;
        }

        /// <summary>
        /// Instantiate class with base url and basic authentication token
        /// </summary>
        /// <param name="baseURL"></param>
        /// <param name="basicAuthToken"></param>
        public RESTClientWrapper(string baseURL, string basicAuthToken)
        {
            _baseURL = baseURL.EndsWith("/") ? baseURL : baseURL + "/";
            _basicAuthToken = basicAuthToken;
        }

        /// <summary>
        /// To call an api with authentication specifically mentioned. It will return the type per TResult. It will not send an error.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<TResult> Call<TResult>(string api, Method method, object data = null)
        {
            // Create Rest Client
            using var client = GetClient(api);

            // Create Rest Request
            var request = GetRequest(method);

            if (data != null)
            {
                var settings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Utc };
                request.AddParameter("application/json", JsonConvert.SerializeObject(data, settings), RestSharp.ParameterType.RequestBody, true);
            }

            // execute the request
            var response = await client.ExecuteAsync<TResult>(request);

            return GetResponse(response);
        }

        /// <summary>
        /// To get client specifically mentioned
        /// </summary>
        /// <param name="api"></param>
        /// <returns></returns>
        private RestClient GetClient(string api)
        {
            var client = new RestClient(_baseURL + api);

            return client;
        }

        /// <summary>
        /// To get request specifically mentioned
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        private RestRequest GetRequest(Method method)
        {
            var request = new RestRequest(string.Empty, (RestSharp.Method)method);

            if (!string.IsNullOrWhiteSpace(_basicAuthToken))
            {
                request.AddHeader("Authorization", "Basic " + _basicAuthToken);
            }

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "application/json");

            return request;
        }

        /// <summary>
        /// Gets the response from the rest call
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="response"></param>
        /// <returns></returns>
        public static dynamic GetResponse<TResult>(RestResponse<TResult> response)
        {
            if (typeof(TResult).ToString() != typeof(RestSharpBaseResponse).ToString())
                return response.Data;
            else
                return new RestSharpBaseResponse()
                {
                    Content = response.Content,
                    ErrorMessage = response.ErrorMessage,
                    IsSuccessful = response.IsSuccessful,
                    StatusCode = response.StatusCode,
                    StatusDescription = response.StatusDescription
                };
        }

        /// <summary>
        /// Gets the response from the rest call
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="response"></param>
        /// <returns></returns>
        public static dynamic GetResponse<TResult>(RestResponse response)
        {
            return new RestSharpBaseResponse()
            {
                Content = response.Content,
                ErrorMessage = response.ErrorMessage,
                IsSuccessful = response.IsSuccessful,
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription
            };
        }

        /// <summary>
        /// Gets the response from the rest call with correct status code
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="response"></param>
        /// <returns></returns>
        public static dynamic GetResponse<TResult>(RestResponse<TResult> response, out bool isSuccessStatusCode)
        {
            isSuccessStatusCode = response.IsSuccessful;
            if (typeof(TResult).ToString() != typeof(RestSharpBaseResponse).ToString())
                return response.Data;
            else
                return new RestSharpBaseResponse()
                {
                    Content = response.Content,
                    ErrorMessage = response.ErrorMessage,
                    IsSuccessful = response.IsSuccessful,
                    StatusCode = response.StatusCode,
                    StatusDescription = response.StatusDescription
                };
        }

        /// <summary>
        /// For backward compatibility. To call an api with authentication specifically mentioned. It will return the type per TResult. It will not return a status.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <param name="method"></param>
        /// <param name="basicAuthToken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static TResult Call<TResult>(string api, string baseURL, Method method, string basicAuthToken = "", object data = null)
        {
            return Call<TResult>(api, baseURL, method, "Basic", basicAuthToken, data).GetAwaiter().GetResult();
        }

        /// <summary>
        /// For backward compatibility. To call an api with authentication specifically mentioned. It will return the type per TResult. It will not return a status.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <param name="method"></param>
        /// <param name="basicAuthToken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static TResult Call<TResult>(string api, string baseURL, Method method, CancellationToken cancellationToken, string basicAuthToken = "", object data = null)
        {
            return Call<TResult>(api, baseURL, method, "Basic", basicAuthToken, cancellationToken, data).GetAwaiter().GetResult();
        }

        /// <summary>
        /// To call an api with authentication specifically mentioned. It will return the type per TResult. It will not send an error.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <param name="method"></param>
        /// <param name="authScheme"></param>
        /// <param name="basicAuthToken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static async Task<TResult> Call<TResult>(string api, string baseURL, Method method, string authScheme, string basicAuthToken, object data = null)
        {
            // Create Rest Client
            using var client = GetClient(api, baseURL);

            // Create Rest Request
            var request = GetRequest(method, authScheme, basicAuthToken);

            if (data != null)
            {
                var settings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Utc };
                request.AddParameter("application/json", JsonConvert.SerializeObject(data, settings), RestSharp.ParameterType.RequestBody, true);
            }

            // execute the request
            var response = await client.ExecuteAsync<TResult>(request);

            return GetResponse<TResult>(response);
        }

        /// <summary>
        /// To call an api with authentication specifically mentioned. It will return the type per TResult. It will not send an error.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <param name="method"></param>
        /// <param name="authScheme"></param>
        /// <param name="basicAuthToken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static async Task<TResult> Call<TResult>(string api, string baseURL, Method method, string authScheme, string basicAuthToken, CancellationToken cancellationToken, object data = null)
        {
            // Create Rest Client
            using var client = GetClient(api, baseURL);

            // Create Rest Request
            var request = GetRequest(method, authScheme, basicAuthToken);

            if (data != null)
            {
                var settings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Utc };
                request.AddParameter("application/json", JsonConvert.SerializeObject(data, settings), RestSharp.ParameterType.RequestBody, true);
            }

            // execute the request
            var result = await client.ExecuteAsync<TResult>(request, cancellationToken);

            return GetResponse<TResult>(result);
        }

        /// <summary>
        /// To call an api with authentication specifically mentioned. It will NOT return any TResult type. It WILL send an error.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="method"></param>
        /// <param name="basicAuthToken"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static void Call(string api, string baseURL, Method method, string basicAuthToken = "", object data = null)
        {
            Call(api, baseURL, method, "Basic", basicAuthToken, data);
        }

        /// <summary>
        /// To call an api with authentication specifically mentioned. It will NOT return any TResult type. It WILL send an error.
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <param name="method"></param>
        /// <param name="authScheme"></param>
        /// <param name="authToken"></param>
        /// <param name="data"></param>
        public static void Call(string api, string baseURL, Method method, string authScheme, string authToken, object data = null)
        {
            using var client = GetClient(api, baseURL);
            var request = GetRequest(method, authScheme, authToken);

            if (data != null)
            {
                var settings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Utc };
                request.AddParameter("application/json", JsonConvert.SerializeObject(data, settings), RestSharp.ParameterType.RequestBody, true);
            }

            var response = client.ExecuteAsync(request).GetAwaiter().GetResult();
            if (response.ErrorException != null)
                throw response.ErrorException;
        }

        /// <summary>
        /// To get client specifically mentioned
        /// </summary>
        /// <param name="api"></param>
        /// <param name="baseURL"></param>
        /// <returns></returns>
        private static RestClient GetClient(string api, string baseURL)
        {
            var client = new RestClient(baseURL + api);

            return client;
        }

        /// <summary>
        /// To get request specifically mentioned
        /// </summary>
        /// <param name="method"></param>
        /// <param name="authScheme"></param>
        /// <param name="basicAuthToken"></param>
        /// <returns></returns>
        private static RestRequest GetRequest(Method method, string authScheme, string basicAuthToken = "")
        {
            var request = new RestRequest(string.Empty, (RestSharp.Method)method);

            if (!string.IsNullOrWhiteSpace(basicAuthToken))
            {
                request.AddHeader("Authorization", authScheme + " " + basicAuthToken);
            }

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "application/json");

            return request;
        }

        /// <summary>
        /// Gets the response from the rest call
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static object GetResponse(object response)
        {
            if (typeof(object) != typeof(RestSharpBaseResponse))
                return response;
            else
            {
                var _response = (RestResponse)response;
                return new RestSharpBaseResponse()
                {
                    Content = _response.Content,
                    ErrorMessage = _response.ErrorMessage,
                    IsSuccessful = _response.IsSuccessful,
                    StatusCode = _response.StatusCode,
                    StatusDescription = _response.StatusDescription
                };
            }
        }

    }
}
