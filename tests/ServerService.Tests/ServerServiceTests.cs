using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using SYRATO.AuthenticationClientShared_.OperationContracts;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
using static ServerService.Tests.ServerFixture;

namespace ServerService.Tests
{
    /// <summary>
    /// One test per job of the running ServerService, each through the endpoint its real callers use: the
    /// ServerApp's pipe (net.tcp on the loopback under Mono), the client service's TCP endpoint and SignalR hubs,
    /// the UDP broadcast discovery, the licence pipe and the TSE API over HTTPS.
    /// </summary>
    [Collection("Server")]
    public class ServerServiceTests
    {
        private readonly ServerFixture _server;

        public ServerServiceTests(ServerFixture server)
        {
            _server = server;
        }

        private static void ClientService(Action<IClientSvcToServerSvc> call) =>
            ChannelFactoryBuilder.GetTcpFactory<IClientSvcToServerSvc>(ServiceAddresses.ServerSvcTcpUri).CreateChannel().Execute(call);

        private static ClientDto Client(string machineName) => new ClientDto
        {
            MachineName = machineName,
            OsName = "Microsoft Windows 10 Pro",
            OsVersion = "10.0.19045",
            LastRefresh = DateTime.Now,
            Hardware = new HardwareDto { CpuName = "Test CPU", NumberOfCores = "4", TotalMemory = "16 GB" },
            Network = new NetworkDto { IpAddress = "127.0.0.1", MacAddress = "00-11-22-33-44-55" },
            TaskEventLog = new System.Collections.Generic.List<TaskEventRecordDto>(),
            Software = new System.Collections.Generic.List<SoftwareDtoWithInstallPath>
            {
                new SoftwareDtoWithInstallPath { Name = "SYRATO VCS", Version = "2.80.0.1", Publisher = "SYRATO EDV Ing. Büro GmbH" },
                new SoftwareDtoWithInstallPath { Name = "Other Tool", Version = "1.0", Publisher = "Other GmbH" }
            }
        };

        [Fact]
        public void Start_loads_the_modules_and_opens_every_host()
        {
            var log = _server.Log;
            foreach (var endpoint in new[] { "net.tcp://127.0.0.1:31339/ConnectionInfoService/admin", "https://127.0.0.1:31345/ConnectionInfoService/client",
                         "https://127.0.0.1:31348/TseApi", "net.tcp://127.0.0.1:31338/SELLEZOServer/tcp", "net.tcppipe://127.0.0.1:31361/SELLEZOServer/pipe",
                         "net.tcppipe://127.0.0.1:31364/LicenseServer/pipe", "net.tcp://127.0.0.1:31341/AuthenticationServer/tcp",
                         "https://127.0.0.1:31346/AuthenticationServer", "net.tcp://127.0.0.1:31342/FileServer/tcp", "SignalR-Server started at https://127.0.0.1:31350/" })
                Assert.Contains(endpoint, log);
            // Without a licence package the licence service logs its refusal as fatal; nothing else may be.
            Assert.DoesNotContain(log.Split('\n'), l => l.Contains(" Critical ") && !l.Contains("[SYRATO.LicenseServer_.LicenseContingent.GetLicensePackage]"));
        }

        [Fact]
        public void ServerApp_pipe_answers_with_the_server_settings()
        {
            var settings = ServerApp(x => x.GetAppSettings());
            Assert.Equal("127.0.0.1", settings["ActiveIp"]);
            Assert.Equal("127.0.0.1", ServerApp(x => x.GetConfiguredActiveIp()));
        }

