using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using Moq;
using Newtonsoft.Json;
using SYRATO.SELLEZO.ClientComponents_;
using SYRATO.SELLEZO.ClientService;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedComponents_;
using ServiceInfo = SYRATO.SELLEZO.SharedContracts_.DataContracts.ServiceInfo;
using Xunit;

namespace DiscoveryCli.Tests
{
    [ServiceContract]
    public interface IDiscoveryTestSvc
    {
        [OperationContract]
        string Ping();
    }

    [ServiceContract]
    public interface IFilialeTestSvc
    {
        [OperationContract]
        string Ping();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class TestSvc : IDiscoveryTestSvc, IFilialeTestSvc
    {
        public string Ping() => "pong";
    }

    /// <summary>The server contract the ClientService looks for; no call reaches it.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ServerTestSvc : IClientSvcToServerSvc
    {
        public bool Connect(string machineName, SYRATO.SELLEZO.SharedContracts_.DataContracts.ClientStatus status) => true;
        public void Disconnect(string machineName) { }
        public void SendClient(SYRATO.SELLEZO.SharedContracts_.DataContracts.ClientDto client) { }
        public void TaskEventRecordWritten(SYRATO.SELLEZO.SharedContracts_.DataContracts.TaskEventRecordDto taskEventRecord) { }
        public void BroadcastMessageToServer(string user, string message) { }
        public void SendClientStatus(SYRATO.SELLEZO.SharedContracts_.DataContracts.ClientWithStatus clientWithStatus) { }
        public void SendInstalledSyratoSoftwares(IEnumerable<SYRATO.SELLEZO.SharedContracts_.DataContracts.SoftwareDto> softwareDtos, string machineName) { }
        public void SendAdminUserUsageInfo(SYRATO.SELLEZO.SharedContracts_.DataContracts.AdminUserUsageInfo adminUserUsageInfo) { }
    }

    /// <summary>
    /// Two WCF hosts that answer WS-Discovery probes: a SELLEZO one made as the services make theirs (SYRATO.SELLEZO.Communication's
    /// host factory, secure net.tcp endpoint, scope from SYRATO.config) and an http one with its own scope.
    /// </summary>
    public sealed class DiscoverableHosts : IDisposable
    {
        public const string SellezoAddress = "net.tcp://127.0.0.1:31371/DiscoveryCliTest/tcp";
        public const string FilialeAddress = "http://localhost:31372/Filiale";
        private readonly ServiceHost _sellezo;
        private readonly ServiceHost _filiale;

        public DiscoverableHosts()
        {
            _sellezo = BaseServiceHostFactory.CreateBaseServiceHost(new TestSvc(), new Uri("net.tcp://127.0.0.1:31371/DiscoveryCliTest"));
            _sellezo.AddSecureTcpEndpoint<IDiscoveryTestSvc>(new Uri(SellezoAddress));
            _sellezo.Open();

            _filiale = new ServiceHost(new TestSvc(), new Uri(FilialeAddress));
            _filiale.AddServiceEndpoint(typeof(IFilialeTestSvc), new BasicHttpBinding(), string.Empty)
                .Behaviors.Add(new EndpointDiscoveryBehavior { Scopes = { new Uri("http://filiale/") } });
            _filiale.AddServiceDiscovery();
            _filiale.Open();
        }

        public void Dispose()
        {
            _sellezo.Close();
            _filiale.Close();
        }
    }

    public class DiscoveryCliTests : IClassFixture<DiscoverableHosts>
    {
        private const string Standard = "http://standard/";

        /// <summary>The CLI's own output folder (WcfDiscoveryHelperCli/bin/&lt;configuration&gt;), next to this test's.</summary>
        private static readonly string CliFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../WcfDiscoveryHelperCli/bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name));

