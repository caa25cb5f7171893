using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.LicensingContracts_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.VvwApiClients.Contracts.DataContracts;
using SYRATO.VvwApiClients.Contracts.OperationContracts;
using Xunit;
using File = System.IO.File;
using Pcs = SYRATO.PCSv2Clients.SharedContracts;
using Moq;

namespace SYRATO.SELLEZO.ServerComponents.Tests
{
    /// <summary>
    /// The server's setup store. Newtonsoft.Json.dll (Authenticode-signed by its publisher) plays a signed
    /// setup, SimpleInjector.dll an unsigned one.
    /// </summary>
    [Collection("ServerComponents")]
    public class FileStoreTests
    {
        private static readonly string Directory = Path.GetDirectoryName(typeof(FileStoreTests).Assembly.Location);
        private static readonly string Signed = Path.Combine(Directory, "Newtonsoft.Json.dll");
        private readonly ServerComponentsFixture _fixture;
        private readonly IFileStore _store;

        public FileStoreTests(ServerComponentsFixture fixture)
        {
            _fixture = fixture;
            _store = fixture.Container.GetInstance<IFileStore>();
        }

        private FileInformationDto Add(string fileName)
        {
            var id = _store.Upload(File.OpenRead(Signed));
            return _store.AddOrUpdateFileInformation(new SimpleFileInformation { Id = id, FileName = fileName, Alias = fileName, Parameters = "/quiet", IsUploadManually = true });
        }

        private FileStore Reloaded() => new FileStore(_fixture.Container.GetInstance<IQueryProcessor>(),
            _fixture.Container.GetInstance<ICommandProcessor>(), _fixture.Container.GetInstance<IProductInfoManager>());

        [Fact]
        public void StoresSignedSetupsWithVersionHashAndProductAndRefusesUnsignedOnes()
        {
            var info = Add("SellezoClient_Setup.exe");

            var version = FileVersionInfo.GetVersionInfo(Signed);
            Assert.Equal(new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart), info.FileVersionComputed);
            Assert.Equal(SHA256.Create().ComputeHash(File.ReadAllBytes(Signed)), info.Sha256Hash);
            Assert.Equal(new[] { "SELLEZO Client" }, info.SyratoProducts);
            Assert.Equal(("/quiet", true), (info.Parameters, info.IsUploadManually));
            Assert.Equal(info.Id, _store.GetNewestSellezoClientInStore().Id);
            using (var download = new MemoryStream())
            {
                _store.Download(info.Id).CopyTo(download);
                Assert.Equal(File.ReadAllBytes(Signed), download.ToArray());
            }
            Assert.Contains(Reloaded().FileInformations, x => x.Id == info.Id && x.SyratoProducts.Contains("SELLEZO Client"));

