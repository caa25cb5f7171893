using System.Linq;
using System.ServiceModel;
using LazyCache;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.ServerComponents_.ConnectionManager;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// The connection-info service as the ServerService registers it (fault decorator around the core),
    /// stored in the SELLEZO database.
    /// </summary>
    [Collection("ServerComponents")]
    public class ConnectionInfoTests
    {
        private readonly ServerComponentsFixture _fixture;
        private readonly IConnectionInfoServiceAdminClient _service;

        public ConnectionInfoTests(ServerComponentsFixture fixture)
        {
            _fixture = fixture;
            _service = (IConnectionInfoServiceAdminClient)fixture.Container.GetInstance<IConnectionInfoService>();
        }

        private ConnectionInfoServiceCore NewCore() => new ConnectionInfoServiceCore(
            _fixture.Container.GetInstance<ICommandProcessor>(), _fixture.Container.GetInstance<IQueryProcessor>(),
            _fixture.Pcs.Object, new CachingService());

        [Fact]
        public void StoresChangesAndDeletesConnectionsWithOneDefaultPerApplication()
        {
            var first = _service.AddOrUpdateConnection(new ConnectionBase("RMA-Nord", 195000, " http://nord.local/rma  "));
            var second = _service.AddOrUpdateConnection(new ConnectionBase("RMA-Sued", 195000, "http://sued.local/rma"));

            // The first connection of an application becomes its default; spaces around it are trimmed.
            Assert.True(first.IsDefault);
            Assert.False(second.IsDefault);
            Assert.Equal("http://nord.local/rma", _service.GetDefaultConnectionString(195000));

            Assert.True(_service.SetAsDefaultConnection("RMA-Sued"));
            _service.AddOrUpdateConnection(new ConnectionBase("RMA-Nord", 195000, "http://nord2.local/rma"));
            Assert.Equal("http://nord2.local/rma", _service.GetConnectionString("RMA-Nord"));

            // A new service instance reads the same state back from the database.
            var reloaded = NewCore();
            Assert.Equal(new[] { ("RMA-Nord", false, "http://nord2.local/rma"), ("RMA-Sued", true, "http://sued.local/rma") },
                reloaded.GetConnectionsByAppId(195000).OrderBy(x => x.Name).Select(x => (x.Name, x.IsDefault, x.ConnectionString)));

            // Deleting the default promotes the remaining connection of the application.
            Assert.True(_service.DeleteConnection("RMA-Sued"));
            Assert.Equal("http://nord2.local/rma", _service.GetDefaultConnectionString(195000));
            Assert.Equal("RMA-Nord", NewCore().GetConnectionsByAppId(195000).Single(x => x.IsDefault).Name);
            Assert.Same(ConnectionInfo.Unknown, _service.GetConnectionByName("RMA-Sued"));
            Assert.Equal(string.Empty, _service.GetConnectionString("RMA-Sued"));

            // Naming a connection that does not exist is refused with a fault.
            Assert.Throws<FaultException>(() => _service.SetAsDefaultConnection("RMA-West"));
            _service.DeleteConnection("RMA-Nord");
        }

        [Fact]
        public void WithoutADefaultTheAddressIsEstimatedFromTheConfiguredServices()
        {
            _fixture.Pcs.Setup(x => x.GetCommonConfiguration("ConnectionTypes")).Returns(new CommonConfiguration
            {
                Name = "ConnectionTypes",
                Config = "[{\"ApplicationId\":120000,\"Name\":\"Business Services\",\"Kind\":\"Service\",\"DefaultPath\":\"\"}," +
                         "{\"ApplicationId\":130000,\"Name\":\"Picture Service\",\"Kind\":\"Service\",\"DefaultPath\":\"/pictures/api\"}]"
            });
            _fixture.Pcs.Setup(x => x.GetConnectionTypes()).Returns(new[]
            {
                new SYRATO.PCSv2Clients.SharedContracts.ConnectionType { ApplicationId = 120000, Name = "Business Services", Kind = SYRATO.PCSv2Clients.SharedContracts.Kind.Service },
                new SYRATO.PCSv2Clients.SharedContracts.ConnectionType { ApplicationId = 9000, Name = "VCS", Kind = SYRATO.PCSv2Clients.SharedContracts.Kind.Database }
            });
            _service.AddOrUpdateConnection(new ConnectionBase("BSH", 120000, "https://bsh.local:8443/bsh"));
            try
            {
                // Scheme and host of the HTTP default of a service application, with the configured path.
                Assert.Equal("https://bsh.local/pictures/api", _service.GetDefaultConnectionString(130000));
                // No configured path: empty. The message broker needs VCS 2.80, unknown here: empty.
                Assert.Equal(string.Empty, _service.GetDefaultConnectionString(140000));
                Assert.Equal(string.Empty, _service.GetDefaultConnectionString(196000));

                Assert.Equal(new[] { (120000, Kind.Service), (9000, Kind.Database) },
                    _service.GetConnectionTypes().Select(x => (x.ApplicationId, x.Kind)));
            }
            finally
            {
                _service.DeleteConnection("BSH");
            }
        }
    }
}
