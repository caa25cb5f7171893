using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using SYRATO.ApplicationFoundation.Components.ConfigFileIo;
using SYRATO.ConnectionInfoServiceAdminClient_;
using SYRATO.ConnectionInfoServiceClient;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.ConnectionManager.Components.SyratoSqlConnectionStringBuilder;
using SYRATO.ConnectionManager.Contracts.DataContracts;
using Xunit;

namespace Clients.Tests
{
    /// <summary>Plays the SELLEZO connection-info service: connections kept in memory.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ConnectionStore : IConnectionInfoServiceAdminClient
    {
        public readonly List<ConnectionInfo> Connections = new List<ConnectionInfo>();
        public int Calls;

        private IEnumerable<ConnectionInfo> Count(IEnumerable<ConnectionInfo> result) { Calls++; return result.ToList(); }
        public string GetDefaultConnectionString(int applicationId) => Count(Connections).FirstOrDefault(c => c.ApplicationId == applicationId && c.IsDefault)?.ConnectionString;
        public string GetConnectionString(string name) => Count(Connections).FirstOrDefault(c => c.Name == name)?.ConnectionString;
        public IEnumerable<ConnectionInfo> GetConnections() => Count(Connections);
        public IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId) => Count(Connections.Where(c => c.ApplicationId == applicationId));
        public ConnectionInfo GetConnectionByName(string name) => Count(Connections).FirstOrDefault(c => c.Name == name);
        public IEnumerable<ConnectionType> GetConnectionTypes() => new[] { new ConnectionType { ApplicationId = 9000, Name = "VCS", Kind = Kind.Database } };

        public bool SetAsDefaultConnection(string name)
        {
            var c = Connections.FirstOrDefault(x => x.Name == name);
            if (c == null) return false;
            Connections.RemoveAll(x => x.ApplicationId == c.ApplicationId);
            Connections.Add(new ConnectionInfo(c.Name, c.ApplicationId, c.ConnectionString, true));
            return true;
        }

        public ConnectionInfo AddOrUpdateConnection(ConnectionBase b)
        {
            Connections.RemoveAll(x => x.Name == b.Name);
            var c = new ConnectionInfo(b.Name, b.ApplicationId, b.ConnectionString, false);
            Connections.Add(c);
            return c;
        }

