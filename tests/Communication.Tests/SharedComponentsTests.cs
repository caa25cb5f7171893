using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using LazyCache;
using SimpleInjector;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.SharedComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;

namespace Communication.Tests
{
    public class RepositoryTestData
    {
        public List<string> Tasks { get; set; }

        public int Version { get; set; }
    }

    [DataContract]
    public class SignedTestPackage
    {
        [DataMember]
        public string Customer { get; set; }

        [DataMember]
        public List<int> Licenses { get; set; }
    }

    public class SharedComponentsTests
    {
        private static readonly string RepositoryDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SYRATO SELLEZO");

        [Fact]
        public void FileRepositoryKeepsOneJsonFilePerTypeAndRecoversFromLeftovers()
        {
            var repository = new FileRepository();
            var file = Path.Combine(RepositoryDir, nameof(RepositoryTestData) + ".json");
            var temp = Path.Combine(RepositoryDir, nameof(RepositoryTestData) + "_temp.json");

            repository.Save(new RepositoryTestData { Tasks = new List<string> { "\\SYRATO\\Update", "\\SYRATO\\Backup" }, Version = 3 });
            var loaded = repository.Load<RepositoryTestData>();
            Assert.Equal(new[] { "\\SYRATO\\Update", "\\SYRATO\\Backup" }, loaded.Tasks);
            Assert.False(File.Exists(temp));

            // A temp file left by an interrupted Save is taken as the newer state.
            File.WriteAllText(temp, "{\"Tasks\":[\"\\\\SYRATO\\\\Neu\"],\"Version\":4}");
            Assert.Equal(4, repository.Load<RepositoryTestData>().Version);
            Assert.False(File.Exists(temp));

            // A temp file cut off while a Save was writing it does not replace the saved file.
            File.WriteAllText(temp, "{\"Tasks\":[\"\\\\SYRATO");
            Assert.Equal(4, repository.Load<RepositoryTestData>().Version);
            File.Delete(temp);

            File.WriteAllText(file, "kaputt");
            var fallback = repository.Load<RepositoryTestData>();
            Assert.Null(fallback.Tasks);
            Assert.Equal(0, fallback.Version);
            File.Delete(file);
        }

        [Fact]
        public void LicencePackageHashAndBinarySerializer()
        {
            Assert.Equal("ddaf35a193617aba", BitConverter.ToString(HashGenerator.GetHash(Encoding.ASCII.GetBytes("abc"))).Replace("-", "").Substring(0, 16).ToLowerInvariant());
            Assert.Equal(64, HashGenerator.GetHash(new byte[0]).Length);

            var bytes = BinarySerializer.Serialize(new SignedTestPackage { Customer = "Müller GmbH", Licenses = new List<int> { 7, 8 } });
            var copy = BinarySerializer.Deserialize<SignedTestPackage>(bytes);
            Assert.Equal("Müller GmbH", copy.Customer);
            Assert.Equal(new[] { 7, 8 }, copy.Licenses);
            Assert.Equal(bytes, BinarySerializer.Serialize(copy));
        }

        [Fact]
        public void AuthKeyIsASaltedBCryptHashOfPrefixAndJson()
        {
            IAuthKeyGenerator generator = new AuthKeyGenerator();
            var key = generator.GetAuthKey("prefix", "{\"OsaId\":1}");

            Assert.True(BCrypt.Net.BCrypt.Verify("prefix{\"OsaId\":1}", key));
            Assert.False(BCrypt.Net.BCrypt.Verify("prefix{\"OsaId\":2}", key));
            Assert.Contains("$04$", key);
            Assert.NotEqual(key, generator.GetAuthKey("prefix", "{\"OsaId\":1}"));
        }

        [Theory]
        [InlineData(528040, "4.8 or later")]
        [InlineData(461808, "4.7.2")]
        [InlineData(461807, "4.7.1")]
        [InlineData(378389, "4.5")]
        [InlineData(378388, "No 4.5 or later version detected")]
        public void NetFrameworkReleaseKeysMapToVersions(int releaseKey, string version)
        {
            var mapper = new NetFrameworkVersionMapper();
            Assert.Equal(version, mapper.CheckFor45PlusVersion(releaseKey));

            var chart = mapper.DictionaryKeyConverter(new[] { new NetFramworkChartInformation { Amount = 5, LabelText = releaseKey } });
            Assert.Equal(5, chart.Single().Amount);
            Assert.Equal(version, chart.Single().LabelText);
        }

        private static SyratoHashcode Hashcode(string[] products, string[] neuanlageAuftrag = null, string[] updateFahrzeug = null, string[] updateAdresse = null)
        {
            List<string> List(string[] x) => (x ?? new string[0]).ToList();
            return new SyratoHashcode
            {
                Products = List(products), NeuanlageAuftrag = List(neuanlageAuftrag), NeuanlageFahrzeug = List(null), NeuanlageAdresse = List(null),
                UpdateAuftrag = List(null), UpdateFahrzeug = List(updateFahrzeug), UpdateAdresse = List(updateAdresse)
            };
        }

