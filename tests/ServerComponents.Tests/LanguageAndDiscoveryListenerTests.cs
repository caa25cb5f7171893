using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LazyCache;
using Moq;
using Newtonsoft.Json;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    [Collection("ServerComponents")]
    public class LanguageAndDiscoveryListenerTests
    {
        private readonly ServerComponentsFixture _fixture;

        public LanguageAndDiscoveryListenerTests(ServerComponentsFixture fixture)
        {
            _fixture = fixture;
        }

        private static Language Language(string code, string name) => new Language { Shortcut = code, Name = name, NativeName = name, Direction = "ltr" };

        [Fact]
        public void LanguagesComeFromPcsv2ItsOfflineCopyOrTheGermanFallback()
        {
            var languageInfo = new LanguageInfo
            {
                AllSupportedLanguages = new List<Language> { Language("fr", "Französisch"), Language("de", "Deutsch"), Language("en", "Englisch") },
                LanguageCodesOfDefaultLanguages = new List<string> { "de", "en" }
            };
            _fixture.Pcs.Setup(x => x.GetCommonConfigurations()).Returns(new[] { new CommonConfiguration { Name = "Languages", Config = JsonConvert.SerializeObject(languageInfo) } });
            var languages = _fixture.Container.GetInstance<ILanguageManager>();

            Assert.Equal(new[] { "de", "en" }, languages.GetDefaultLanguages().Select(x => x.Shortcut));
            languages.UpdateLanguagesForTranslation(new[] { new LanguageForTranslation { LanguageCode = "fr" }, new LanguageForTranslation { LanguageCode = "de" } });
            Assert.Equal(new[] { ("Deutsch", true), ("Englisch", false), ("Französisch", true) },
                languages.GetLanguagesWithActiveFlag().Select(x => (x.Language.Name, x.IsActive)));
            Assert.Equal(new[] { "de", "fr" }, languages.GetActiveLanguages().Select(x => x.Shortcut));

            // PCSv2 unreachable: the decorator answers from the copy it stored after the last good call ...
            var unreachable = new Mock<IPCSv2Client>();
            unreachable.Setup(x => x.GetCommonConfigurations()).Throws(new TimeoutException());
            var offline = new PCSv2ClientDecorator(unreachable.Object, _fixture.Container.GetInstance<IQueryProcessor>(),
                _fixture.Container.GetInstance<ICommandProcessor>(), new CachingService());
            var queries = _fixture.Container.GetInstance<IQueryProcessor>();
            var commands = _fixture.Container.GetInstance<ICommandProcessor>();
            Assert.Equal(new[] { "de", "en" }, new LanguageManager(offline, queries, commands).GetDefaultLanguages().Select(x => x.Shortcut));
            // ... and without that copy only German is offered.
            Assert.Equal(new[] { "de" }, new LanguageManager(unreachable.Object, queries, commands).GetDefaultLanguages().Select(x => x.Shortcut));
        }

        [Fact]
        public async Task DiscoveryListenerAnswersABroadcastOfItsScopeWithTheServiceList()
        {
            var collector = Mock.Get(_fixture.Container.GetInstance<SYRATO.SELLEZO.OperationContracts_.Shared.IServiceInfoCollector>());
            collector.Setup(x => x.Collect("http://standard/", "127.0.0.1")).Returns(new List<ServiceInfo>
            {
                new ServiceInfo { ContractTypeName = "IConnectionInfoServiceClient", EndpointAddress = "net.tcp://127.0.0.1:31339/ConnectionInfoService/client", Scope = "http://standard/" },
                new ServiceInfo { ContractTypeName = "IFileSvc", EndpointAddress = "net.tcp://127.0.0.1:31342/FileServer/tcp", Scope = "http://standard/" }
            });
            var listening = _fixture.Container.GetInstance<IUdpBroadcastDiscoveryListener>().Start();

            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { EnableBroadcast = true })
            {
                udp.Client.ReceiveTimeout = 5000;
                var listener = new IPEndPoint(IPAddress.Parse("127.255.255.255"), 31347);
                var request = Encoding.UTF8.GetBytes("http://standard/");
                udp.Send(request, request.Length, listener);
                IPEndPoint from = null;
                var answer = JsonConvert.DeserializeObject<List<ServiceInfo>>(Encoding.UTF8.GetString(udp.Receive(ref from)));
                Assert.Equal(new[] { "IConnectionInfoServiceClient", "IFileSvc" }, answer.Select(x => x.ContractTypeName));
                Assert.False(listening.IsFaulted);

                // Another scope (or the same text with a line break) gets no answer.
                udp.Client.ReceiveTimeout = 1000;
                foreach (var other in new[] { "http://filiale/", "http://standard/\n" })
                {
                    request = Encoding.UTF8.GetBytes(other);
                    udp.Send(request, request.Length, listener);
                    Assert.Throws<SocketException>(() => udp.Receive(ref from));
                }
            }
        }
    }
}