            // An unsigned file fails the integrity check: it is not registered and not offered for download.
            var unsigned = Guid.NewGuid();
            Assert.ThrowsAny<Exception>(() => _store.Upload(File.OpenRead(Path.Combine(Directory, "SimpleInjector.dll")), unsigned));
            Assert.Throws<ArgumentOutOfRangeException>(() => _store.AddOrUpdateFileInformation(new SimpleFileInformation { Id = unsigned, FileName = "SellezoClient_X.exe" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => _store.Download(unsigned));

            // Clean-up deletes files the database does not know and keeps the others.
            Assert.True(_store.ExistsPhysical(unsigned));
            _store.CleanUpSyratoSellezoServerFileStore();
            Assert.False(_store.ExistsPhysical(unsigned));
            Assert.True(_store.ExistsPhysical(info.Id));

            _store.Remove(info.Id);
            Assert.False(_store.ExistsPhysical(info.Id));
            Assert.DoesNotContain(Reloaded().FileInformations, x => x.Id == info.Id);
        }

        [Fact]
        public void KeepsTheSetupsOfTheLastTwoWeeksOrAtLeastTheThreeNewestPerProduct()
        {
            var now = DateTime.Now;
            var files = new[] { 1, 3, 20, 30, 40 }.Select(days =>
            {
                var info = Add($"Desktop_{days}.exe");
                info.TimeStamp = now.AddDays(-days);
                return info;
            }).ToList();
            var other = Add("SellezoClient_Alt.exe");
            other.TimeStamp = now.AddDays(-100);

            _store.DeleteOldSetupsFromDbFileStore(_fixture.Container.GetInstance<IProductInfoManager>().GetSyratoProducts(), files.Concat(new[] { other }).ToList());

            // Two are younger than 14 days; the newest older one fills up to three. The only client setup stays.
            Assert.Equal(new[] { true, true, true, false, false }, files.Select(x => _store.ExistsPhysical(x.Id)));
            Assert.True(_store.ExistsPhysical(other.Id));
            Assert.Equal(4, Reloaded().FileInformations.Count(x => files.Concat(new[] { other }).Any(y => y.Id == x.Id)));
            foreach (var id in files.Take(3).Select(x => x.Id).Concat(new[] { other.Id }))
                _store.Remove(id);
        }

        [Fact]
        public void AutoUpdateLoadsANewerClientSetupIntoTheStoreOnlyWhenThePortalEnablesIt()
        {
            var version = FileVersionInfo.GetVersionInfo(Signed);
            var client = new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
            var enabledOsaId = Guid.Empty;
            var downloads = 0;
            // The download portal: newest versions and the client setup, for the one OSA it has enabled.
            using (var portal = new LoopbackHttp((request, response) =>
            {
                if (request.QueryString["osaId"] != enabledOsaId.ToString())
                    response.StatusCode = 401;
                else if (request.Url.AbsolutePath == "/GetNewestClientAndServerVersion")
                    return Encoding.UTF8.GetBytes($"{{\"Client\":{{\"Major\":{client.Major},\"Minor\":{client.Minor},\"Build\":{client.Build},\"Revision\":{client.Revision}}},\"Server\":{{}}}}");
                else if (request.Url.AbsolutePath == "/DownloadClient")
                {
                    downloads++;
                    response.AddHeader("Content-Disposition", "attachment; filename=SellezoClient_Setup.exe");
                    return File.ReadAllBytes(Signed);
                }
                return new byte[0];
            }))
            {
                _fixture.ConfigReader.SetupGet(x => x.SellezoDownloadPortalAddress).Returns(new Uri(portal.Url));

                // Not enabled for this OSA: versions 0.0.0.0, nothing is downloaded.
                var disabled = new AutoUpdateManager(_store, _fixture.EvsaNex.Object, _fixture.ConfigReader.Object);
                Assert.Equal(new Version(0, 0, 0, 0), disabled.NewestVersions.Client.AsSystemDotVersion());
                disabled.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                Assert.Equal(0, downloads);

                enabledOsaId = _fixture.EvsaNex.Object.OsaId;
                var manager = new AutoUpdateManager(_store, _fixture.EvsaNex.Object, _fixture.ConfigReader.Object);
                Assert.Equal(client, manager.NewestVersions.Client.AsSystemDotVersion());
                manager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                var stored = _store.GetNewestSellezoClientInStore();
                Assert.Equal(("SellezoClient_Setup.exe", client), (stored.FileName, stored.FileVersionComputed));

                // The store already holds that version: no second download.
                manager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                Assert.Equal(1, downloads);
                _store.Remove(stored.Id);
            }
        }

        [Fact]
        public void OffersTheCountrysReleasesOfLicensedProductsThatTheStoreDoesNotHoldYet()
        {
            Guid desktop = Guid.NewGuid(), desktopSwiss = Guid.NewGuid(), client = Guid.NewGuid(), newSetup = Guid.NewGuid();
            var held = Add("Desktop_5.0.exe");
            string Mapping(Guid id) => $"[{{\"ApplicationId\":110000,\"VvwId\":\"{id}\"}},{{\"ApplicationId\":195100,\"VvwId\":\"{client}\"}}]";
            _fixture.Pcs.Setup(x => x.GetCommonConfiguration("ProductId2VvwId")).Returns(new Pcs.CommonConfiguration { Config = Mapping(desktop) });
            _fixture.Pcs.Setup(x => x.GetCommonConfiguration("ProductId2VvwIdSchweiz")).Returns(new Pcs.CommonConfiguration { Config = Mapping(desktopSwiss) });
            var ols = new Mock<IOnlineLicenseServiceSellezo>();
            ols.Setup(x => x.GetCustomerCountry(It.Is<OsaSellezoDto>(o => o.SellezoId == "SZ-4711"))).Returns("CH");
            var vvw = new Mock<IVvwClient>();
            vvw.Setup(x => x.GetSoftware()).Returns(new[]
            {
                new Software { Id = desktop, Name = "Desktop", Type = "Product" }, new Software { Id = desktopSwiss, Name = "Desktop CH", Type = "Product" },
                new Software { Id = client, Name = "SELLEZO Client", Type = "Tool" }
            });
            FindUpdatesParam asked = null;
            vvw.Setup(x => x.FindUpdates(It.IsAny<FindUpdatesParam>())).Callback<FindUpdatesParam>(p => asked = p).Returns(new[]
            {
                new ProductRelease { ProductId = desktopSwiss, ProductName = "Desktop CH", Version = "5.1", File = new SYRATO.VvwApiClients.Contracts.DataContracts.File { FileId = newSetup } },
                new ProductRelease { ProductId = desktopSwiss, ProductName = "Desktop CH", Version = "5.0", File = new SYRATO.VvwApiClients.Contracts.DataContracts.File { FileId = held.Id } },
                new ProductRelease { ProductId = desktopSwiss, ProductName = "Desktop CH", Version = "4.9" }
            });
            var setups = new SetupProvider(vvw.Object, _store, _fixture.EvsaNex.Object, _fixture.Container.GetInstance<IQueryProcessor>(),
                _fixture.Container.GetInstance<IProductInfoManager>(), ols.Object, _fixture.Container.GetInstance<IPCSv2Client>());

            var offers = setups.GetOffers(true);

            // Swiss customer: the Swiss Desktop release; tools are not asked for; only a setup the store lacks is offered.
            Assert.Equal(new[] { (desktopSwiss, "0.0.0.0") }, asked.Products.Select(x => (x.SoftwareId, x.Version)));
            Assert.Equal(("SZ-4711", _fixture.EvsaNex.Object.OsaId.ToString()), (asked.CustomerId.SellezoId, asked.CustomerId.OsaId));
            Assert.Equal(new[] { (newSetup, "5.1") }, offers.Select(x => (x.SetupId, x.Version)));
            _store.Remove(held.Id);
        }
    }
}