        [Fact]
        public void HashcodesAskingForVcsOrForProductsOutsideTheirListAreChecked()
        {
            var vcs = Hashcode(new[] { "VCS" }, neuanlageAuftrag: new[] { "vcs" });
            var covered = Hashcode(new[] { "JPS", "TCS" }, updateAdresse: new[] { "jps" });
            var missing = Hashcode(new[] { "JPS" }, updateFahrzeug: new[] { "TCS" });

            var toCheck = new SyratoHashcodeManager().SyratoHashcodesToCheck(new[] { vcs, covered, missing });

            Assert.Equal(new[] { vcs, missing }, toCheck);
            Assert.Equal("JPS", covered.UpdateAdresse.Single());
        }

        [Fact]
        public void ServiceInfoCollectorPublishesTheServerEndpointsUnderTheServerIp()
        {
            var infos = new ServiceInfoCollector().Collect("http://standard/", "10.1.2.3");

            Assert.Equal(7, infos.Count);
            Assert.All(infos, x => Assert.Equal("10.1.2.3", new Uri(x.EndpointAddress).Host));
            Assert.All(infos, x => Assert.Equal("http://standard/", x.Scope));
            Assert.Contains(infos, x => x.ContractTypeName == "IFileSvc" && x.EndpointAddress == "net.tcp://10.1.2.3:31342/FileServer/tcp");
            Assert.Equal(2, infos.Count(x => x.ContractTypeName == "IAuthentication"));
        }

        [Fact]
        public void SoftwareEntriesAreTruncated()
        {
            var software = new List<SoftwareDtoWithInstallPath>
            {
                new SoftwareDtoWithInstallPath { Name = "Framework", Publisher = null, Version = "4.8", InstallLocation = "C:\\Programme\\Framework" }
            }.TurncateSoftwareEntries(5);

            Assert.Equal("Frame", software[0].Name);
            Assert.Null(software[0].Publisher);
            Assert.Equal("4.8", software[0].Version);
            Assert.Equal("C:\\Programme\\Framework", software[0].InstallLocation);
        }

        [Fact]
        public void WatchdogFindsTheEndpointsInSharedMemoryAndASecondInstanceIsRefused()
        {
            var serviceName = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "UnknownServiceName";
            var provider = new WatchdogInfoProvider(new CachingService());

            using (var view = MemoryMappedFile.OpenExisting($@"Global\{serviceName}-MemoryMappedFile").CreateViewStream())
            {
                var json = new BinaryReader(view).ReadString();
                Assert.Contains("\"Name\":\"FileService\"", json);
                Assert.Contains("net.tcp://127.0.0.1:31338/SELLEZOServer/tcp", json);
                Assert.Contains("\"ConnectedClients\":[]", json);
            }

            Assert.Throws<IOException>(() => new WatchdogInfoProvider(new CachingService()));
            provider.WriteTimestampToSharedMemory();
        }

        [Fact]
        public void MailsGoToTheMailServiceAndItsFailureIsOnlyLogged()
        {
            var requests = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:31395/");
            listener.Start();
            var serve = Task.Run(() =>
            {
                var context = listener.GetContext();
                requests.Add(context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                context.Response.StatusCode = 200;
                context.Response.Close();
            });

            var sender = new MailSender();
            sender.SendReleaseProcessStatusMailToSyrato("Betreff", "Text", "2.1", string.Empty);
            sender.SendMailToSyrato("Offene Registrierungen", "3 offen");
            serve.Wait(TimeSpan.FromSeconds(10));
            listener.Close();

            var request = Assert.Single(requests);
            Assert.StartsWith("/api/mail ", request);
            Assert.Contains("lizenz@vendor.example", request);
            Assert.Contains("\"Subject\":\"Offene Registrierungen\"", request);

            sender.SendMailToSyrato("Niemand hört zu", "kein Dienst");
        }

        [Fact]
        public void ModuleLoaderRegistersTheSharedComponents()
        {
            var container = new Container();
            container.LoadModules(AppDomain.CurrentDomain.BaseDirectory, "SYRATO.SELLEZO.SharedComponents.dll");

            Assert.IsType<ServiceInfoCollector>(container.GetInstance<IServiceInfoCollector>());
            Assert.Same(container.GetInstance<IFileRepository>(), container.GetInstance<IFileRepository>());
            Assert.IsType<AuthKeyGenerator>(container.GetInstance<IAuthKeyGenerator>());
            Assert.IsType<NetFrameworkVersionMapper>(container.GetInstance<INetFrameworkVersionMapper>());
        }
    }
}
