using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin.Hosting;
using Moq;
using Newtonsoft.Json.Linq;
using Owin;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// OWIN startup as the ServerService's: SignalR on the module container (hubs resolved by it).
    /// </summary>
    public class Startup
    {
        internal static Container Container;

        public void Configuration(IAppBuilder app)
        {
            var resolver = new DefaultDependencyResolver();
            var container = Container;
            resolver.Register(typeof(IHubActivator), () => new ContainerHubActivator(container));
            app.MapSignalR(new HubConfiguration { Resolver = resolver, EnableDetailedErrors = true });
        }

        private class ContainerHubActivator : IHubActivator
        {
            private readonly Container _container;
            public ContainerHubActivator(Container container) => _container = container;
            public IHub Create(HubDescriptor descriptor) => (IHub)_container.GetInstance(descriptor.HubType);
        }
    }

    /// <summary>
    /// The SignalR hubs of SYRATO.SELLEZO.SignalRComponents, loaded as a module like the server does, self-hosted on the loopback; a
    /// "server-service" connection and a "client-service" connection talk through them.
    /// </summary>
    public sealed class SignalRHubTests : IDisposable
    {
        private readonly IDisposable _webApp;
        private readonly string _url;
        private readonly Mock<ILicenseServiceSignalR> _licenseService = new Mock<ILicenseServiceSignalR>();
        private readonly List<HubConnection> _connections = new List<HubConnection>();

        public SignalRHubTests()
        {
            var container = new Container();
            container.RegisterInstance(_licenseService.Object);
            container.LoadModules(Path.GetDirectoryName(typeof(SignalRHubTests).Assembly.Location), "SYRATO.SELLEZO.SignalRComponents.dll");
            Startup.Container = container;
            _url = $"http://127.0.0.1:{FreePort()}/";
            _webApp = WebApp.Start(_url);
        }

        public void Dispose()
        {
            foreach (var connection in _connections)
                connection.Dispose();
            _webApp.Dispose();
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>One connection with proxies of both hubs; each message received is recorded as "hub.method".</summary>
        private sealed class Peer
        {
            public IHubProxy ToClient, ToServer;
            public readonly BlockingCollection<(string Name, JToken[] Args)> Received = new BlockingCollection<(string, JToken[])>();

            public (string Name, JToken[] Args) Next(string name)
            {
                while (Received.TryTake(out var message, TimeSpan.FromSeconds(10)))
                    if (message.Name == name)
                        return message;
                throw new TimeoutException(name + " kam nicht an");
            }
        }

        private static readonly string[] Methods = { "Restart", "GetStatus", "SendClientStatus", "GetConnectedClients", "GetUserSessions", "NotifyUserSessions",
            "notifyLogOffUsers", "NotifyRestartService", "RestartService", "SendClientHeartbeat", "BroadcastMessageToClient" };

        private async Task<Peer> Connect(string register, string machineName)
        {
            var connection = new HubConnection(_url);
            _connections.Add(connection);
            var peer = new Peer { ToClient = connection.CreateHubProxy("ServerSvcToClientSvcHub"), ToServer = connection.CreateHubProxy("ClientSvcToServerSvcHub") };
            foreach (var method in Methods)
            {
                peer.ToClient.Subscribe(method).Received += args => peer.Received.Add(("toClient." + method, args.ToArray()));
                peer.ToServer.Subscribe(method).Received += args => peer.Received.Add(("toServer." + method, args.ToArray()));
            }
            await connection.Start(new LongPollingTransport());
            if (register != null)
                await peer.ToClient.Invoke(register, machineName);
            return peer;
        }

        [Fact]
        public async Task ServerServiceAndClientServiceMeetThroughTheHubs()
        {
            var server = await Connect("RegisterServerSvc", "SRV");
            var client = await Connect("RegisterClient", "PC1");

            await server.ToClient.Invoke("GetConnectedClients");
            Assert.Equal(new[] { "PC1" }, server.Next("toClient.GetConnectedClients").Args[0].ToObject<string[]>());

            await server.ToClient.Invoke("Restart", "PC1");
            client.Next("toClient.Restart");
            await server.ToClient.Invoke("broadcastMessageToClient", "admin", "Hallo");
            Assert.Equal("Hallo", (string)client.Next("toClient.BroadcastMessageToClient").Args[1]);

            // Status request: the hub asks the client, the client's answer reaches the server-service.
            await server.ToClient.Invoke("getStatus", "PC1");
            client.Next("toClient.GetStatus");
            await client.ToClient.Invoke("SendStatus", new ClientWithStatus { MachineName = "PC1", ClientStatus = ClientStatus.Online });
            var status = server.Next("toClient.SendClientStatus").Args[0].ToObject<ClientWithStatus>();
            Assert.Equal(ClientStatus.Online, status.ClientStatus);

            // Client -> server messages go to the registered server-service connection.
            await client.ToServer.Invoke("SendClientHeartbeat", "PC1");
            Assert.Equal("PC1", (string)server.Next("toServer.SendClientHeartbeat").Args[0]);

            // User sessions: one machine, and a list of machines; the answer carries the machine name.
            await server.ToClient.Invoke("getUserSessions", "PC1");
            client.Next("toClient.GetUserSessions");
            await server.ToClient.Invoke("getUserSessionsOfMachines", new List<string> { "PC1" });
            client.Next("toClient.GetUserSessions");
            await client.ToClient.Invoke("NotifyUserSessions", new List<UserAccountWithConnectionState> { new UserAccountWithConnectionState { UserAccount = "anna", ConnectionState = "Active" } });
            var sessions = server.Next("toClient.NotifyUserSessions").Args;
            Assert.Equal("anna", sessions[0].ToObject<UserAccountWithConnectionState[]>().Single().UserAccount);
            Assert.Equal("PC1", (string)sessions[1]);

            // A client going away is reported to the server-service as disconnected.
            _connections[1].Stop();
            var gone = server.Next("toServer.SendClientStatus").Args[0].ToObject<ClientWithStatus>();
            Assert.Equal(("PC1", ClientStatus.Disconnected), (gone.MachineName, gone.ClientStatus));
        }

        [Fact]
        public async Task UnknownMachinesAndMissingServerServiceGetTheHubsOwnAnswers()
        {
            var client = await Connect("RegisterClient", "PC1");
            // No server-service registered yet: the client is told to restart its service.
            await client.ToServer.Invoke("SendClient", new ClientDto { MachineName = "PC1" });
            client.Next("toServer.RestartService");

            var server = await Connect("RegisterServerSvc", "SRV");
            await server.ToClient.Invoke("getStatus", "PC9");
            var status = server.Next("toClient.SendClientStatus").Args[0].ToObject<ClientWithStatus>();
            Assert.Equal(("PC9", ClientStatus.Error), (status.MachineName, status.ClientStatus));

            await server.ToClient.Invoke("RestartService", "PC9");
            var restart = server.Next("toClient.NotifyRestartService").Args;
            Assert.Equal((false, "PC9"), ((bool)restart[0], (string)restart[1]));

            await server.ToClient.Invoke("LogOffUsers", "PC9");
            var logOff = server.Next("toClient.notifyLogOffUsers").Args;
            Assert.Empty(logOff[0]);
            Assert.Equal("PC9", (string)logOff[1]);
        }

        [Fact]
        public async Task LicenceHubChecksOutSeatsPerConnectionAndReleasesThemOnDisconnect()
        {
            GetLicenseParams asked = null;
            _licenseService.Setup(x => x.GetLicense(It.IsAny<GetLicenseParams>()))
                .Callback<GetLicenseParams>(p => asked = p)
                .Returns(LicenseGetState.LicenseInformationNotFound);
            _licenseService.Setup(x => x.LicenseCount(17)).Returns(0);

            var connection = new HubConnection(_url);
            _connections.Add(connection);
            var hub = connection.CreateHubProxy("LicenseServerSvcHub");
            await connection.Start(new LongPollingTransport());

            var state = await hub.Invoke<LicenseGetState>("GetLicense", 17, "anna", "127.0.0.1", "VCS");
            Assert.Equal(LicenseGetState.LicenseInformationNotFound, state);
            Assert.Equal(Guid.Parse(connection.ConnectionId), asked.UserId);
            Assert.Equal((17, "anna", "VCS"), (asked.LicenseId, asked.Username, asked.Application));
            Assert.Equal(0, await hub.Invoke<int>("LicenseCount", 17));

            var userId = Guid.Parse(connection.ConnectionId);
            connection.Stop();
            for (var i = 0; i < 100 && _licenseService.Invocations.All(x => x.Method.Name != "LogOffUser"); i++)
                await Task.Delay(100);
            _licenseService.Verify(x => x.LogOffUser(userId), Times.Once);
        }
    }
}
