// Stand-in for Microsoft.AspNet.Identity.Core 2 (package not served): the store interfaces, UserManager,
// validators and claims identity the admin web app uses. The password check itself is the app's own
// (ApplicationUserManager.VerifyPasswordAsync asks the AuthenticationServer); nothing here hashes passwords.
// Also IdentityUser, which the app's ApplicationUser extends (namespace of Microsoft.AspNet.Identity.EntityFramework).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public interface IUser : IUser<string>
    {
    }

    public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task DeleteAsync(TUser user);
        Task<TUser> FindByIdAsync(TKey userId);
        Task<TUser> FindByNameAsync(string userName);
    }

    public interface IUserStore<TUser> : IUserStore<TUser, string> where TUser : class, IUser<string>
    {
    }

    public interface IUserPasswordStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetPasswordHashAsync(TUser user, string passwordHash);
        Task<string> GetPasswordHashAsync(TUser user);
        Task<bool> HasPasswordAsync(TUser user);
    }

    public interface IUserPasswordStore<TUser> : IUserPasswordStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
    {
    }

    public interface IUserLockoutStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task<DateTimeOffset> GetLockoutEndDateAsync(TUser user);
        Task SetLockoutEndDateAsync(TUser user, DateTimeOffset lockoutEnd);
        Task<int> IncrementAccessFailedCountAsync(TUser user);
        Task ResetAccessFailedCountAsync(TUser user);
        Task<int> GetAccessFailedCountAsync(TUser user);
        Task<bool> GetLockoutEnabledAsync(TUser user);
        Task SetLockoutEnabledAsync(TUser user, bool enabled);
    }

    public interface IUserSecurityStampStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetSecurityStampAsync(TUser user, string stamp);
        Task<string> GetSecurityStampAsync(TUser user);
    }

    public class IdentityMessage
    {
        public string Destination { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        Task SendAsync(IdentityMessage message);
    }

    public class IdentityResult
    {
        public IdentityResult(params string[] errors)
        {
            Errors = errors ?? new string[0];
            Succeeded = Errors.Count() == 0;
        }

        public bool Succeeded { get; }
        public IEnumerable<string> Errors { get; }
        public static IdentityResult Success { get; } = new IdentityResult();
        public static IdentityResult Failed(params string[] errors) => new IdentityResult(errors);
    }

    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public interface IUserTokenProvider<TUser, TKey> where TUser : class, IUser<TKey>
    {
    }

    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
        public const string ExternalCookie = "ExternalCookie";
    }

    public static class ClaimTypesIdentity
    {
        public const string SecurityStamp = "AspNet.Identity.SecurityStamp";
        public const string IdentityProvider = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }

        public Task<IdentityResult> ValidateAsync(string item)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item) || item.Length < RequiredLength)
                errors.Add($"Passwords must be at least {RequiredLength} characters.");
            if (RequireNonLetterOrDigit && item != null && item.All(char.IsLetterOrDigit))
                errors.Add("Passwords must have at least one non letter or digit character.");
            if (RequireDigit && item != null && !item.Any(char.IsDigit))
                errors.Add("Passwords must have at least one digit ('0'-'9').");
            if (RequireLowercase && item != null && !item.Any(char.IsLower))
                errors.Add("Passwords must have at least one lowercase ('a'-'z').");
            if (RequireUppercase && item != null && !item.Any(char.IsUpper))
                errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
            return Task.FromResult(errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray()));
        }
    }

    public class UserValidator<TUser, TKey> : IIdentityValidator<TUser> where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public UserValidator(UserManager<TUser, TKey> manager)
        {
            Manager = manager;
        }

        private UserManager<TUser, TKey> Manager { get; }
        public bool AllowOnlyAlphanumericUserNames { get; set; } = true;
        public bool RequireUniqueEmail { get; set; }

        public async Task<IdentityResult> ValidateAsync(TUser item)
        {
            if (string.IsNullOrWhiteSpace(item.UserName))
                return IdentityResult.Failed("Name cannot be null or empty.");
            if (AllowOnlyAlphanumericUserNames && !item.UserName.All(c => char.IsLetterOrDigit(c) || "@_.".IndexOf(c) >= 0))
                return IdentityResult.Failed($"User name {item.UserName} is invalid, can only contain letters or digits.");
            var other = await Manager.FindByNameAsync(item.UserName);
            return other != null && !other.Id.Equals(item.Id) ? IdentityResult.Failed($"Name {item.UserName} is already taken.") : IdentityResult.Success;
        }
    }

    public class UserValidator<TUser> : UserValidator<TUser, string> where TUser : class, IUser<string>
    {
        public UserValidator(UserManager<TUser, string> manager) : base(manager)
        {
        }
    }

    public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public UserManager(IUserStore<TUser, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
        }

        protected internal IUserStore<TUser, TKey> Store { get; set; }
        public IIdentityValidator<TUser> UserValidator { get; set; }
        public IIdentityValidator<string> PasswordValidator { get; set; }
        public bool UserLockoutEnabledByDefault { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; } = TimeSpan.Zero;
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public IUserTokenProvider<TUser, TKey> UserTokenProvider { get; set; }
        public IIdentityMessageService EmailService { get; set; }
        public IIdentityMessageService SmsService { get; set; }

        public virtual bool SupportsUserLockout => Store is IUserLockoutStore<TUser, TKey>;
        public virtual bool SupportsUserSecurityStamp => Store is IUserSecurityStampStore<TUser, TKey>;
        public virtual bool SupportsUserPassword => Store is IUserPasswordStore<TUser, TKey>;

        public virtual Task<TUser> FindByIdAsync(TKey userId) => Store.FindByIdAsync(userId);

        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));
            return Store.FindByNameAsync(userName);
        }

        public virtual async Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            var store = Store as IUserPasswordStore<TUser, TKey> ?? throw new NotSupportedException("Store does not implement IUserPasswordStore<TUser>.");
            return user != null && await VerifyPasswordAsync(store, user, password);
        }

        /// <summary>The real package compares the stored hash here; the web app overrides it.</summary>
        protected virtual Task<bool> VerifyPasswordAsync(IUserPasswordStore<TUser, TKey> store, TUser user, string password) =>
            throw new NotSupportedException("No password hasher in this stand-in.");

        public virtual Task<bool> GetTwoFactorEnabledAsync(TKey userId) => Task.FromResult(false);

        public virtual async Task<bool> IsLockedOutAsync(TKey userId)
        {
            if (!(Store is IUserLockoutStore<TUser, TKey> store))
                return false;
            var user = await FindByIdAsync(userId);
            if (user == null || !await store.GetLockoutEnabledAsync(user))
                return false;
            return await store.GetLockoutEndDateAsync(user) >= DateTimeOffset.UtcNow;
        }

        public virtual async Task<IdentityResult> AccessFailedAsync(TKey userId)
        {
            if (Store is IUserLockoutStore<TUser, TKey> store)
            {
                var user = await FindByIdAsync(userId);
                if (user != null && await store.GetLockoutEnabledAsync(user)
                    && await store.IncrementAccessFailedCountAsync(user) >= MaxFailedAccessAttemptsBeforeLockout)
                {
                    await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan));
                    await store.ResetAccessFailedCountAsync(user);
                }
            }

            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(TKey userId)
        {
            if (Store is IUserLockoutStore<TUser, TKey> store)
            {
                var user = await FindByIdAsync(userId);
                if (user != null && await store.GetAccessFailedCountAsync(user) != 0)
                    await store.ResetAccessFailedCountAsync(user);
            }

            return IdentityResult.Success;
        }

        public virtual async Task<string> GetSecurityStampAsync(TKey userId)
        {
            var store = Store as IUserSecurityStampStore<TUser, TKey> ?? throw new NotSupportedException("Store does not implement IUserSecurityStampStore<TUser>.");
            var user = await FindByIdAsync(userId) ?? throw new InvalidOperationException($"UserId not found: {userId}");
            return await store.GetSecurityStampAsync(user);
        }

        /// <summary>Name, id and (when the store has one) security stamp as claims of the given authentication type.</summary>
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(user.Id)));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            identity.AddClaim(new Claim(ClaimTypesIdentity.IdentityProvider, "ASP.NET Identity"));
            if (SupportsUserSecurityStamp)
                identity.AddClaim(new Claim(ClaimTypesIdentity.SecurityStamp, await ((IUserSecurityStampStore<TUser, TKey>)Store).GetSecurityStampAsync(user) ?? ""));
            return identity;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Store.Dispose();
        }
    }

    public class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string>
    {
        public UserManager(IUserStore<TUser> store) : base(store)
        {
        }
    }

    public static class IdentityExtensions
    {
        public static string GetUserId(this System.Security.Principal.IIdentity identity) =>
            (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;

        public static string GetUserName(this System.Security.Principal.IIdentity identity) =>
            (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.Name)?.Value ?? identity?.Name;
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser : IUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Email { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
        public virtual bool LockoutEnabled { get; set; }
        public virtual int AccessFailedCount { get; set; }
    }
}
