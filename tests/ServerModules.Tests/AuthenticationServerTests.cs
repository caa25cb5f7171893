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
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// The authentication module as the ServerService loads it (MEF, SYRATO.AuthenticationServer.dll), with the user
    /// store behind the CQRS processors, the licence service, languages and PCSv2 as mocks.
    /// </summary>
    public class AuthenticationServerTests
    {
        private static readonly Guid LegacyUserId = Guid.NewGuid();
        private static readonly Guid BcryptUserId = Guid.NewGuid();
        private static readonly Guid PermissionId = Guid.NewGuid();

        private readonly Mock<IQueryProcessor> _queries = new Mock<IQueryProcessor>();
        private readonly Mock<ICommandProcessor> _commands = new Mock<ICommandProcessor>();
        private readonly Mock<ILicenseService> _licenses = new Mock<ILicenseService>();
        private readonly IAuthentication _authentication;

        public AuthenticationServerTests()
        {
            var users = new[]
            {
                new UserDto { Id = LegacyUserId, Username = "anna", Password = Sha256Unicode("Geheim1"), UserLanguage = "en", Permissions = new UserPermissionDto[0], Roles = new RoleDto[0] },
                new UserDto { Id = BcryptUserId, Username = "bernd", Password = BCrypt.Net.BCrypt.HashPassword("Passwort2", 4), UserLanguage = "fr",
                    Permissions = new[] { new UserPermissionDto { Id = Guid.NewGuid(), IsGranted = true } }, Roles = new[] { new RoleDto { Id = Guid.NewGuid(), Name = "Kasse" } } }
            };
            _queries.Setup(x => x.Process(It.IsAny<UserByUsernameQuery>()))
                .Returns((IQuery<UserDto> q) => users.FirstOrDefault(u => u.Username == ((UserByUsernameQuery)q).Username));
            var languages = new Mock<ILanguageManager>();
            languages.Setup(x => x.GetActiveLanguages()).Returns(new[] { new Language { Shortcut = "de", Name = "Deutsch" }, new Language { Shortcut = "en", Name = "English" } });
            var pcs = new Mock<IPCSv2Client>();
            pcs.Setup(x => x.GetPermissions()).Returns(new[] { new Permission { Id = PermissionId, ApplicationId = 9000, Name = "Kasse", DefaultValue = true, Path = "VCS/Kasse" } });
            _licenses.Setup(x => x.GetLicensedProducts(BcryptUserId)).Returns(new[] { 9000 });

            var container = new Container();
            container.RegisterInstance(_queries.Object);
            container.RegisterInstance(_commands.Object);
            container.RegisterInstance(languages.Object);
            container.RegisterInstance(pcs.Object);
            container.RegisterInstance(_licenses.Object);
            container.RegisterInstance(new Mock<IEvsaNex>().Object);
            container.LoadModules(Path.GetDirectoryName(typeof(AuthenticationServerTests).Assembly.Location), "SYRATO.AuthenticationServer.dll");
            _authentication = container.GetInstance<IAuthentication>();
        }

        private static string Sha256Unicode(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.Unicode.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        [Fact]
        public void VerifyPassword_checks_bcrypt_and_migrates_a_legacy_sha256_hash()
        {
            Assert.True(_authentication.VerifyPassword("bernd", "Passwort2"));
            Assert.False(_authentication.VerifyPassword("bernd", "passwort2"));
            _commands.Verify(x => x.Process(It.IsAny<UpdateUserPasswordCommand>()), Times.Never);

            Assert.False(_authentication.VerifyPassword("anna", "Falsch"));
            _commands.Verify(x => x.Process(It.IsAny<UpdateUserPasswordCommand>()), Times.Never);
            Assert.True(_authentication.VerifyPassword("anna", "Geheim1"));
            _commands.Verify(x => x.Process(It.Is<UpdateUserPasswordCommand>(c => c.Id == LegacyUserId && c.Password == "Geheim1")), Times.Once);

            Assert.False(_authentication.VerifyPassword("niemand", "Geheim1"));
        }

        [Fact]
        public void Special_users_are_refused_while_their_hash_is_a_placeholder()
        {
            Assert.False(_authentication.VerifyPassword("VCS", "Geheim1"));
            Assert.False(_authentication.VerifyPassword("syrato", ""));
        }

        [Fact]
        public void ChangePassword_needs_the_old_password()
        {
            Assert.False(_authentication.ChangePassword("bernd", "Falsch", "Neu3"));
            _commands.Verify(x => x.Process(It.IsAny<UpdateUserPasswordCommand>()), Times.Never);
            Assert.True(_authentication.ChangePassword("bernd", "Passwort2", "Neu3"));
            _commands.Verify(x => x.Process(It.Is<UpdateUserPasswordCommand>(c => c.Id == BcryptUserId && c.Password == "Neu3")), Times.Once);
        }

        [Fact]
        public void GetUserById_adds_licensed_products_default_permissions_and_falls_back_to_german()
        {
            var user = _authentication.GetUserById("bernd");

            Assert.Equal(new[] { 9000 }, user.LicensedProducts);
            Assert.Equal("de", user.UserLanguage.Shortcut);
            // A user with roles gets the PCSv2 permissions he has no own entry for, with their default.
            Assert.Contains(user.Permissions, p => p.Id == PermissionId && p.IsGranted);
            Assert.Equal(2, user.Permissions.Count());
            Assert.Null(_authentication.GetUserById("niemand"));
        }
    }
}
