/*
 * Protects the Hangfire dashboard with HTTP Basic authentication against a fixed list of
 * credentials. Authorize decodes the Authorization header, splits it into user name and password,
 * and accepts the request if any HangfireUserCredentials entry validates the pair. Every other
 * path calls Challenge, which writes a 401 with a WWW-Authenticate header so the browser prompts
 * for credentials, and returns false. Each credential keeps only a SHA-1 hash of its password,
 * computed when Password is set.
 */
using Hangfire.Dashboard;
using System.Net.Http.Headers;
using System.Text;

namespace EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.Common
{
    public class DashboardAuthorization : IDashboardAuthorizationFilter
    {
        public IEnumerable<HangfireUserCredentials> Users { get; }

        public DashboardAuthorization(IEnumerable<HangfireUserCredentials> users)
        {
            Users = users;
        }
        public bool Authorize(DashboardContext dashboardContext)
        {
            var context = dashboardContext.GetHttpContext();
            string header = context.Request.Headers["Authorization"];

            if (!string.IsNullOrWhiteSpace(header))
            {
                AuthenticationHeaderValue authValues = AuthenticationHeaderValue.Parse(header);

                if ("Basic".Equals(authValues.Scheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Decodes the base64 "user:password" payload. Splitting with a limit of 2
                    // keeps any later colons in the password, so "ops:a:b" gives user "ops" and
                    // password "a:b".
                    string parameter = Encoding.UTF8.GetString(Convert.FromBase64String(authValues.Parameter));
                    var parts = parameter.Split(':', 2);

                    if (parts.Length > 1)
                    {
                        string username = parts[0];
                        string password = parts[1];

                        if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password))
                        {
                            // If any user matches, || short-circuits and Challenge is skipped. If
                            // none matches, Challenge runs and its false becomes the result.
                            return Users.Any(user => user.ValidateUser(username, password)) || Challenge(context);
                        }
                    }
                }
            }
            return Challenge(context); ;
        }

        private bool Challenge(HttpContext context)
        {
            context.Response.StatusCode = 401;
            context.Response.Headers.Append("WWW-Authenticate", "Basic realm=\"Hangfire Dashboard\"");
            context.Response.WriteAsync("Authentication is required.");
            return false;
        }
    }

    public class HangfireUserCredentials
    {
        public string Username { get; set; }

        /// <summary>
        /// Filled only through the write-only Password setter; ValidateUser compares a fresh hash
        /// against it.
        /// </summary>
        public byte[] PasswordSha1Hash { get; set; }

        public string Password
        {
            set
            {
                using (var sha1 = System.Security.Cryptography.SHA1.Create())
                {
                    PasswordSha1Hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
                }

            }
        }

        public bool ValidateUser(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username))
                throw new ArgumentNullException("login");

            if (string.IsNullOrWhiteSpace(password))
                throw new ArgumentNullException("password");

            // User names are compared ordinally and case-sensitively, before any hashing.
            if (username != Username)
                return false;

            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                var passwordSha1Hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(password));
                // StructuralEqualityComparer compares the two hash arrays element by element
                // rather than by reference.
                return System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(passwordSha1Hash, PasswordSha1Hash);
            }
        }
    }
}
