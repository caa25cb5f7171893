// Stand-in for Microsoft.Owin.Security.Cookies (package not served): the cookie authentication the admin web
// app's Startup sets up. The cookie holds the signed-in ClaimsIdentity and its issue/expiry times, protected
// with the app's data protector. On each request the cookie becomes the request's user (after the provider's
// OnValidateIdentity); when the response headers go out, a sign-in writes the cookie, a sign-out deletes it and
// a 401 becomes a redirect to LoginPath?ReturnUrl=... .
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        public string AuthenticationType { get; set; } = "Cookies";
        public string CookieName { get; set; } = ".AspNet.Cookies";
        public string CookiePath { get; set; } = "/";
        public TimeSpan ExpireTimeSpan { get; set; } = TimeSpan.FromDays(14);
        public bool SlidingExpiration { get; set; } = true;
        public PathString LoginPath { get; set; }
        public string ReturnUrlParameter { get; set; } = "ReturnUrl";
        public CookieAuthenticationProvider Provider { get; set; } = new CookieAuthenticationProvider();
    }

    public class CookieAuthenticationProvider
    {
        public Func<CookieValidateIdentityContext, Task> OnValidateIdentity { get; set; } = context => Task.FromResult(0);

        public virtual Task ValidateIdentity(CookieValidateIdentityContext context) => OnValidateIdentity(context);
    }

    public class CookieValidateIdentityContext
    {
        public CookieValidateIdentityContext(IOwinContext context, ClaimsIdentity identity, AuthenticationProperties properties, CookieAuthenticationOptions options)
        {
            OwinContext = context;
            Identity = identity;
            Properties = properties;
            Options = options;
        }

        public IOwinContext OwinContext { get; }
        public ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; }
        public CookieAuthenticationOptions Options { get; }

        public void ReplaceIdentity(System.Security.Principal.IIdentity identity) => Identity = new ClaimsIdentity(identity);

        public void RejectIdentity() => Identity = null;
    }

    public class CookieAuthenticationMiddleware : OwinMiddleware
    {
        private readonly CookieAuthenticationOptions _options;
        private readonly IDataProtector _protector;

        public CookieAuthenticationMiddleware(OwinMiddleware next, IDataProtector protector, CookieAuthenticationOptions options) : base(next)
        {
            _options = options;
            _protector = protector;
        }

        public override async Task Invoke(IOwinContext context)
        {
            var ticket = Unprotect(context.Request.Cookies[_options.CookieName]);
            if (ticket != null && ticket.Item2.ExpiresUtc > DateTimeOffset.UtcNow)
            {
                var validate = new CookieValidateIdentityContext(context, ticket.Item1, ticket.Item2, _options);
                await _options.Provider.ValidateIdentity(validate);
                if (validate.Identity != null)
                    context.Request.User = new ClaimsPrincipal(validate.Identity);
                else
                    context.Authentication.SignOut(_options.AuthenticationType);
            }

            context.Response.OnSendingHeaders(_ => ApplyResponse(context), null);
            await Next.Invoke(context);
        }

        private void ApplyResponse(IOwinContext context)
        {
            var authentication = context.Authentication;
            var grant = authentication.AuthenticationResponseGrant;
            var cookieOptions = new CookieOptions { Path = _options.CookiePath, HttpOnly = true, Secure = context.Request.IsSecure };
            if (grant != null && grant.Identity != null && grant.Identity.AuthenticationType == _options.AuthenticationType)
            {
                var properties = grant.Properties ?? new AuthenticationProperties();
                properties.IssuedUtc = DateTimeOffset.UtcNow;
                properties.ExpiresUtc = properties.IssuedUtc.Value.Add(_options.ExpireTimeSpan);
                if (properties.IsPersistent)
                    cookieOptions.Expires = properties.ExpiresUtc.Value.UtcDateTime;
                context.Response.Cookies.Append(_options.CookieName, Protect(grant.Identity, properties), cookieOptions);
            }
            else if (authentication.AuthenticationResponseRevoke is AuthenticationResponseRevoke revoke
                     && (revoke.AuthenticationTypes == null || revoke.AuthenticationTypes.Length == 0 || revoke.AuthenticationTypes.Contains(_options.AuthenticationType)))
            {
                context.Response.Cookies.Delete(_options.CookieName, cookieOptions);
            }

            if (context.Response.StatusCode == 401 && _options.LoginPath.HasValue)
            {
                var returnUrl = context.Request.PathBase + context.Request.Path + context.Request.QueryString;
                context.Response.StatusCode = 302;
                context.Response.Headers.Set("Location",
                    context.Request.PathBase + _options.LoginPath + "?" + _options.ReturnUrlParameter + "=" + Uri.EscapeDataString(returnUrl));
            }
        }

        private string Protect(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(identity.AuthenticationType ?? "");
                    writer.Write(properties.IssuedUtc.Value.UtcTicks);
                    writer.Write(properties.ExpiresUtc.Value.UtcTicks);
                    writer.Write(properties.IsPersistent);
                    var claims = identity.Claims.ToList();
                    writer.Write(claims.Count);
                    foreach (var claim in claims)
                    {
                        writer.Write(claim.Type);
                        writer.Write(claim.Value);
                    }
                }

                return Convert.ToBase64String(_protector.Protect(stream.ToArray())).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        private Tuple<ClaimsIdentity, AuthenticationProperties> Unprotect(string cookie)
        {
            if (string.IsNullOrEmpty(cookie))
                return null;
            try
            {
                var text = cookie.Replace('-', '+').Replace('_', '/');
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
                using (var reader = new BinaryReader(new MemoryStream(_protector.Unprotect(Convert.FromBase64String(text)))))
                {
                    var identity = new ClaimsIdentity(reader.ReadString(), ClaimTypes.Name, ClaimTypes.Role);
                    var properties = new AuthenticationProperties
                    {
                        IssuedUtc = new DateTimeOffset(reader.ReadInt64(), TimeSpan.Zero),
                        ExpiresUtc = new DateTimeOffset(reader.ReadInt64(), TimeSpan.Zero),
                        IsPersistent = reader.ReadBoolean()
                    };
                    for (var count = reader.ReadInt32(); count > 0; count--)
                        identity.AddClaim(new Claim(reader.ReadString(), reader.ReadString()));
                    return Tuple.Create(identity, properties);
                }
            }
            catch (Exception)
            {
                // A cookie this app did not write (or an old key) counts as no cookie.
                return null;
            }
        }
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            var protector = app.CreateDataProtector(typeof(CookieAuthenticationMiddleware).FullName, options.AuthenticationType, "v1");
            return app.Use(typeof(CookieAuthenticationMiddleware), protector, options);
        }
    }
}
