using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Moq;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerModules.Tests
{
    /// <summary>
    /// Starts the Online License Service stand-in (stubs/OnlineLicenseService, refuses everything) on a free loopback
    /// port; the tests run inside a loopback-only network namespace.
    /// </summary>
    public sealed class OlsStandIn : IDisposable
    {
        private readonly HttpListener _listener;
        public StringWriter Log { get; } = new StringWriter();
        public Uri Address { get; }

        public OlsStandIn()
        {
            Address = new Uri("http://127.0.0.1:" + FreePort() + "/");
            _listener = OnlineLicenseServiceStandIn.Program.Start(Address.ToString(), Log);
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static IOnlineLicenseServiceSellezo CreateClient(Uri address)
        {
            var config = new Mock<IOnlineLicenseServiceConfigReader>();
            config.Setup(x => x.ServerAddress).Returns(address);
            config.Setup(x => x.PasswordPrefix).Returns("Praefix");
            var keys = new Mock<IAuthKeyGenerator>();
            keys.Setup(x => x.GetAuthKey("Praefix", It.IsAny<string>())).Returns((string p, string json) => BCrypt.Net.BCrypt.HashPassword(p + json, 4));

            var container = new Container();
            container.RegisterInstance(config.Object);
            container.RegisterInstance(keys.Object);
            container.LoadModules(Path.GetDirectoryName(typeof(OlsStandIn).Assembly.Location), "SYRATO.OnlineLicenseServiceClientSellezo.dll");
            return container.GetInstance<IOnlineLicenseServiceSellezo>();
        }

        public void Dispose() => _listener.Close();
    }

    public class OnlineLicenseServiceClientTests : IClassFixture<OlsStandIn>
    {
        private readonly OlsStandIn _ols;

        public OnlineLicenseServiceClientTests(OlsStandIn ols) => _ols = ols;

        [Fact]
        public void A_refusal_of_the_service_reaches_the_caller_as_an_exception()
        {
            var client = OlsStandIn.CreateClient(_ols.Address);

            var refused = Assert.Throws<Exception>(() => client.TestOlsConnection());
            Assert.Equal("Forbidden", refused.Message);
            Assert.Throws<Exception>(() => client.GetSignedLicensePackage(new OsaSellezoDto(Guid.NewGuid(), "0000-1111")));
            Assert.Throws<Exception>(() => client.TransmitDatabaseBackupMessage(new DatabaseBackupInfo { DatabaseName = "VCS", Message = "Backup fehlgeschlagen" }));

            var log = _ols.Log.ToString();
            Assert.Contains("POST /License/TestOlsConnection", log);
            Assert.Contains("POST /License/GetSignedLicensePackage", log);
            Assert.Contains("/License/TransmitDatabaseBackupMessage", log);
            Assert.DoesNotContain("AuthKey fehlt", log);
        }

        [Fact]
        public void An_unreachable_service_gives_an_exception_with_the_transport_error()
        {
            var client = OlsStandIn.CreateClient(new Uri("http://127.0.0.1:" + OlsStandIn.FreePort() + "/"));

            var error = Assert.Throws<Exception>(() => client.GetUseOldLicenseMethod(new OsaSellezoDto(Guid.NewGuid(), "0000-1111")));
            Assert.NotNull(error.InnerException);
        }
    }
}
