using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using LazyCache;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using Pcs = SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.ServerComponents_.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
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
            _fixture.Pcs.Setup(x => x.GetCommonConfiguration("ConnectionTypes")).Returns(new Pcs.CommonConfiguration
            {
                Name = "ConnectionTypes",
                Config = "[{\"ApplicationId\":120000,\"Name\":\"Business Services\",\"Kind\":\"Service\",\"DefaultPath\":\"\"}," +
                         "{\"ApplicationId\":130000,\"Name\":\"Picture Service\",\"Kind\":\"Service\",\"DefaultPath\":\"/pictures/api\"}]"
            });
            _fixture.Pcs.Setup(x => x.GetConnectionTypes()).Returns(new[]
            {
                new Pcs.ConnectionType { ApplicationId = 120000, Name = "Business Services", Kind = Pcs.Kind.Service },
                new Pcs.ConnectionType { ApplicationId = 9000, Name = "VCS", Kind = Pcs.Kind.Database }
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

        [Fact]
        public void TheDatabasePickerListsTheDatabasesOfTheServerAndFaultsForAMissingOne()
        {
            // GetSchema("Databases") of the SqlClient, as the Connections page's database picker asks for it.
            Assert.Contains("SellezoServerComponentsVcs", _service.GetSqlDatabases(ServerComponentsFixture.VcsConnectionString));
            var fault = Assert.Throws<FaultException>(() => _service.GetSqlDatabases(ServerComponentsFixture.Server + "Initial Catalog=Gibtsnicht"));
            Assert.Equal("Beim Laden der Sql-Datenbanken ist ein Fehler aufgetreten.", fault.Message);
        }

        [Fact]
        public void RmaResourcesAreCollectedFromEveryRmaServiceOverTheAdminPipe()
        {
            var resource = Guid.NewGuid();
            byte[] Rma(string group) => Encoding.UTF8.GetBytes($"{{\"Item\":[{{\"Key\":\"{resource}\",\"Name\":\"Bühne\",\"AssignedPlanningGroupNames\":[\"{group}\"]}}]}}");
            using (var north = new LoopbackHttp((request, response) => Rma("Pumpen")))
            using (var south = new LoopbackHttp((request, response) => Rma("Kräne")))
            using (var broken = new LoopbackHttp((request, response) => { response.StatusCode = 500; return new byte[0]; }))
            {
                var host = new ServiceHost(_service);
                host.AddServiceEndpoint(typeof(IConnectionInfoServiceAdminClient), BindingFactory.CreateNetNamedPipeBinding(), ServiceAddresses.ConnectionInfoServiceAdminPipeClient);
                ServerComponentsFixture.OnOwnThread(host.Open);
                _service.AddOrUpdateConnection(new ConnectionBase("Nord", 195000, north.Url));
                _service.AddOrUpdateConnection(new ConnectionBase("Sued", 195000, south.Url));
                _service.AddOrUpdateConnection(new ConnectionBase("Alt", 195000, broken.Url));
                try
                {
                    var rma = _fixture.Container.GetInstance<IRmaResourceManager>();
                    IReadOnlyList<RmaResource> resources = null;
                    ServerComponentsFixture.OnOwnThread(() => resources = rma.GetAllResources());

                    // The default service's groups stay as they are; the others get the service name in front; a failing one is left out.
                    Assert.Equal(new[] { "Pumpen", "Sued - Kräne" }, resources.SelectMany(x => x.AssignedPlanningGroupNames).OrderBy(x => x));
                    Assert.Equal(new (int?, string)[] { (0, "Pumpen"), (1, "Sued - Kräne") }, rma.GetRmaResourcesByPlanningGroups(resources.OrderBy(x => x.AssignedPlanningGroupNames[0]).ToList())
                        .Select(x => (x.RmaResourceKeyData.Id, x.AssignedPlanningGroupName)));
                }
                finally
                {
                    ServerComponentsFixture.OnOwnThread(host.Close);
                    foreach (var name in new[] { "Nord", "Sued", "Alt" })
                        _service.DeleteConnection(name);
                }
            }
        }
    }
}
