// Stand-in for Microsoft.AspNet.Identity.Owin 2 (package not served): SignInManager, SignInStatus, per-request
// managers in the OWIN context (CreatePerOwinContext / GetUserManager), the security stamp validator and the
// data protector token provider, as the admin web app uses them.
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.AspNet.Identity.Owin
{
    public enum SignInStatus
    {
        Success,
        LockedOut,
        RequiresVerification,
        Failure
    }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public SignInManager(UserManager<TUser, TKey> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
            AuthenticationManager = authenticationManager ?? throw new ArgumentNullException(nameof(authenticationManager));
        }

        public string AuthenticationType { get; set; } = DefaultAuthenticationTypes.ApplicationCookie;
        public UserManager<TUser, TKey> UserManager { get; set; }
        public IAuthenticationManager AuthenticationManager { get; set; }

        public virtual Task<ClaimsIdentity> CreateUserIdentityAsync(TUser user) => UserManager.CreateIdentityAsync(user, AuthenticationType);

        public virtual async Task SignInAsync(TUser user, bool isPersistent, bool rememberBrowser)
        {
            var identity = await CreateUserIdentityAsync(user);
            AuthenticationManager.SignOut(DefaultAuthenticationTypes.ExternalCookie);
            AuthenticationManager.SignIn(new AuthenticationProperties { IsPersistent = isPersistent }, identity);
        }

        public virtual async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            var user = await UserManager.FindByNameAsync(userName);
            if (user == null)
                return SignInStatus.Failure;
            if (await UserManager.IsLockedOutAsync(user.Id))
                return SignInStatus.LockedOut;
            if (await UserManager.CheckPasswordAsync(user, password))
            {
                await UserManager.ResetAccessFailedCountAsync(user.Id);
                if (await UserManager.GetTwoFactorEnabledAsync(user.Id))
                    return SignInStatus.RequiresVerification;
                await SignInAsync(user, isPersistent, false);
                return SignInStatus.Success;
            }

            if (shouldLockout)
            {
                await UserManager.AccessFailedAsync(user.Id);
                if (await UserManager.IsLockedOutAsync(user.Id))
                    return SignInStatus.LockedOut;
            }

            return SignInStatus.Failure;
        }

        public void Dispose()
        {
        }
    }

    public class DataProtectorTokenProvider<TUser> : IUserTokenProvider<TUser, string> where TUser : class, IUser<string>
    {
        public DataProtectorTokenProvider(IDataProtector protector)
        {
            Protector = protector;
        }

        public IDataProtector Protector { get; }
        public TimeSpan TokenLifespan { get; set; } = TimeSpan.FromDays(1);
    }

    public static class SecurityStampValidator
    {
        /// <summary>
        /// Every validateInterval the user's security stamp is compared with the one in the cookie; a changed
        /// stamp or a vanished user rejects the cookie, otherwise the identity is made anew.
        /// </summary>
        public static Func<CookieValidateIdentityContext, Task> OnValidateIdentity<TManager, TUser>(TimeSpan validateInterval,
            Func<TManager, TUser, Task<ClaimsIdentity>> regenerateIdentity)
            where TManager : UserManager<TUser, string> where TUser : class, IUser<string>
        {
            return async context =>
            {
                var issued = context.Properties.IssuedUtc;
                if (issued.HasValue && DateTimeOffset.UtcNow - issued.Value <= validateInterval)
                    return;
                var manager = context.OwinContext.GetUserManager<TManager>();
                var userId = context.Identity.GetUserId();
                if (manager == null || userId == null)
                    return;
                var user = await manager.FindByIdAsync(userId);
                var stamp = context.Identity.FindFirst(ClaimTypesIdentity.SecurityStamp)?.Value;
                if (user != null && (!manager.SupportsUserSecurityStamp || stamp == await manager.GetSecurityStampAsync(userId)))
                {
                    var identity = await regenerateIdentity(manager, user);
                    context.OwinContext.Authentication.SignIn(context.Properties, identity);
                    context.ReplaceIdentity(identity);
                }
                else
                {
                    context.RejectIdentity();
                }
            };
        }
    }

    public static class OwinContextExtensions
    {
        internal const string KeyPrefix = "AspNet.Identity.Owin:";

        public static T Get<T>(this IOwinContext context) => context.Get<T>(KeyPrefix + typeof(T).AssemblyQualifiedName);

        public static TManager GetUserManager<TManager>(this IOwinContext context) => context.Get<TManager>();
    }
}

namespace Owin
{
    public static class AppBuilderExtensions
    {
        /// <summary>Each request gets its own instance from the callback, stored in the OWIN context.</summary>
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback) where T : class, IDisposable
        {
            return app.Use(new Func<Func<System.Collections.Generic.IDictionary<string, object>, Task>, Func<System.Collections.Generic.IDictionary<string, object>, Task>>(
                next => env =>
                {
                    env[OwinContextExtensions.KeyPrefix + typeof(T).AssemblyQualifiedName] = createCallback();
                    return next(env);
                }));
        }
    }
}