        public bool DeleteConnection(string name) => Connections.RemoveAll(x => x.Name == name) > 0;
        public IEnumerable<SqlServerInfo> GetSqlServer() => new SqlServerInfo[0];
        public IEnumerable<string> GetSqlDatabases(string connectionString) => new[] { "master" };
    }

    public sealed class ConnectionInfoHost : IDisposable
    {
        public readonly ConnectionStore Store = new ConnectionStore();
        private readonly ServiceHost _host;
        public readonly Uri Admin, Client;

        public ConnectionInfoHost(string discoveryScope = null)
        {
            var port = LoopbackApi.FreePort();
            Admin = new Uri($"net.tcp://127.0.0.1:{port}/ConnectionInfoService/admin");
            Client = new Uri($"net.tcp://127.0.0.1:{port}/ConnectionInfoService/client");
            // Server side as the SELLEZO server hosts it: Transport security with the embedded certificate.
            var binding = new NetTcpBinding(SecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            _host = new ServiceHost(Store);
            _host.Credentials.ServiceCertificate.Certificate = new ChannelFactoryBuilder(new ConfigAccess(TestConfig.Create())).Certificate;
            _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
            _host.AddServiceEndpoint(typeof(IConnectionInfoServiceAdminClient), binding, Admin);
            var client = _host.AddServiceEndpoint(typeof(IConnectionInfoServiceClient), binding, Client);
            if (discoveryScope != null)
            {
                // Announced over WS-Discovery like the server's endpoints, with the scope clients look for.
                var scope = new EndpointDiscoveryBehavior();
                scope.Scopes.Add(new Uri(discoveryScope));
                client.Behaviors.Add(scope);
                _host.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
                _host.AddServiceEndpoint(new UdpDiscoveryEndpoint());
            }
            _host.Open();
        }

        public static ChannelFactoryBuilder Builder(Uri address) => new ChannelFactoryBuilder(new ConfigAccess(TestConfig.Create("CIS_ServerAddress", address.ToString())));

        public void Dispose() => _host.Close();
    }

    public class ConnectionInfoTests
    {
        [Fact]
        public void AdminClientWrites_ClientReadsWithCache_LegacyClientFiltersByType()
        {
            using (var host = new ConnectionInfoHost())
            {
                var admin = new ConnectionInfoServiceAdminClient(ConnectionInfoHost.Builder(host.Admin));
                admin.AddOrUpdateConnection(new ConnectionBase("VCS", 9000, "Data Source=db1;Initial Catalog=VCS"));
                admin.AddOrUpdateConnection(new ConnectionBase("JPS", 150000, "Data Source=db1;Initial Catalog=JPS"));
                Assert.True(admin.SetAsDefaultConnection("VCS"));
                Assert.False(admin.SetAsDefaultConnection("fehlt"));
                Assert.Equal(new[] { "master" }, admin.GetSqlDatabases("Data Source=db1"));

                var client = new ConnectionInfoServiceClient(ConnectionInfoHost.Builder(host.Client));
                var name = "VCS-" + Guid.NewGuid();
                admin.AddOrUpdateConnection(new ConnectionBase(name, 9000, "Data Source=db2"));
                Assert.Equal("Data Source=db2", client.GetConnectionString(name));
                // Connection strings stay cached for 15 minutes, the listings are not cached.
                admin.AddOrUpdateConnection(new ConnectionBase(name, 9000, "Data Source=db3"));
                Assert.Equal("Data Source=db2", client.GetConnectionString(name));
                Assert.Equal("Data Source=db3", client.GetConnectionByName(name).ConnectionString);
                // No connection on the server: null comes back, and is asked for again next time.
                var calls = host.Store.Calls;
                Assert.Null(client.GetDefaultConnectionString(4711));
                Assert.Null(client.GetDefaultConnectionString(4711));
                Assert.Equal(calls + 2, host.Store.Calls);

                // Legacy ConnectionManager client (SelectConnectionComboBox) over the same service.
                var config = TestConfig.Create("CIS_ServerAddress", host.Client.ToString());
                var legacy = new ConnectionClient(new CommunicationHelper(new ConfigFileIo(config)), new SyratoSqlConnectionStringBuilder());
                Assert.Equal(host.Client, legacy.GetConnectionServiceAddressFromAppConfig().Uri);
                var jps = legacy.GetConfiguredConnectionsByType((DatabaseType) 150000).Single();
                Assert.Equal(("JPS", "Data Source=db1;Initial Catalog=JPS"), (jps.ConfigName, jps.Identifier));
                Assert.Equal(3, legacy.GetConfiguredConnections().Length);
                admin.DeleteConnection("JPS");
                Assert.Equal(3, legacy.GetConfiguredConnections().Length);
                legacy.ClearConnectionInfoCache();
                Assert.Equal(2, legacy.GetConfiguredConnections().Length);

                // Removing the address writes the config file; without it the client falls back to discovery.
                legacy.RemoveConnectionServiceAddressSetting();
                Assert.Null(legacy.GetConnectionServiceAddressFromAppConfig());
                Assert.DoesNotContain("CIS_ServerAddress", File.ReadAllText(config.FilePath));
            }
        }

        [Fact]
        public void ClientWithoutAddress_FindsTheServiceByItsScope()
        {
            var scope = "http://filiale-" + Guid.NewGuid().ToString("N");
            using (var host = new ConnectionInfoHost(scope))
            {
                host.Store.AddOrUpdateConnection(new ConnectionBase("VCS", 9000, "Data Source=db1"));
                var builder = new ChannelFactoryBuilder(new ConfigAccess(TestConfig.Create("CIS_Scope", scope)));
                Assert.Equal("VCS", new ConnectionInfoServiceClient(builder).GetConnections().Single().Name);
                var other = new ChannelFactoryBuilder(new ConfigAccess(TestConfig.Create("CIS_Scope", scope + "x")));
                Assert.Throws<EndpointNotFoundException>(() => new ConnectionInfoServiceClient(other).GetConnections());
            }
        }

        [Fact]
        public void ConfigAccess_MissingScopeIsWrittenWithDefault_BadAddressFallsBackToDiscovery()
        {
            var config = TestConfig.Create("CIS_ServerAddress", "kein uri");
            var access = new ConfigAccess(config);
            Assert.False(access.TryGetServerUri(out _));
            Assert.Equal(new Uri("http://Standard"), access.GetDiscoveryUri());
            Assert.Contains("key=\"CIS_Scope\" value=\"http://standard/\"", File.ReadAllText(config.FilePath));
            Environment.SetEnvironmentVariable("SELLEZO_TEST_SCOPE", "Filiale1");
            Assert.Equal(new Uri("http://Filiale1"), new ConfigAccess(TestConfig.Create("CIS_Scope", "http://%SELLEZO_TEST_SCOPE%")).GetDiscoveryUri());
        }
    }
}
