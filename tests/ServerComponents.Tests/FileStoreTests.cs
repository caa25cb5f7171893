using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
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

        /// <summary>
        /// Plays the SELLEZO download portal: the newest versions and the client setup, for one enabled OSA.
        /// </summary>
        private sealed class DownloadPortal : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url = $"http://127.0.0.1:{SignalRHubTests.FreePort()}/portal/";
            public Guid EnabledOsaId;
            public Version Client;
            public int Downloads;

            public DownloadPortal()
            {
                _listener.Prefixes.Add(Url);
                _listener.Start();
                new Thread(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = _listener.GetContext(); } catch { return; }
                        var response = context.Response;
                        var action = context.Request.Url.Segments.Last();
                        byte[] body = new byte[0];
                        if (context.Request.QueryString["osaId"] != EnabledOsaId.ToString())
                            response.StatusCode = 401;
                        else if (action == "GetNewestClientAndServerVersion")
                            body = System.Text.Encoding.UTF8.GetBytes($"{{\"Client\":{{\"Major\":{Client.Major},\"Minor\":{Client.Minor},\"Build\":{Client.Build},\"Revision\":{Client.Revision}}},\"Server\":{{\"Major\":1}}}}");
                        else if (action == "DownloadClient")
                        {
                            Interlocked.Increment(ref Downloads);
                            response.AddHeader("Content-Disposition", "attachment; filename=SellezoClient_Setup.exe");
                            body = File.ReadAllBytes(Signed);
                        }
                        else
                            response.StatusCode = 404;
                        response.OutputStream.Write(body, 0, body.Length);
                        response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public void AutoUpdateLoadsANewerClientSetupIntoTheStoreOnlyWhenThePortalEnablesIt()
        {
            var version = FileVersionInfo.GetVersionInfo(Signed);
            using (var portal = new DownloadPortal { Client = new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart) })
            {
                _fixture.ConfigReader.SetupGet(x => x.SellezoDownloadPortalAddress).Returns(new Uri(portal.Url));

                // Not enabled for this OSA: versions 0.0.0.0, nothing is downloaded.
                var disabled = new AutoUpdateManager(_store, _fixture.EvsaNex.Object, _fixture.ConfigReader.Object);
                Assert.Equal(new Version(0, 0, 0, 0), disabled.NewestVersions.Client.AsSystemDotVersion());
                disabled.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                Assert.Equal(0, portal.Downloads);

                portal.EnabledOsaId = _fixture.EvsaNex.Object.OsaId;
                var manager = new AutoUpdateManager(_store, _fixture.EvsaNex.Object, _fixture.ConfigReader.Object);
                Assert.Equal(portal.Client, manager.NewestVersions.Client.AsSystemDotVersion());
                manager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                var stored = _store.GetNewestSellezoClientInStore();
                Assert.Equal(("SellezoClient_Setup.exe", portal.Client), (stored.FileName, stored.FileVersionComputed));

                // The store already holds that version: no second download.
                manager.DownloadNewSellezoClientSetupToThisInstanceFileStore();
                Assert.Equal(1, portal.Downloads);
                _store.Remove(stored.Id);
            }
        }
    }
}
