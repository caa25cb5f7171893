using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Xunit;
using static ServerService.Tests.ServerFixture;

namespace ServerService.Tests
{
    /// <summary>
    /// Setups and updates of the running ServerService: the setup offers of the web app's setup page (SYRATO.SELLEZO.ServerComponents SetupProvider,
    /// which asks the VVW API stand-in through SYRATO.VvwApiClients.ApiClient/SYRATO.VvwApiClients.ApiRestClient, the products and their VVW ids from the PCSv2 stand-in) and the
    /// automatic update from the download portal (SYRATO.SELLEZO.ServerComponents AutoUpdateManager, asked while the server starts).
    /// </summary>
    [Collection("Server")]
    public class SetupOfferTests
    {
        private readonly ServerFixture _server;

        public SetupOfferTests(ServerFixture server)
        {
            _server = server;
        }

        private static List<string> Offers(bool allSetups) =>
            ServerApp(x => x.GetSetupOffers(allSetups)).Select(o => $"{o.Name} {o.Version} {o.SetupId}").OrderBy(o => o).ToList();

        private string Stored(string file) => File.Exists(Path.Combine(_server.State, file)) ? File.ReadAllText(Path.Combine(_server.State, file)) : string.Empty;

        [Fact]
        public void Setup_offers_are_the_newest_released_setups_of_all_products_or_of_the_products_the_clients_use()
        {
            ConfigurationAndLicensingTests.EnsureOsaRegistration();

            // Every product with a VVW id that the VVW knows as a product: VCS and TCS, each its newest release that is out
            // and meant for customers (not VCS 2.82, not released; not TCS 5.0.1, internal). JPS is a VVW component, the
            // SELLEZO Client's VVW id is unknown to the VVW, the SELLEZO Server has none.
            Assert.Equal(new[] { "TCS 5.0.0.0 5e7f0000-0000-4000-8000-000000000004", "VCS 2.81.0.0 5e7f0000-0000-4000-8000-000000000002" }, Offers(true));
            Assert.Contains("Query/FindUpdates {\"CustomerId\":{\"OsaId\":\"" + ServerApp(x => x.GetOsaRegistration()).Osa, Stored("VvwApi.log"));

            // Only the products whose software (of a SYRATO publisher) a client has reported.
            var client = new ClientDto
            {
                MachineName = "H27PC01", OsName = "Microsoft Windows 10 Pro", OsVersion = "10.0.19045", LastRefresh = DateTime.Now,
                Hardware = new HardwareDto { CpuName = "Test CPU", TotalMemory = "8 GB" }, Network = new NetworkDto { IpAddress = "127.0.0.1" },
                TaskEventLog = new List<TaskEventRecordDto>(),
                Software = new List<SoftwareDtoWithInstallPath> { new SoftwareDtoWithInstallPath { Name = "VCS", Version = "2.80.0.1", Publisher = "SYRATO EDV Ing. Büro GmbH" } }
            };
            ChannelFactoryBuilder.GetTcpFactory<IClientSvcToServerSvc>(ServiceAddresses.ServerSvcTcpUri).CreateChannel().Execute(x => x.SendClient(client));
            Assert.Equal(new[] { "VCS 2.81.0.0 5e7f0000-0000-4000-8000-000000000002" }, Offers(false));
        }

        [Fact]
        public void Auto_update_check_at_start_without_an_osa_registration_is_refused_by_the_portal_and_downloads_nothing()
        {
            // The fixture's server starts on a new database: the check at start asks the portal with the empty OSA id, the
            // portal refuses it, and the newest versions stay 0.0.0.0; nothing is downloaded into the file store.
            Assert.Contains("GET /GetNewestClientAndServerVersion?osaId=00000000-0000-0000-0000-000000000000&sellezoId=" + SellezoId, Stored("DownloadPortal.log"));
            Assert.Contains("[SYRATO.SELLEZO.ServerComponents_.AutoUpdateManager.CheckForNewVersion] Die automatische Aktualisierung wurde nicht freigeschalten.", _server.Log);
            Assert.DoesNotContain(ServerApp(x => x.GetFiles()), f => f.SyratoProducts.Any(p => p.StartsWith("SELLEZO")));
        }

        [Fact]
        public void Downloading_an_offered_setup_fails_after_its_retries_and_the_store_stays_as_it_was()
        {
            // The setups come from the vendor's fixed address, which the loopback-only namespace cannot reach.
            var files = ServerApp(x => x.GetFiles()).Count();
            var watch = Stopwatch.StartNew();
            Assert.ThrowsAny<FaultException>(() => ServerApp(x => x.DownloadSetup(Guid.Parse("5e7f0000-0000-4000-8000-000000000002"))));
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(16), watch.Elapsed.ToString());
            Assert.Contains("Retry Policy: Download failed after max download attempts", _server.Log);
            Assert.Equal(files, ServerApp(x => x.GetFiles()).Count());
        }
    }
}
