/*
 * Logs in to the Sales Point API and returns the session cookie that later calls send back. The
 * user, password, API key and base URL all come from environment variables, and each is checked
 * before any request is made. The login is a POST to the login endpoint, with the key in an
 * api-key header and the credentials as the body. Any failure, including those raised inside the
 * method, leaves as a new Exception whose message is a fixed prefix followed by the original
 * message.
 */
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Request;
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Response;
using EVBERO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class AuthApiIntigration
    {
        public static async Task<string> AuthAPI()
        {
            string SessionId = "";
            try
            {
                var loginUserVar = Environment.GetEnvironmentVariable("SalesPointApiUser");
                if (string.IsNullOrEmpty(loginUserVar))
                {
                    throw new Exception("SalesPointApiUser variable is not defind");
                }
                var loginPasswordVar = Environment.GetEnvironmentVariable("SalesPointApiPassword");
                if (string.IsNullOrEmpty(loginPasswordVar))
                {
                    throw new Exception("SalesPointApiPassword variable is not defind");
                }
                LoginIntegrationRequest bodyLogin = new LoginIntegrationRequest
                {
                    login = loginUserVar,
                    password = loginPasswordVar
                };

                var salesPointApiKey = Environment.GetEnvironmentVariable("SalesPointApiKey");
                if (string.IsNullOrEmpty(salesPointApiKey))
                {
                    throw new Exception("SalesPointApiKey variable is not defind");
                }

                Dictionary<string, string> headerParam = new Dictionary<string, string>{
                        { "api-key", salesPointApiKey}
                    };
                var salesPointUrl = Environment.GetEnvironmentVariable("SalesPointApiURL");
                if (string.IsNullOrEmpty(salesPointUrl))
                {
                    throw new Exception("SalesPointApiURL variable is not defind");
                }
                // Positional arguments follow the wrapper's order used across this project: base
                // URL, endpoint, token (null here), query (null), body, method, headers and scheme
                // name, which is Basic for this login.
                var resultAPI = await RESTAPIWrapper.Call(salesPointUrl, "login", null, null, bodyLogin, RESTAPIWrapper.RESTType.POST, headerParam, "Basic");

                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        // Takes the first Set-Cookie value that begins with session_id. For a
                        // header such as session_id=abc; Path=/ the split below keeps
                        // session_id=abc, which is the form NotificationIntegration sends back as
                        // its Cookie header.
                        var session_id = resultAPI.Headers.GetValues("Set-Cookie").FirstOrDefault(x => x.StartsWith("session_id"));
                        SessionId = session_id.Split(";")[0];
                        return SessionId;
                    }
                    else
                    {
                        // This throw sits inside the try, so the catch wraps it again. The caller
                        // then sees Error While Getting AuthAPI SessionId : Error While calling
                        // login API , status code : ... followed by the response body.
                        throw new Exception($"Error While calling login API , status code : {resultAPI.StatusCode} , Message : {resultAPI.Content.ReadAsStringAsync().Result} ");
                    }
                }
                // Reached only when the wrapper returns null; the empty string makes SendSMS skip
                // the notification and return false.
                return SessionId;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Getting AuthAPI SessionId : " + ex.Message);
            }
        }
    }
}
