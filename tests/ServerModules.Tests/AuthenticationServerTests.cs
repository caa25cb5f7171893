using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Moq;
using SimpleInjector;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The SELLEZO database on the SQL Server stand-in, made anew from the EF model for this test class.
    /// </summary>
    public sealed class SellezoDatabase
    {
        public SellezoDatabase()
        {
            using (var context = new SellezoContext())
            {
                if (context.Database.Exists())
                    context.Database.Delete();
                context.Database.Create();
            }
        }
    }

    /// <summary>
    /// The authentication module as the ServerService loads it (MEF, SYRATO.AuthenticationServer.dll), on the data
    /// access module's CQRS handlers and the SELLEZO database; licence service, languages and PCSv2 are mocks.
    /// </summary>
    public class AuthenticationServerTests : IClassFixture<SellezoDatabase>
    {
        private static readonly Guid PermissionId = Guid.NewGuid();
        private readonly string _anna = "anna" + Guid.NewGuid().ToString("N").Substring(0, 6), _bernd = "bernd" + Guid.NewGuid().ToString("N").Substring(0, 6);
        private readonly Guid _annaId, _berndId;
        private readonly IQueryProcessor _queries;
        private readonly Mock<ILicenseService> _licenses = new Mock<ILicenseService>();
        private readonly IAuthentication _authentication;

        public AuthenticationServerTests(SellezoDatabase database)
        {
            var languages = new Mock<ILanguageManager>();
            languages.Setup(x => x.GetActiveLanguages()).Returns(new[] { new Language { Shortcut = "de", Name = "Deutsch" }, new Language { Shortcut = "en", Name = "English" } });
            var pcs = new Mock<IPCSv2Client>();
            pcs.Setup(x => x.GetPermissions()).Returns(new[] { new Permission { Id = PermissionId, ApplicationId = 9000, Name = "Kasse", DefaultValue = true, Path = "VCS/Kasse" } });

            var container = new Container();
            container.RegisterInstance(languages.Object);
            container.RegisterInstance(pcs.Object);
            container.RegisterInstance(_licenses.Object);
            container.RegisterInstance(new Mock<IEvsaNex>().Object);
            var dir = Path.GetDirectoryName(typeof(AuthenticationServerTests).Assembly.Location);
            container.LoadModules(dir, "SYRATO.SELLEZO.DataAccess.dll");
            container.LoadModules(dir, "SYRATO.AuthenticationServer.dll");
            _authentication = container.GetInstance<IAuthentication>();
            _queries = container.GetInstance<IQueryProcessor>();

            // Anna still has a password hash of the old SHA-256 kind; Bernd a bcrypt one, a role and a language without translation.
            var commands = container.GetInstance<ICommandProcessor>();
            _annaId = commands.Process(new AddUserCommand(new UserDto { Username = _anna, LastName = "Muster", PreName = "Anna", Salutation = "Frau", UserLanguage = "en" }) { CustomHash = Sha256Unicode("Geheim1") });
            _berndId = commands.Process(new AddUserCommand(new UserDto { Username = _bernd, Password = "Passwort2", LastName = "Beispiel", PreName = "Bernd", Salutation = "Herr", UserLanguage = "fr" }));
            var role = Guid.NewGuid().ToString("N");
            commands.Process(new AddRoleCommand(role));
            commands.Process(new AddUserRolesCommand(_berndId, _queries.Process(new RolesQuery()).Where(r => r.Name == role).ToArray()));
            _licenses.Setup(x => x.GetLicensedProducts(_berndId)).Returns(new[] { 9000 });
        }

        private static string Sha256Unicode(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.Unicode.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        private string StoredHash(string username) => _queries.Process(new UserByUsernameQuery(username)).Password;

        [Fact]
        public void VerifyPassword_checks_bcrypt_and_migrates_a_legacy_sha256_hash()
        {
            Assert.True(_authentication.VerifyPassword(_bernd, "Passwort2"));
            Assert.False(_authentication.VerifyPassword(_bernd, "passwort2"));

            Assert.False(_authentication.VerifyPassword(_anna, "Falsch"));
            Assert.Equal(Sha256Unicode("Geheim1"), StoredHash(_anna));
            Assert.True(_authentication.VerifyPassword(_anna, "Geheim1"));
            // The old hash was replaced by a bcrypt one of the same password.
            Assert.StartsWith("$2", StoredHash(_anna));
            Assert.True(BCrypt.Net.BCrypt.Verify("Geheim1", StoredHash(_anna)));
            Assert.True(_authentication.VerifyPassword(_anna, "Geheim1"));

            Assert.False(_authentication.VerifyPassword("niemand", "Geheim1"));
            // Special users are refused while their hash is a placeholder.
            Assert.False(_authentication.VerifyPassword("VCS", "Geheim1"));
        }

        [Fact]
        public void ChangePassword_needs_the_old_password()
        {
            Assert.False(_authentication.ChangePassword(_bernd, "Falsch", "Neu3"));
            Assert.True(_authentication.ChangePassword(_bernd, "Passwort2", "Neu3"));
            Assert.False(_authentication.VerifyPassword(_bernd, "Passwort2"));
            Assert.True(_authentication.VerifyPassword(_bernd, "Neu3"));
        }

        [Fact]
        public void Users_come_with_licensed_products_default_permissions_and_a_german_fallback_language()
        {
            var user = _authentication.GetUserById(_bernd);

            Assert.Equal(_berndId, user.Id);
            Assert.Equal(new[] { 9000 }, user.LicensedProducts);
            Assert.Equal("de", user.UserLanguage.Shortcut);
            // A user with roles gets the PCSv2 permissions he has no own entry for, with their default.
            Assert.Contains(user.Permissions, p => p.Id == PermissionId && p.IsGranted);
            Assert.Single(user.RoleIds);
            Assert.Equal("en", _authentication.GetUserById(_anna).UserLanguage.Shortcut);
            Assert.Empty(_authentication.GetUserById(_anna).Permissions);
            Assert.Contains(_authentication.GetUsers(), u => u.Username == _anna);
            Assert.Null(_authentication.GetUserById("niemand"));
        }
    }
}
