// Stand-in for the admin web's OpenID Connect sign-in (the identity provider is an outside sign-in
// service and is not rebuilt here). It takes the "OpenIdConnect" scheme: a challenge, or a request to
// /signin-oidc, signs in the user that the setting names (UserName) into the cookie scheme and
// redirects back; sign-out just redirects. Whether that user may use the pages is still decided by
// the host's own authorization (CustomAuthorizationFilter against UserAuthorization).
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SignInStandIn
{
    public class SignInStandInOptions : AuthenticationSchemeOptions
    {
        public string UserName { get; set; }
        public string SignInScheme { get; set; } = "Cookies";
        public PathString CallbackPath { get; set; } = "/signin-oidc";
    }

    public class SignInStandInHandler : AuthenticationHandler<SignInStandInOptions>, IAuthenticationRequestHandler, IAuthenticationSignOutHandler
    {
        public SignInStandInHandler(IOptionsMonitor<SignInStandInOptions> options, ILoggerFactory logger, UrlEncoder encoder) : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync() => Task.FromResult(AuthenticateResult.NoResult());

        protected override Task HandleChallengeAsync(AuthenticationProperties properties) => SignInUserAsync(properties?.RedirectUri ?? OriginalPathBase + OriginalPath + Request.QueryString);

        public async Task<bool> HandleRequestAsync()
        {
            if (Request.Path != Options.CallbackPath)
                return false;
            await SignInUserAsync("/");
            return true;
        }

        public Task SignOutAsync(AuthenticationProperties properties)
        {
            Response.Redirect(properties?.RedirectUri ?? "/");
            return Task.CompletedTask;
        }

        private async Task SignInUserAsync(string redirectUri)
        {
            if (string.IsNullOrEmpty(Options.UserName))
            {
                Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, Options.UserName), new Claim(ClaimTypes.Email, Options.UserName) }, Scheme.Name);
            await Context.SignInAsync(Options.SignInScheme, new ClaimsPrincipal(identity));
            Response.Redirect(redirectUri);
        }
    }

    public static class SignInStandInExtensions
    {
        public static AuthenticationBuilder AddSignInStandIn(this AuthenticationBuilder builder, string scheme, Action<SignInStandInOptions> configure)
            => builder.AddScheme<SignInStandInOptions, SignInStandInHandler>(scheme, configure);
    }
}