        private static (int ExitCode, List<ServiceInfo> Found, string Error) RunCli(params string[] args)
        {
            var startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(CliFolder, "WcfDiscoveryHelperCli.exe") }.Concat(args).Select(x => "\"" + x + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return (process.ExitCode, process.ExitCode == 0 ? JsonConvert.DeserializeObject<List<ServiceInfo>>(output) : null, error.Result + output);
            }
        }

        /// <summary>
        /// The client service's endpoints directory as the ClientService opens it (SYRATO.SELLEZO.ClientService over SYRATO.SELLEZO.ClientComponents and SYRATO.SELLEZO.SharedComponents); the
        /// server address comes from SELLEZO_ServerAddress in SYRATO.config.
        /// </summary>
        private static ClientSvcSignalR OpenEndpointsDirectory()
        {
            var clientSvc = new ClientSvcSignalR(Mock.Of<IClientInformationBuilder>(), Mock.Of<ISoftwareBuilder>(), Mock.Of<ITaskScheduler>(), Mock.Of<IWindowsAccount>());
            clientSvc.OpenEndpointsClientService(new EndpointsClientService(clientSvc, new ServiceInfoCollector()));
            return clientSvc;
        }

        /// <summary>What the endpoints directory answers for the server at 127.0.0.1.</summary>
        private static List<ServiceInfo> DirectoryList() => new ServiceInfoCollector().Collect(Standard, "127.0.0.1");

        private static bool Has(IEnumerable<ServiceInfo> found, string contract, string address, string scope) =>
            found.Any(x => x.ContractTypeName == contract && x.EndpointAddress == address && x.Scope == scope);

        [Fact]
        public void WithoutFilters_FindsTheDiscoverableHostsAndTheEndpointsDirectory()
        {
            var directory = OpenEndpointsDirectory();
            try
            {
                var result = RunCli("Filters");

                Assert.Equal(0, result.ExitCode);
                Assert.True(Has(result.Found, "IDiscoveryTestSvc", DiscoverableHosts.SellezoAddress, Standard));
                Assert.True(Has(result.Found, "IFilialeTestSvc", DiscoverableHosts.FilialeAddress, "http://filiale/"));
                // The directory lists the server's services with the host of SELLEZO_ServerAddress.
                Assert.True(Has(result.Found, "IAuthentication", "https://127.0.0.1:31346/AuthenticationServer", Standard));
                Assert.All(DirectoryList(), x => Assert.True(Has(result.Found, x.ContractTypeName, x.EndpointAddress, Standard)));
            }
            finally
            {
                directory.DisconnectSignalR();
            }
        }

        [Fact]
        public void EachFilter_KeepsOnlyMatchingServices()
        {
            var directory = OpenEndpointsDirectory();
            try
            {
                // Interface: exact name without case, list separated by space, comma or semicolon.
                var byInterface = RunCli("--interfaceFilter", "ifilesvc IDiscoveryTestSvc");
                Assert.Equal(new[] { "IDiscoveryTestSvc", "IFileSvc" }, byInterface.Found.Select(x => x.ContractTypeName).Distinct().OrderBy(x => x));

                // Scope: exact and case-sensitive, so "http://Filiale/" finds nothing.
                var byScope = RunCli("-s", "http://filiale/;http://Filiale/");
                Assert.Equal(new[] { DiscoverableHosts.FilialeAddress }, byScope.Found.Select(x => x.EndpointAddress).Distinct());

                // Address: part of the endpoint address, without case.
                var byAddress = RunCli("--ipAdressFilter", "LOCALHOST,:31342/");
                Assert.Equal(new[] { "IFileSvc", "IFilialeTestSvc" }, byAddress.Found.Select(x => x.ContractTypeName).Distinct().OrderBy(x => x));

                // Scheme: the scheme of the address; "http" does not take "https".
                var byScheme = RunCli("-t", "https");
                Assert.All(byScheme.Found, x => Assert.StartsWith("https://", x.EndpointAddress));
                Assert.Equal(3, byScheme.Found.Select(x => x.EndpointAddress).Intersect(DirectoryList().Select(x => x.EndpointAddress)).Count());
            }
            finally
            {
                directory.DisconnectSignalR();
            }
        }

        [Fact]
        public void WithoutDirectory_AScopeIsAskedForByUdpBroadcast()
        {
            // No endpoints directory is open: the CLI sends each scope of the filter to port 31347, where the
            // ServerService's listener answers its own scope with the server's service list.
            _ = new UdpBroadcastDiscoveryListener(new ServiceInfoCollector(), null, null).Start();

            var result = RunCli("-s", Standard);

            Assert.Equal(0, result.ExitCode);
            // A ServerService test in the same namespace may hold the port first; its answer has IFileSvc too.
            Assert.True(Has(result.Found, "IFileSvc", "net.tcp://127.0.0.1:31342/FileServer/tcp", Standard), result.Error);
            Assert.True(Has(result.Found, "IDiscoveryTestSvc", DiscoverableHosts.SellezoAddress, Standard));
            Assert.DoesNotContain(result.Found, x => x.Scope != Standard);
        }

        [Fact]
        public void ClientService_WithoutServerAddress_FindsTheServerByDiscovery()
        {
            // SELLEZO_ServerAddress empty (in memory only); a scope of its own keeps other tests' servers out.
            var settings = StaticConfig.Configuration.AppSettings.Settings;
            var serverAddress = settings["SELLEZO_ServerAddress"].Value;
            settings["SELLEZO_ServerAddress"].Value = string.Empty;
            settings["SELLEZO_Scope"].Value = "http://clientsvc-test/";
            var server = BaseServiceHostFactory.CreateBaseServiceHost(new ServerTestSvc(), new Uri("net.tcp://localhost:31373/SELLEZOServer"));
            try
            {
                server.AddSecureTcpEndpoint<IClientSvcToServerSvc>(new Uri("net.tcp://localhost:31373/SELLEZOServer/tcp"));
                server.Open();

                var clientSvc = new ClientSvcSignalR(Mock.Of<IClientInformationBuilder>(), Mock.Of<ISoftwareBuilder>(), Mock.Of<ITaskScheduler>(), Mock.Of<IWindowsAccount>());

                Assert.Equal("http://clientsvc-test/", clientSvc.GetScope());
                Assert.Equal("localhost", clientSvc.GetServerAddressHost());
            }
            finally
            {
                settings["SELLEZO_ServerAddress"].Value = serverAddress;
                settings["SELLEZO_Scope"].Value = Standard;
                server.Close();
            }
        }

        [Fact]
        public void UnknownOption_GivesTheParseErrorExitCode()
        {
            var result = RunCli("Filters", "--bogus", "x");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("Option 'bogus' is unknown.", result.Error);
        }

        [Fact]
        public void Caller_RunsTheCliWithItsFiltersAndReadsItsJson()
        {
            var found = new SYRATO.WcfDiscoveryHelper.WcfDiscoveryHelperCaller().CallHelper(CliFolder, new[] { "IDiscoveryTestSvc", "IFilialeTestSvc" }, null, new[] { "127.0.0.1" }, new[] { "net.tcp" }).ToList();

            var service = Assert.Single(found);
            Assert.Equal(DiscoverableHosts.SellezoAddress, service.EndpointAddress);
            Assert.Equal("IDiscoveryTestSvc", service.ContractTypeName);
            Assert.Equal(Standard, service.Scope);
        }
    }
}
