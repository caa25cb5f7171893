/*
 * Configures ASP.NET Identity's user manager and hands password checks to a separate
 * authentication service over a named pipe, instead of comparing stored hashes. The constructor
 * sets the user, password and lockout rules. VerifyPasswordAsync builds one channel factory per
 * manager instance on first use and opens a new channel for each check. The container creates one
 * manager per web request.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.ServerApp_.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(IUserStore<ApplicationUser> store)
            : base(store)
        {
            var validator = new UserValidator<ApplicationUser>(this);
            // User names may contain any characters, and two users may not share an email address.
            validator.AllowOnlyAlphanumericUserNames = false;
            validator.RequireUniqueEmail = true;
            UserValidator = validator;
            
            // Configure validation logic for passwords
            PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6,
                RequireNonLetterOrDigit = true,
                RequireDigit = true,
                RequireLowercase = true,
                RequireUppercase = true,
            };

            // Configure user lock out defaults
            UserLockoutEnabledByDefault = true;
            DefaultAccountLockoutTimeSpan = System.TimeSpan.FromMinutes(5);
            // Five failed attempts lock an account for five minutes, but only for users whose
            // store reports lockout as enabled.
            MaxFailedAccessAttemptsBeforeLockout = 5;
            
            var provider = Startup.DataProtectionProvider;
            // When startup supplied no provider, no token provider is set, so token operations
            // such as password reset are unavailable.
            if (provider != null)
                UserTokenProvider =
                    new DataProtectorTokenProvider<ApplicationUser>(provider.Create("ASP.NET Identity"));
        }

        private ChannelFactory<IAuthentication> _authentificationChannelFactory;
        private ChannelFactory<IAuthentication> AuthSvcChannelFactory
        {
            get
            {
                return _authentificationChannelFactory ??
                       (_authentificationChannelFactory = ChannelFactoryBuilder.GetPipeFactory<IAuthentication>(
                           ServiceAddresses.AuthenticationServicePipeUri));
            }
            set => _authentificationChannelFactory = value;
        }

        protected override async Task<bool> VerifyPasswordAsync(IUserPasswordStore<ApplicationUser, string> store,
            ApplicationUser user,
            string password)
        {
            if (user == null || password == null)
            {
                return false;
            }

            // Sends the user's Id, which the store sets to the name used at sign-in, together with
            // the plain password. The stored PasswordHash is not consulted, and the call runs
            // synchronously.
            return await Task.FromResult(AuthSvcChannelFactory.CreateChannel()
                .Execute(x => x.VerifyPassword(user.Id, password)));
        }

        public override Task<bool> GetTwoFactorEnabledAsync(string userId)
        {
            // Two-factor authentication is reported off for every user, so sign-in never asks for
            // a second factor.
            return Task.FromResult(false);
        }
    }
}
