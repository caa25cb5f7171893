using System;
using System.Configuration;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.ServiceModel;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using Xunit;

// Every test here opens sockets on 127.0.0.1 (run inside `unshare -n`) or changes the shared SYRATO.config.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Communication.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);

        [OperationContract]
        Stream Download(int length);
    }

    [ServiceContract]
    public interface ICounterService
    {
        [OperationContract]
        int Count();
    }

    [ServiceContract]
    public interface INobodyHostsThis
    {
        [OperationContract]
        void Nothing();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EchoService : IEchoService, ICounterService
    {
        private int _count;

        public string Echo(string text) => "Echo: " + text;

        public Stream Download(int length) => new MemoryStream(Enumerable.Range(0, length).Select(x => (byte)x).ToArray());

        public int Count() => ++_count;
    }

    public class CommunicationTests
    {
        private static readonly Uri TestTcpBase = new Uri("net.tcp://127.0.0.1:31392/Test");

        private static Uri ClientSvcPipeUri => new Uri(ServiceAddresses.ClientSvcPipeBase + "/pipe");

        public CommunicationTests()
        {
            RemoveSetting("SELLEZO_ServerAddress");
        }

        private static void RemoveSetting(string key)
        {
            // Only when present: Mono saves an emptied file after removing a key that is not there.
            if (StaticConfig.Configuration.AppSettings.Settings[key] == null)
                return;
            StaticConfig.Configuration.AppSettings.Settings.Remove(key);
            StaticConfig.Configuration.Save(ConfigurationSaveMode.Modified);
        }

        [Fact]
        public void PipeEndpointServesTheLocalCallerBesideATcpBaseAddress()
        {
            // As the ServerService hosts do: one host with a net.tcp and a pipe base address, a relative "pipe" endpoint.
            using (var host = BaseServiceHostFactory.CreateBaseServiceHost(new EchoService(), TestTcpBase, ServiceAddresses.ClientSvcPipeBase))
            {
                host.AddServiceEndpoint(typeof(IEchoService), BindingFactory.CreateNetNamedPipeBinding(), "pipe");
                host.Open();
                Assert.Contains(host.Description.Endpoints, x => x.Address.Uri == ClientSvcPipeUri);
                Assert.Equal("127.0.0.1", ClientSvcPipeUri.Host);

                var channel = ChannelFactoryBuilder.GetPipeFactory<IEchoService>(ClientSvcPipeUri).CreateChannel();
                Assert.Equal("Echo: Hallo", channel.Execute(x => x.Echo("Hallo")));
                Assert.Equal(CommunicationState.Closed, ((ICommunicationObject)channel).State);
            }
        }

        [Fact]
        public void StreamingPipeAndStreamingTcpCarryAFile()
        {
            // As the file service host: a streamed secure TCP endpoint and a streamed pipe endpoint.
            var tcpUri = new Uri(TestTcpBase + "/file");
            using (var host = BaseServiceHostFactory.CreateBaseServiceHost(new EchoService(), TestTcpBase, ServiceAddresses.ClientSvcPipeBase))
            {
                host.AddSecureTcpStreamingEndpoint<IEchoService>(tcpUri);
                host.AddServiceEndpoint(typeof(IEchoService), BindingFactory.CreateNetNamedPipeStreamingBinding(), "pipe");
                host.Open();

                foreach (var factory in new[] { ChannelFactoryBuilder.GetPipeStreamingFactory<IEchoService>(ClientSvcPipeUri), ChannelFactoryBuilder.GetTcpStreamingFactory<IEchoService>(tcpUri) })
                {
                    var copy = new MemoryStream();
                    factory.CreateChannel().Execute(x => x.Download(3_000_000).CopyTo(copy));
                    Assert.Equal(3_000_000, copy.Length);
                    Assert.Equal((byte)(2_999_999 % 256), copy.ToArray().Last());
                }
            }
        }

        [Fact]
        public void SecureTcpEndpointsShareTheirPortAndAreFoundByDiscovery()
        {
            // Two contracts on one port, as the ConnectionInfoService host has them.
            using (var host = BaseServiceHostFactory.CreateBaseServiceHost(new EchoService(), TestTcpBase))
            {
                host.AddSecureTcpEndpoint<IEchoService>(new Uri(TestTcpBase + "/echo"));
                host.AddSecureTcpEndpoint<ICounterService>(new Uri(TestTcpBase + "/counter"));
                host.Open();

                // No SELLEZO_ServerAddress: the address comes from WS-Discovery with the configured scope.
                var factory = ChannelFactoryBuilder.GetTcpFactory<IEchoService>();
                Assert.Equal(new Uri(TestTcpBase + "/echo"), factory.Endpoint.Address.Uri);
                Assert.Equal("Echo: über TCP", factory.CreateChannel().Execute(x => x.Echo("über TCP")));

                var counter = ChannelFactoryBuilder.GetTcpFactory<ICounterService>(new Uri(TestTcpBase + "/counter"));
                Assert.Equal(1, counter.CreateChannel().Execute(x => x.Count()));
                Assert.Equal(2, counter.CreateChannel().Execute(x => x.Count()));
            }
        }

        [Fact]
        public void ServiceNobodyHostsIsNotFound()
        {
            var e = Assert.Throws<EndpointNotFoundException>(() => ChannelFactoryBuilder.GetTcpFactoryWithoutRetry<INobodyHostsThis>());
            Assert.Contains("wurde nicht gefunden", e.Message);
        }

        [Fact]
        public void ConfiguredServerAddressIsUsedAndMendedForTheServerServiceContract()
        {
            try
            {
                ServiceAddresses.SetServerAddress("net.tcp://127.0.0.1:31392/Test/echo");
                Assert.True(ServiceAddresses.TryGetServerAddress<IEchoService>(out var echo));
                Assert.Equal("net.tcp://127.0.0.1:31392/Test/echo", echo.ToString());
                Assert.True(ServiceAddresses.TryGetServerAddress<IClientSvcToServerSvc>(out var server));
                Assert.Equal("net.tcp://127.0.0.1:31392/SELLEZOServer/tcp", server.ToString());

                ServiceAddresses.SetServerAddress("kein Uri");
                Assert.False(ServiceAddresses.TryGetServerAddress<IEchoService>(out var none));
                Assert.Null(none);
            }
            finally
            {
                RemoveSetting("SELLEZO_ServerAddress");
            }

            Assert.False(ServiceAddresses.TryGetServerAddress<IEchoService>(out _));
        }

        [Fact]
        public void DiscoveryScopeComesFromTheConfigWithVariablesExpanded()
        {
            var settings = StaticConfig.Configuration.AppSettings.Settings;
            try
            {
                Environment.SetEnvironmentVariable("SELLEZO_TEST_SITE", "filiale7");
                settings["SELLEZO_Scope"].Value = "http://%SELLEZO_TEST_SITE%/";
                Assert.Equal(new Uri("http://filiale7/"), ServiceAddresses.DiscoveryUri());

                settings["SELLEZO_Scope"].Value = "kein Uri";
                Assert.Equal(new Uri("http://standard/"), ServiceAddresses.DiscoveryUri());

                // A missing scope is written to SYRATO.config with the default.
                settings.Remove("SELLEZO_Scope");
                Assert.Equal(new Uri("http://standard/"), ServiceAddresses.DiscoveryUri());
                Assert.Equal("http://standard/", settings["SELLEZO_Scope"].Value);
            }
            finally
            {
                settings.Remove("SELLEZO_Scope");
                settings.Add("SELLEZO_Scope", "http://standard/");
                StaticConfig.Configuration.Save(ConfigurationSaveMode.Modified);
            }
        }

        [Fact]
        public void ClientCertificatesOutsideTheAllowListAreRefused()
        {
            // The build makes a self-signed certificate: it loads with its key, but is not one of the two allowed ones.
            var certificate = CertificateLoader.CommunicationCertificateOld;
            Assert.True(certificate.HasPrivateKey);

            var validator = new CustomClientCertificateValidator();
            Assert.Equal("Zugriff verweigert!", Assert.Throws<SecurityTokenValidationException>(() => validator.Validate(certificate)).Message);
            Assert.Throws<ArgumentNullException>(() => validator.Validate(null));
        }

        [Fact]
        public void CertificateWatcherWithoutAWindowsEventLogOnlyWarns()
        {
            CertificateDeletedEventLogWatcher.CreateWatcher();
        }
    }
}