        [Fact]
        public void Client_inventory_client_sends_its_data_is_listed_shown_and_deleted()
        {
            ClientService(x => x.SendClient(Client("TESTPC01")));
            ClientService(x => x.SendClient(Client("TESTPC02")));

            var names = ServerApp(x => x.GetClients()).Select(c => c.MachineName).ToList();
            Assert.Contains("TESTPC01", names);
            Assert.Contains("TESTPC02", names);
            var details = ServerApp(x => x.GetClientDetails("testpc01"));
            Assert.Equal("Test CPU", details.Client.Hardware.CpuName);
            // A setup without SYRATO products: the page sends no product list, which means every product.
            Assert.Contains("TESTPC01", ServerApp(x => x.GetInstallableClients(null)).Select(c => c.MachineName));

            ServerApp(x => x.DeleteClient("TESTPC02"));
            Assert.DoesNotContain("TESTPC02", ServerApp(x => x.GetClients()).Select(c => c.MachineName));
            Assert.Null(ServerApp(x => x.GetClientDetails("TESTPC02"))?.Client);
        }

        [Fact]
        public void Users_and_roles_are_administered_over_the_pipe()
        {
            var user = new UserDto { Username = "h10test", Password = "Geheim-1", Salutation = "Herr", PreName = "Test", LastName = "Benutzer", UserLanguage = "de" };
            var id = ServerApp(x => x.AddUser(user));
            Assert.Contains("existiert bereits", Assert.ThrowsAny<FaultException>(() => ServerApp(x => x.AddUser(user))).Message);
            ServerApp(x => x.AddRole("H10Rolle"));
            var role = ServerApp(x => x.GetRoles()).Single(r => r.Name == "H10Rolle");
            ServerApp(x => x.AddUserRoles(id, new[] { role }));

            Assert.Contains(ServerApp(x => x.GetUsers()), u => u.Id == id && u.Username == "h10test");
            Assert.Contains(ServerApp(x => x.GetUserRoles(id)), r => r.Name == "H10Rolle");

            ServerApp(x => x.RemoveUser(id));
            Assert.DoesNotContain(ServerApp(x => x.GetUsers()), u => u.Id == id);
        }

        [Fact]
        public void Connection_info_stores_lists_defaults_and_deletes_connections_over_tcp_and_rest()
        {
            var admin = ChannelFactoryBuilder.GetTcpFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdmin);
            admin.CreateChannel().Execute(x => x.AddOrUpdateConnection(new ConnectionBase("VCS Filiale", 196000, "Data Source=127.0.0.1,1433;Initial Catalog=VCS1")));
            admin.CreateChannel().Execute(x => x.AddOrUpdateConnection(new ConnectionBase("VCS Zentrale", 196000, "Data Source=127.0.0.1,1433;Initial Catalog=VCS2")));
            Assert.True(admin.CreateChannel().Execute(x => x.SetAsDefaultConnection("VCS Zentrale")));
            Assert.Equal("Data Source=127.0.0.1,1433;Initial Catalog=VCS2", admin.CreateChannel().Execute(x => x.GetDefaultConnectionString(196000)));

            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                var connections = JArray.Parse(web.UploadString(ServiceAddresses.ConnectionInfoServiceRestClient + "/GetConnectionsByAppId", "196000"));
                Assert.Equal(2, connections.Count(c => ((string)c["Name"]).StartsWith("VCS ")));
            }

