/*
 * Serves the IAuthentication operations by reading users, roles and resource names through query
 * objects and writing password changes through a command. It also turns user records into
 * SyratoUser objects carrying licensed products, a mapped language and permissions. Password
 * checks accept both BCrypt hashes and hex SHA-256 hashes, and verifying a SHA-256 user goes
 * through ChangePassword, which writes the password again via UpdateUserPasswordCommand. Default
 * permissions come from the PCS client and are cached for twelve hours in fields shared by all
 * callers. Several lookups are not supported and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using BCrypt.Net;
using Common.Logging;
using SYRATO.AuthenticationClientShared_.DataContracts;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.AuthenticationClientSharedContracts_.DataContracts;
using SYRATO.LicensingContracts_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Group = SYRATO.AuthenticationClientShared_.DataContracts.Group;
using JpsResourceKey = SYRATO.AuthenticationClientShared_.DataContracts.JpsResourceKey;
using Language = SYRATO.AuthenticationClientShared_.DataContracts.Language;
using OsaSellezoDto = SYRATO.AuthenticationClientSharedContracts_.DataContracts.OsaSellezoDto;

namespace SYRATO.AuthenticationServer_
{
    /// <summary>
    /// One service instance handles every call and calls may run in parallel, so the permission
    /// cache fields below are shared across requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class AuthenticationService : IAuthentication
    {
        private readonly ILicenseService _licenseService;
        private readonly IQueryProcessor _queryProcessor;
        private readonly ICommandProcessor _commandProcessor;
        private readonly IPCSv2Client _pcsV2;
        private readonly ILog _log;
        private readonly ILanguageManager _languageManager;
        private readonly IEvsaNex _evsaNex;
        /// <summary>
        /// Cached permission catalogue from the PCS client; null until the first successful
        /// GetPermissions fetch.
        /// </summary>
        private IEnumerable<Permission> _permissions;
        /// <summary>
        /// Guards only the paired write of _permissions and _lastApplicationsPermissionsUpdate;
        /// reads happen outside it.
        /// </summary>
        private readonly object _permissionsLock = new object();
        /// <summary>
        /// Starting at MinValue makes the first GetPermissions call fetch, because the elapsed time
        /// then far exceeds twelve hours.
        /// </summary>
        private DateTime _lastApplicationsPermissionsUpdate = DateTime.MinValue;
        /// <summary>
        /// Matches the BCrypt string layout: $2a$, $2y$ or $2b$, a two-digit cost, a $, then 53
        /// characters of salt and hash; any other stored value is treated as a SHA-256 hex hash.
        /// </summary>
        private readonly Regex _isBcryptHashRegex = new Regex("^\\$2[ayb]\\$[0-9]{2}\\$[A-Za-z0-9\\./]{53}$");

        public AuthenticationService(IQueryProcessor queryProcessor, IPCSv2Client pcsV2, ICommandProcessor commandProcessor, ILanguageManager languageManager,
            ILicenseService licenseService, IEvsaNex evsaNex)
        {
            _queryProcessor = queryProcessor;
            _pcsV2 = pcsV2;
            _commandProcessor = commandProcessor;
            _languageManager = languageManager;
            _log = LogManager.GetLogger<AuthenticationService>();
            _licenseService = licenseService;
            _evsaNex = evsaNex;
        }

        public SyratoUser GetUserById(string username)
        {
            var userDto = _queryProcessor.Process(new UserByUsernameQuery(username));
            // An unknown username yields null instead of an exception.
            return userDto == null ? null : CreateSyratoUser(userDto);
        }

        public SyratoUser GetUserByPin(int pin)
        {
            throw new NotSupportedException();
        }

        public SyratoUser GetUserByStuartKey(string stuartKey)
        {
            throw new NotSupportedException();
        }

        public bool HasActiveLicense(int licenseId)
        {
            var productLicenseInfos = _licenseService.GetLicenseInfos().ToArray();
            if (!productLicenseInfos.Any()) return false;
            // Both bounds are inclusive, so a license whose end equals the current moment still
            // counts; DateTime.Now is read again for each comparison.
            return productLicenseInfos.Any(x => x.ProductId == licenseId && x.TimeRangeStart <= DateTime.Now && x.TimeRangeEnd >= DateTime.Now);
        }

        public SyratoUser GetUserByTcsUserId(Guid tcsUserId)
        {
            var user = _queryProcessor.Process(new UserByTcsUserIdQuery(tcsUserId));
            return user == null ? null : CreateSyratoUser(user);
        }

        public IEnumerable<Role> GetRoles()
        {
            // Select is deferred, so the Role projection runs only when the caller enumerates the
            // result.
            return _queryProcessor.Process(new RolesQuery()).Select(x => new Role
            {
                Name = x.Name,
                Id = x.Id
            });
        }

        public OsaSellezoDto GetOsaSellezoIds()
        {
            var osaId = _evsaNex.OsaId;
            var sellezoId = _evsaNex.SellezoId;

            return new OsaSellezoDto(osaId, sellezoId);
        }

        public IEnumerable<SyratoUser> GetUsers()
        {
            // ToList builds every SyratoUser at once, and each build calls the license service and
            // language manager, plus the permission cache if the user has roles.
            return _queryProcessor.Process(new UsersQuery()).Select(CreateSyratoUser).ToList();
        }

        public IEnumerable<Group> GetGroups()
        {
            // Groups are not kept by this service; an empty list is always returned.
            return new List<Group>();
        }

        public Group GetGroupById(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // Any exception from the query, the hash check or the command is logged as a warning
            // and reported as false.
            try
            {
                var user = _queryProcessor.Process(new UserByUsernameQuery(username));
                if (user == null)
                {
                    return false;
                }

                // The stored hash format picks the check: BCrypt strings go to BCrypt.Verify, and
                // any other value is compared with a fresh SHA-256 hex hash of oldPassword.
                if (_isBcryptHashRegex.IsMatch(user.Password))
                {
                    if (!IsOldBCryptPasswordCorrect(oldPassword, user))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!IsOldSha256HashPasswordCorrect(oldPassword, user))
                    {
                        return false;
                    }
                }

                // Reached only after the old password matched; newPassword is handed to the
                // command unchanged.
                _commandProcessor.Process(new UpdateUserPasswordCommand(user.Id, newPassword));
                return true;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m(ex.Message), ex);
                return false;
            }
        }

        private bool IsOldBCryptPasswordCorrect(string oldPassword, UserDto user)
        {
            // BCrypt.Verify reads the salt and cost from the stored hash itself, so no separate
            // salt is needed.
            var correct = BCrypt.Net.BCrypt.Verify(oldPassword, user.Password);
            return correct;
        }

        private bool IsOldSha256HashPasswordCorrect(string oldPassword, UserDto user)
        {
            // The comparison ignores case, so upper- or lowercase hex in the store both match; an
            // empty or whitespace oldPassword hashes to an empty string, which matches only an
            // empty stored value.
            var correct = CreateSha256Hash(oldPassword).Equals(user.Password, StringComparison.OrdinalIgnoreCase);
            return correct;
        }

        public bool VerifyPassword(string username, string password)
        {
            try
            {
                // The names VCS and SYRATO, in any letter case, skip the user store and are
                // checked against a fixed BCrypt hash held in code.
                if (IsSpecialUser(username))
                {
                    return BCrypt.Net.BCrypt.Verify(password, "<SPECIAL_USER_PASSWORD_HASH>");
                }

                var user = _queryProcessor.Process(new UserByUsernameQuery(username));
                if (user == null)
                {
                    return false;
                }

                // A non-BCrypt stored hash is passed to ChangePassword with the same value as old
                // and new password. That call checks the SHA-256 hash and, on a match, writes the
                // password again through UpdateUserPasswordCommand, and its result becomes the
                // verification result.
                if (!_isBcryptHashRegex.IsMatch(user.Password))
                {
                    return ChangePassword(username, password, password);
                }

                var correct = BCrypt.Net.BCrypt.Verify(password, user.Password);
                return correct;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m(ex.Message), ex);
                return false;
            }
        }

        public IEnumerable<Language> GetActiveLanguages()
        {
            return _languageManager.GetActiveLanguages().Select(MapLanguage).ToArray();
        }

        public IEnumerable<JpsResourceInfo> GetJpsResourceInfosByJpsResourceKeys(IEnumerable<JpsResourceKey> jpsResourceKeys)
        {
            return GetUserNamesByResourceKeys(jpsResourceKeys);
        }

        public IEnumerable<RmaResourceInfo> GetRmaResourceInfosByRmaResourceIds(IEnumerable<Guid> rmaResourceIds)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Passes the keys unchanged to the query and returns its result as is.
        /// </summary>
        private IEnumerable<JpsResourceInfo> GetUserNamesByResourceKeys(IEnumerable<JpsResourceKey> jpsResourceKeys)
        {
            var result = _queryProcessor.Process(new UserNamesByResourceKeysQuery(jpsResourceKeys));
            return result;
        }


        private bool IsSpecialUser(string username)
        {
            // A null username throws here; inside VerifyPassword that exception is caught and
            // logged, and the call returns false.
            return username.Equals("VCS", StringComparison.OrdinalIgnoreCase)
                   || username.Equals("SYRATO", StringComparison.OrdinalIgnoreCase);
        }


        internal string CreateSha256Hash(string password)
        {
            // Null, empty or whitespace input yields an empty string instead of a hash.
            if (string.IsNullOrWhiteSpace(password))
                return string.Empty;

            var sha256 = new SHA256Managed();
            // Encoding.Unicode hashes the UTF-16 little-endian bytes, so the same text hashed as
            // UTF-8 would give a different value.
            var hash = sha256.ComputeHash(Encoding.Unicode.GetBytes(password));
            var sb = new StringBuilder();
            foreach (var hashBit in hash)
            {
                // x2 writes each byte as two lowercase hex digits, giving 64 characters for the
                // 32-byte digest; for example, byte 10 becomes 0a.
                sb.AppendFormat("{0:x2}", hashBit);
            }

            return sb.ToString();
        }

        internal SyratoUser CreateSyratoUser(UserDto user)
        {
            var licensedProductIds = _licenseService.GetLicensedProducts(user.Id);
            // Keying by permission Id makes ToDictionary throw ArgumentException if the user
            // record lists the same Id twice.
            var permissions = user.Permissions.Select(p => new SyratoUserPermission { Id = p.Id, IsGranted = p.IsGranted })
                .ToDictionary(p => p.Id, p => p);

            var availableLanguages = _languageManager.GetActiveLanguages();
            // Falls back to the active language with shortcut de when the user's language is unset
            // or not active.
            var language = availableLanguages.FirstOrDefault(x => x.Shortcut == user.UserLanguage) ??
                           availableLanguages.FirstOrDefault(x => x.Shortcut == "de");
            var mappedLanguage = MapLanguage(language);

            // Catalogue defaults are merged only for users with at least one role; users without
            // roles keep just their explicit permissions.
            if (user.Roles.Any())
            {
                AddMissingDefaultPermissions(permissions);
            }

            JpsResourceKey jpsResourceKey = null;
            if (user.JpsResourceKeyDto != null)
            {
                jpsResourceKey = new JpsResourceKey()
                {
                    ResourceId = user.JpsResourceKeyDto.ResourceId,
                    CompanyId = user.JpsResourceKeyDto.CompanyId
                };
            }

            // PasswordHash carries the stored hash, not a plaintext password, and Groups is always
            // empty.
            return new SyratoUser
            {
                Id = user.Id,
                Salutation = user.Salutation,
                LastName = user.LastName,
                PreName = user.PreName,
                Username = user.Username,
                PasswordHash = user.Password,
                VcsUserId = user.VcsUserId,
                TcsUserId = user.TcsUserId,
                Permissions = permissions.Values,
                LicensedProducts = licensedProductIds,
                UserLanguage = mappedLanguage,
                JpsResourceKey = jpsResourceKey,
                RmaResourceId = user.RmaResourceId,
                RoleIds = user.Roles.Select(x => x.Id).ToArray(),
                Groups = new List<Group>()
            };
        }

        private Language MapLanguage(SELLEZO.SharedContracts_.DataContracts.Language language)
        {
            return new Language
            {
                Shortcut = language.Shortcut,
                Direction = language.Direction,
                Name = language.Name,
                NativeName = language.NativeName,
                SvgIcon = language.SvgIcon
            };
        }

        internal void AddMissingDefaultPermissions(Dictionary<Guid, SyratoUserPermission> permissions)
        {
            // If the PCS fetch fails this is empty and nothing is added.
            var availablePermissions = GetPermissions();

            foreach (var availablePermission in availablePermissions)
            {
                // Explicit user entries win because only missing Ids are added. For example, if
                // the user has P1 denied and the catalogue has P1 and P2 both granted by default,
                // the result is P1 denied and P2 granted.
                if (!permissions.ContainsKey(availablePermission.Id))
                {
                    permissions.Add(availablePermission.Id, new SyratoUserPermission { Id = availablePermission.Id, IsGranted = availablePermission.DefaultValue });
                }
            }
        }

        internal IEnumerable<Permission> GetPermissions()
        {
            try
            {
                // Returns the cache while less than twelve hours have passed since the last
                // successful fetch. For example, after a fetch at 08:00, a call at 19:59 returns
                // the cache and a call at 20:00 fetches again. Time and list are read without the
                // lock, so concurrent callers past the deadline can each fetch.
                if (DateTime.Now - _lastApplicationsPermissionsUpdate < TimeSpan.FromHours(12))
                {
                    return _permissions;
                }

                _log.Trace(m => m("Berechtigungen werden vom ProductsConfigService abgerufen."));
                // ToArray forces the remote call and the mapping here, so any error surfaces
                // inside the try.
                var permissions = _pcsV2.GetPermissions().Select(p => new Permission
                {
                    Id = p.Id,
                    Name = p.Name,
                    ApplicationId = p.ApplicationId,
                    DefaultValue = p.DefaultValue,
                    Path = p.Path
                }).ToArray();

                // List and timestamp are replaced together under the lock, so one is never written
                // without the other.
                lock (_permissionsLock)
                {
                    _permissions = permissions;
                    _lastApplicationsPermissionsUpdate = DateTime.Now;
                }

                return _permissions;
            }
            catch (Exception ex)
            {
                // On failure the cache and timestamp stay as they were, so the next call tries the
                // fetch again. This call returns an empty list rather than the older cached one.
                _log.Error(m => m("Fehler beim Abruf der Berechtigungen vom PCS.\n{0}", ex.Message), ex);
            }

            return Enumerable.Empty<Permission>();
        }
    }
}
