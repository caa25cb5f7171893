/*
 * OWIN startup, registered through the assembly attribute: Configuration adds cookie
 * authentication and then SignalR, and ConfigureAuth also exposes the app's data protection
 * provider through a static property.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Owin;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataProtection;
using SYRATO.SELLEZO.ServerApp_.Models;
using Microsoft.Owin.Security;
using SYRATO.SELLEZO.ServerApp_;

[assembly: OwinStartup(typeof(Startup))]
namespace SYRATO.SELLEZO.ServerApp_
{
    public class Startup
    {
        public void ConfigureAuth(IAppBuilder app)
        {
            Version version = typeof(MvcApplication).Assembly.GetName().Version;
            string appPath = VirtualPathUtility.ToAbsolute("~");

            // Each OWIN request context gets its user and sign-in managers from the MVC
            // DependencyResolver, so the container must be configured before requests arrive.
            app.CreatePerOwinContext(() => DependencyResolver.Current.GetService<ApplicationUserManager>());
            app.CreatePerOwinContext(() => DependencyResolver.Current.GetService<ApplicationSignInManager>());

            // Cookies last 30 days and the security stamp is rechecked every 2 hours, regenerating
            // the identity; the name carries the major and minor version, e.g. 3.2 gives
            // SYRATO.SELLEZO.Auth_3.2, so different versions do not share sign-ins, and CookiePath
            // limits the cookie to this application's virtual path.
            app.UseCookieAuthentication(
                new CookieAuthenticationOptions
                {
                    AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
                    ExpireTimeSpan = TimeSpan.FromDays(30),
                    LoginPath = new PathString("/Account/Login"),
                    Provider = new CookieAuthenticationProvider
                    {
                        OnValidateIdentity = SecurityStampValidator.OnValidateIdentity<ApplicationUserManager, ApplicationUser>(
                            validateInterval: TimeSpan.FromHours(2),
                            regenerateIdentity: (manager, user) => user.GenerateUserIdentityAsync(manager)
                        )
                    },
                    CookieName = $"SYRATO.SELLEZO.Auth_{version.Major}.{version.Minor}",
                    CookiePath = appPath
                }
            );

            DataProtectionProvider = app.GetDataProtectionProvider();
        }

        public static IDataProtectionProvider DataProtectionProvider { get; private set; }

        public void Configuration(IAppBuilder app)
        {
            // Authentication is added first so its middleware runs ahead of SignalR in the
            // pipeline.
            ConfigureAuth(app);
            app.MapSignalR();
        }
    }
}
