/*
 * Supplies ASP.NET Identity with user records read from the server service rather than a database.
 * Lookups by id and by name take the same path. They return a fixed built-in account, or else the
 * matching admin user from the server's user list, built as a fresh ApplicationUser each time. No
 * method saves anything back, so password, lockout and security-stamp answers come from that
 * in-memory object or from constants.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SYRATO.SELLEZO.ServerApp_.Models;
using Microsoft.AspNet.Identity;
using SYRATO.SELLEZO.OperationContracts_.Server;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class CustomUserStore : IUserStore<ApplicationUser>, IUserPasswordStore<ApplicationUser>,
        IUserLockoutStore<ApplicationUser, object>, IUserSecurityStampStore<ApplicationUser, string>
    {
        /// <summary>
        /// The container registers this server client as a singleton and injects it here.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        public CustomUserStore(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        #region IUserStore<ApplicationUser> Members

        /// <summary>
        /// Empty because the store holds no resources of its own; the singleton service client
        /// outlives this per-request store.
        /// </summary>
        public void Dispose()
        {
        }

        public async Task<ApplicationUser> FindByIdAsync(string userId)
        {
            // A null id yields no user rather than an exception.
            if (userId == null)
            {
                return await Task.FromResult((ApplicationUser) null);
            }

            // The comparison ignores case, so "SYRATO" and "syrato" both return this built-in
            // user without asking the server.
            if (userId.ToLower() == "syrato")
            {
                // Id keeps the caller's spelling, for example "syrato", while UserName is
                // "SYRATO".
                var result1 = new ApplicationUser
                {
                    Id = userId,
                    UserName = "SYRATO",
                    PasswordHash = "<DEFAULT_USER_PASSWORD_HASH>",
                    //SecurityStamp isn't null after a swith user
                    SecurityStamp = Guid.Empty.ToString()
                };

                return await Task.FromResult(result1);
            }

            // Only users flagged IsSellezoAdmin are returned, and the name must match exactly,
            // including case. All users are fetched from the server on every lookup.
            var userDto =
                _serverAppToServerSvc.GetUsers().FirstOrDefault(x => x.Username == userId && x.IsSellezoAdmin);

            if (userDto == null)
                return await Task.FromResult((ApplicationUser) null);

            // Id is the name the caller passed, so the user.Id later sent to the authentication
            // service is this user name. The DTO's Password field becomes PasswordHash.
            var result2 = new ApplicationUser
            {
                Id = userId,
                UserName = userDto.Username,
                PasswordHash = userDto.Password,
                //SecurityStamp isn't null after a swith user
                SecurityStamp = Guid.Empty.ToString()
            };
            return await Task.FromResult(result2);
        }

        public async Task<ApplicationUser> FindByNameAsync(string userName)
        {
            // Names and ids are interchangeable here, so a name lookup follows the same built-in
            // and admin rules.
            return await FindByIdAsync(userName);
        }

        public Task CreateAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        public Task DeleteAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IUserPasswordStore<ApplicationUser> Members

        public Task<string> GetPasswordHashAsync(ApplicationUser user)
        {
            // Returns whatever FindByIdAsync copied in. Sign-in checks passwords through the user
            // manager's authentication service, not against this value.
            return Task.FromResult(user.PasswordHash);
        }

        public Task<bool> HasPasswordAsync(ApplicationUser user)
        {
            return Task.FromResult(true);
        }

        public Task SetPasswordHashAsync(ApplicationUser user, string passwordHash)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IUserLockoutStore<ApplicationUser, object> Members

        public Task<bool> GetLockoutEnabledAsync(ApplicationUser user)
        {
            // Reporting lockout as disabled for every user keeps the manager's five-attempt
            // lockout from applying.
            return Task.FromResult(false);
        }

        public Task<int> GetAccessFailedCountAsync(ApplicationUser user)
        {
            // Failed attempts are not counted, so the count stays 0.
            return Task.FromResult(0);
        }

        public Task<DateTimeOffset> GetLockoutEndDateAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        public Task<int> IncrementAccessFailedCountAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        public Task ResetAccessFailedCountAsync(ApplicationUser user)
        {
            throw new NotImplementedException();
        }

        public Task SetLockoutEnabledAsync(ApplicationUser user, bool enabled)
        {
            throw new NotImplementedException();
        }

        public Task SetLockoutEndDateAsync(ApplicationUser user, DateTimeOffset lockoutEnd)
        {
            throw new NotImplementedException();
        }

        #endregion

        public Task<ApplicationUser> FindByIdAsync(object userId)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetSecurityStampAsync(ApplicationUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Returns the stamp on this instance, which starts as the empty-GUID string set by
            // FindByIdAsync.
            return Task.FromResult(user.SecurityStamp);
        }

        public Task SetSecurityStampAsync(ApplicationUser user, string stamp)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Changes only this in-memory object; the next FindByIdAsync builds a new user whose
            // stamp is the empty-GUID string again.
            user.SecurityStamp = stamp;
            return Task.FromResult(0);
        }
    }
}