            Assert.True(admin.CreateChannel().Execute(x => x.DeleteConnection("VCS Filiale")));
            Assert.Contains("Löschen", Assert.ThrowsAny<FaultException>(() => admin.CreateChannel().Execute(x => x.DeleteConnection("VCS Filiale"))).Message);
            Assert.DoesNotContain(admin.CreateChannel().Execute(x => x.GetConnections()), c => c.Name == "VCS Filiale");
        }

        [Fact]
        public void Authentication_checks_the_password_of_a_sellezo_user_over_tcp()
        {
            var id = ServerApp(x => x.AddUser(new UserDto { Username = "h10auth", Password = "Richtig-1", Salutation = "Frau", PreName = "Anna", LastName = "Test", UserLanguage = "de" }));
            var auth = ChannelFactoryBuilder.GetTcpFactory<IAuthentication>(ServiceAddresses.AuthenticationServiceTcpUri);

            Assert.True(auth.CreateChannel().Execute(x => x.VerifyPassword("h10auth", "Richtig-1")));
            Assert.False(auth.CreateChannel().Execute(x => x.VerifyPassword("h10auth", "Falsch-1")));
            Assert.False(auth.CreateChannel().Execute(x => x.VerifyPassword("niemand", "Richtig-1")));
            ServerApp(x => x.RemoveUser(id));
        }

        [Fact]
        public void Authentication_checks_the_password_of_a_sellezo_user_over_rest()
        {
            var id = ServerApp(x => x.AddUser(new UserDto { Username = "carla", Password = "Richtig-1", Salutation = "Frau", PreName = "Carla", LastName = "Test", UserLanguage = "de" }));
            var auth = new SYRATO.AuthenticationClientRest.Components.AuthenticationClientRest(ServiceAddresses.AuthenticationServiceHttpsUri);

            Assert.True(auth.VerifyPassword("carla", "Richtig-1"));
            Assert.False(auth.VerifyPassword("carla", "Falsch-1"));
            ServerApp(x => x.RemoveUser(id));
        }

        [Fact]
        public void File_service_answers_over_streamed_tcp_and_refuses_an_unsigned_setup()
        {
            var files = ChannelFactoryBuilder.GetTcpStreamingFactory<IFileSvc>(ServiceAddresses.FileServiceTcpUri);
            Assert.Equal("SYRATO.SELLEZO.ServerService", files.CreateChannel().Execute(x => x.Ping()).ServiceMainAssembly);

            // The file store accepts only Authenticode-signed setups.
            Assert.ThrowsAny<FaultException>(() => files.CreateChannel().Execute(x => x.Upload(new System.IO.MemoryStream(Encoding.UTF8.GetBytes("kein Setup")))));
            Assert.Contains("Integrity check failed", _server.Log);
            Assert.Empty(ServerApp(x => x.GetFiles()));
        }

        [Fact]
        public void Osa_registration_and_email_addresses_are_saved_and_read_back()
        {
            // The first registration is saved, a later one replaces it (keeping the address and e-mail addresses).
            ConfigurationAndLicensingTests.EnsureOsaRegistration();
            var osa = Guid.NewGuid();
            ServerApp(x => x.UpdateOsaRegistration(new OsaRegistration { Osa = osa, Name = "Autohaus Neu", Street = "Nebenstr. 2", Postal = "12345", City = "Teststadt" }));
            var registration = ServerApp(x => x.GetOsaRegistration());
            Assert.Equal(osa, registration.Osa);
            Assert.Equal("Autohaus Neu", registration.Name);

            ServerApp(x => x.SaveEmailAddresses("info@example.org", "technik@example.org", "updates@example.org"));
            Assert.Equal("info@example.org", ServerApp(x => x.GetEmail()));
            Assert.Equal("technik@example.org", ServerApp(x => x.GetTechEmail()));
            Assert.Equal("updates@example.org", ServerApp(x => x.GetUpdatesEmail()));
        }

        [Fact]
        public void Firewall_toggle_fails_through_its_own_error_path_without_the_firewall()
        {
            // ServerSvc logs the failure (no COM firewall under Mono) and answers string.Empty instead of "on"/"off".
            Assert.Equal(string.Empty, ServerApp(x => x.ServerMigrationFirewallRulesToggle()));
            Assert.Contains("ServerMigrationFirewallRulesToggle] Unmanaged activation is not supported", _server.Log);
        }

        [Fact]
        public void Udp_broadcast_discovery_answers_with_the_service_addresses()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = 10000;
                var probe = Encoding.UTF8.GetBytes(ServiceAddresses.DiscoveryUri().AbsoluteUri);
                udp.Send(probe, probe.Length, new IPEndPoint(IPAddress.Loopback, 31347));
                var from = new IPEndPoint(IPAddress.Any, 0);
                var answer = JArray.Parse(Encoding.UTF8.GetString(udp.Receive(ref from)));

                Assert.Contains(answer, s => (string)s["ContractTypeName"] == "IFileSvc" && (string)s["EndpointAddress"] == "net.tcp://127.0.0.1:31342/FileServer/tcp");
                Assert.Contains(answer, s => (string)s["ContractTypeName"] == "IAuthentication");
            }
        }

        [Fact]
        public void License_pipe_refuses_without_a_valid_licence_package()
        {
            var license = ChannelFactoryBuilder.GetPipeFactory<ILicenseService>(ServiceAddresses.LicenseServicePipeUri).CreateChannel();
            Assert.Equal(0, license.Execute(x => x.CountAssignedLicenses(196000)));
        }

        [Fact]
        public void Licence_hub_gives_no_concurrent_licence_without_a_licence_package()
        {
            using (var connection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString()) { TransportConnectTimeout = TimeSpan.FromMinutes(2) })
            {
                var licences = connection.CreateHubProxy("LicenseServerSvcHub");
                connection.Start().Wait(TimeSpan.FromSeconds(30));

                // Without a valid licence package every answer is a refusal.
                ConfigurationAndLicensingTests.EnsureOsaRegistration();
                var refusal = Assert.ThrowsAny<AggregateException>(() => licences.Invoke<bool>("LicenseAvailable", 196000).Result);
                Assert.Contains("Es steht kein Lizenzpaket zur Verfügung", refusal.InnerException.Message);
                Assert.ThrowsAny<AggregateException>(() => licences.Invoke<LicenseGetState>("GetLicense", 196000, "h10", "127.0.0.1", "VCS").Result);
            }
        }

        [Fact]
        public void Tse_api_answers_ping_over_https()
        {
            using (var web = new WebClient())
            {
                var json = JObject.Parse(web.DownloadString(ServiceAddresses.TseApiUri + "/Ping"));
                Assert.Equal("SYRATO.SELLEZO.ServerService", (string)json["ServiceMainAssembly"]);
            }
        }

        [Fact]
        public void SignalR_client_service_gets_remote_commands_and_its_status_reaches_the_server()
        {
            using (var connection = new HubConnection(ServiceAddresses.SignalRServerUri.ToString()) { TransportConnectTimeout = TimeSpan.FromMinutes(2) })
            {
                var toClient = connection.CreateHubProxy("ServerSvcToClientSvcHub");
                var toServer = connection.CreateHubProxy("ClientSvcToServerSvcHub");
                var restarted = new ManualResetEventSlim();
                var heartbeat = new ManualResetEventSlim();
                toClient.On("Restart", () => restarted.Set());
                toClient.On<string>("SendClientHeartbeat", m => heartbeat.Set());
                connection.Start().Wait(TimeSpan.FromSeconds(30));
                toClient.Invoke("RegisterClient", "TESTPC03").Wait();
                toServer.Invoke("SendClient", Client("TESTPC03")).Wait();

                ServerApp(x => x.Restart("TESTPC03"));
                toServer.Invoke("SendClientStatus", new ClientWithStatus { MachineName = "TESTPC03", ClientStatus = ClientStatus.Busy, Process = "setup.exe" }).Wait();
                toServer.Invoke("SendClientHeartbeat", "TESTPC03").Wait();

                Assert.True(restarted.Wait(TimeSpan.FromSeconds(20)));
                Assert.True(heartbeat.Wait(TimeSpan.FromSeconds(20)));
                Thread.Sleep(1000);
                Assert.Equal(ClientStatus.Busy, ServerApp(x => x.GetClientDetails("TESTPC03")).Client.Status);
                var protocol = ServerApp(x => x.GetProtocolEntries()).Where(p => p.MachineName == "TESTPC03").ToList();
                Assert.Contains(protocol, p => p.Action == "Restart");
                Assert.Contains(protocol, p => p.ProcessName == "setup.exe" && p.Status == ClientStatus.Busy);
            }
        }
    }
}
