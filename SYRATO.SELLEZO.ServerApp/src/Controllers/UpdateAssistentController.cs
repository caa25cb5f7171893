/*
 * Serves the update assistant page and the JSON actions it calls: opening the page, checking
 * whether cash terminals need a reset, and listing network clients with the vendor software
 * installed on them. Callers without log-in get the page and the client list only with a
 * six-character token derived from the server's OsaId, which Index appends to the URL for
 * logged-in users. Client lists come from the server service, get placeholder entries for licensed
 * products that no client has yet, are filtered to a few publishers and are collapsed per product.
 * The threshold check compares the highest installed version of each product against versions read
 * from the common configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web.Mvc;
using AutoMapper;
using Common.Logging;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.ConfigReader_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using SYRATO.SELLEZO.ServerApp_.Helper;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.Extensions;
using LazyCache;
using MoreLinq;
using Newtonsoft.Json;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// Every public action here is marked AllowAnonymous, so Authorize rejects no anonymous caller;
    /// Index and GetClientsWithSoftware compare the token themselves.
    /// </summary>
    [NoCache]
    [Authorize]
    public class UpdateAssistentController : SyratoBaseController
    {
        private readonly LazyCache.IAppCache _lazyCache;
        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly IPCSv2Client _pcsV2;
        private readonly ILog _log;
        private readonly IProductInfoManager _productInfoManager;

        /// <summary>
        /// Reading this builds the factory on first use, so a request that never calls the
        /// connection-info service creates no pipe factory.
        /// </summary>
        private ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoServiceAdminClientChannelFactory => 
            _connectionInfoServiceAdminClientChannelFactory.Value;

        // The channels are not closed one by one: closing the factory at the end of the request closes them all,
        // so no session to the connection-info service stays open.
        protected override void Dispose(bool disposing)
        {
            // IsValueCreated keeps Dispose from building a factory only to abort it; Abort tears
            // the factory down at once instead of waiting for open channels.
            if (disposing && _connectionInfoServiceAdminClientChannelFactory.IsValueCreated)
                _connectionInfoServiceAdminClientChannelFactory.Value.Abort();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The factory belongs to this controller instance and lives only as long as it; the pipe
        /// address comes from ServiceAddresses.
        /// </summary>
        private readonly Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>> _connectionInfoServiceAdminClientChannelFactory =
            new Lazy<ChannelFactory<IConnectionInfoServiceAdminClient>>(() => ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient));

        /// <summary>
        /// Services come from the caller; the logger is taken from Common.Logging for this type.
        /// </summary>
        public UpdateAssistentController(IServerAppToServerSvc serverAppToServerSvc, IPCSv2Client pcsV2, LazyCache.IAppCache lazyCache, IProductInfoManager productInfoManager)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
            _pcsV2 = pcsV2;
            _lazyCache = lazyCache;
            _productInfoManager = productInfoManager;
            _log = LogManager.GetLogger<UpdateAssistentController>();
        }
        
        [AllowAnonymous]
        public ActionResult Index(string token)
        {
            // The entry under this key is dropped each time the page opens, so the next lookup of
            // that key does not get an earlier value.
            _lazyCache.Remove("GetServerUpdateReady");
            // The token is the first six characters of the MD5 value of the OsaId, so it is the
            // same on every visit to this server.
            var tokenString = Md5Converter.CreateMd5(_serverAppToServerSvc.GetOsaSellezoIds().OsaId.ToString()).Substring(0, 6);
            if (User.Identity.IsAuthenticated &&
                string.IsNullOrWhiteSpace(token))
            {
                // A logged-in user without a token is sent back to this page with the token
                // appended, so the resulting URL carries what an anonymous visitor needs.
                return Redirect("~/UpdateAssistent?token=" + tokenString);
            }

            if (User.Identity.IsAuthenticated)
            {
                return View();
            }

            // Anonymous callers pass only with the matching token, compared without regard to
            // case; a null or wrong token ends in the Home redirect.
            if (string.Equals(tokenString, token, StringComparison.InvariantCultureIgnoreCase))
            {
                return View();
            }

            return Redirect("~/Home/");
        }

        [HttpPost]
        [AllowAnonymous]
        public JsonResult CashTerminalResetNeeded()
        {
            try
            {
                // Each call creates a new channel from the shared factory; it is not closed here
                // but goes down with the factory in Dispose.
                var connectionString = ConnectionInfoServiceAdminClientChannelFactory.CreateChannel().GetDefaultConnectionString(9000);

                // Both checks run against the same connection string before the results are
                // combined; the answer is true only if both are true.
                var isVcsDatabase = _serverAppToServerSvc.IsVcsDatabase(connectionString);
                var cashTerminalResetNeeded = _serverAppToServerSvc.IsCashTerminalResetNeeded(connectionString);

                return Json(isVcsDatabase && cashTerminalResetNeeded);
            }
            catch (EndpointNotFoundException)
            {
                // EndpointNotFoundException, thrown when the pipe cannot be reached, gives a fixed
                // message and is not logged; any other error is logged and its message is
                // returned, in both cases as an error object instead of a boolean.
                return Json(JsonResponseFactory.ErrorResponse("SELLEZO Dienst nicht erreichbar"));
            }
            catch (Exception e)
            {
                _log.Error(m => m("{0}: {1}", "Datenbank", e.Message), e);
                return Json(JsonResponseFactory.ErrorResponse("Datenbank: " + e.Message));
            }
        }

        [HttpPost]
        [AllowAnonymous]
        public JsonResult OneInstallationWithThresholdVersionOrHigherExists()
        {
            // The thresholds come as JSON text through the same method the page can call directly,
            // and are read as an array of ThresholdVersion.
            var cashRegisterResetThresholdVersion = GetCashRegisterResetThresholdVersions();
            var cashRegisterResetThresholdVersions = JsonConvert.DeserializeObject<ThresholdVersion[]>(cashRegisterResetThresholdVersion);
            var thresholds = ThresholdVersionPerProduct(cashRegisterResetThresholdVersions);
            var clients= GetClientsWithUpgradedSoftwareDto();
            // Only clients having at least one product named in the thresholds take part; with
            // none, the answer is false.
            var cashRegisterResetDependendProducts = clients.Where(x => x.SoftwareDtos.Any(swdto => cashRegisterResetThresholdVersions.Any(tv => tv.ApplicationName.Equals(swdto.Name))))
                .ToArray();
            if (!cashRegisterResetDependendProducts.Any()) return Json(false);
            // Highest versions are taken over all software of those clients, including products
            // without a threshold; those find no matching name later and do not count.
            var highestInstalledVersions = HighestInstalledVersionPerProduct(cashRegisterResetDependendProducts);

            var oneInstallationWithThresholdVersionOrHigherExists = OneInstallationWithThresholdVersionOrHigherExists(highestInstalledVersions, thresholds);
            return Json(oneInstallationWithThresholdVersionOrHigherExists);
        }

        private static bool OneInstallationWithThresholdVersionOrHigherExists(
            IEnumerable<ProductnameAndVersion> highestInstalledVersionPerProduct,
            IEnumerable<ProductnameAndVersion> thresholdVersionPerProduct)
        {
            return highestInstalledVersionPerProduct.Any(installed =>
                thresholdVersionPerProduct
                    .Any(threshold => 
                        threshold.Name.Equals(installed.Name) &&
                        System.Version.Parse(installed.Version)
                            .CompareTo(System.Version.Parse(threshold.Version)) != -1));
        }

        private static IReadOnlyList<ProductnameAndVersion> ThresholdVersionPerProduct(ThresholdVersion[] thresholdVersions)
        {
            // Each application name is repeated once per listed version, so a product with
            // versions 3.1 and 4.0 gives two pairs, and reaching either of them counts.
            return thresholdVersions
                .SelectMany(x => x.Versions.Select(v => new ProductnameAndVersion
                {
                    Name = x.ApplicationName, Version = v
                })).ToList();
        }

        private static IReadOnlyList<ProductnameAndVersion> HighestInstalledVersionPerProduct(IEnumerable<UpgradedSoftwareDto> cashRegisterResetDependendProducts)
        {
            return cashRegisterResetDependendProducts
                .SelectMany(x => x.SoftwareDtos)
                .GroupBy(y => y.Name)
                .Select(z => new ProductnameAndVersion
                {
                    Name = z.Key, Version = z
                        .Distinct()
                        .MaxBy(v => System.Version.Parse(v.Version))
                        .FirstOrDefault()?.Version
                }).ToList();
        }

        [HttpPost]
        [AllowAnonymous]
        public string GetCashRegisterResetThresholdVersions()
        {
            // Returns the raw configuration text stored under this key;
            // OneInstallationWithThresholdVersionOrHigherExists parses it as JSON.
            var webConfigConfigurationResult = _pcsV2.GetCommonConfiguration("CashTerminalResetThresholdVersions");
            return webConfigConfigurationResult.Config;
        }

        [HttpPost]
        [AllowAnonymous]
        public JsonResult GetClientsWithSoftware(string token)
        {
            return SharedControllerMethods.TryExecute(() =>
            {
                // Without log-in the clients go, as the page itself (Index), only to the assistant's link with its token.
                if (!User.Identity.IsAuthenticated &&
                    !string.Equals(Md5Converter.CreateMd5(_serverAppToServerSvc.GetOsaSellezoIds().OsaId.ToString()).Substring(0, 6), token, StringComparison.InvariantCultureIgnoreCase))
                    return Json(JsonResponseFactory.ErrorResponse("Bitte melden Sie sich an oder öffnen Sie den Update-Assistenten über seinen Link."));
                // The list is the same one the threshold check uses, already filtered to the known
                // publishers, collapsed per product and sorted.
                var clients = GetClientsWithUpgradedSoftwareDto();
                return Json(clients);
            });
        }

        /// <summary>
        /// For each licensed product that no client lists under its exact name, every client with
        /// "SELLEZO Server" installed gets a placeholder with version 0.1 from the SYRATO
        /// publisher. The clients' Software lists change in place and the same list is returned.
        /// Example: a licensed product found nowhere, with two server clients, adds one entry to
        /// each; if no client has the server, nothing is added.
        /// </summary>
        private List<ClientDto> AddLicenseBasedUpdates(List<ClientDto> clients)
        {
            var licensedProducts = _productInfoManager.GetSyratoProductsProvidedByLicense();
            foreach (var syratoProductInfo in licensedProducts)
            {
                var found = false;
                foreach (var client in clients)
                {
                    // The search runs over all clients without stopping early; one match on any
                    // client suppresses the placeholder for every client.
                    if (client.Software.Any(x => x.Name == syratoProductInfo.ApplicationName))
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    foreach (var client in clients)
                    {
                        if (client.Software.Any(x => x.Name ==
                                                     "SELLEZO Server"))
                        {
                            client.Software.Add(new SoftwareDtoWithInstallPath
                            {
                                Publisher = "SYRATO EDV Ing. Büro GmbH",
                                Name = syratoProductInfo.ApplicationName,
                                Version = "0.1"
                            });
                        }
                    }
                }
            }

            return clients;
        }

        private List<UpgradedSoftwareDto> GetClientsWithUpgradedSoftwareDto()
        {
            // ToList copies the sequence into a List; the placeholders land in the clients' own
            // Software lists.
            var clientsWithoutSoftwareEntries = _serverAppToServerSvc.GetClients();

            var clientsWithoutSoftwareWithLicenseBasedAddons = AddLicenseBasedUpdates(clientsWithoutSoftwareEntries.ToList());

            return clientsWithoutSoftwareWithLicenseBasedAddons
                .Select(client =>
                {
                    // Only entries from the four publishers are kept; placeholders pass because
                    // they carry the SYRATO publisher and the parseable version 0.1.
                    var usedSoftwares = client
                        .Software
                        .Where(x => x.Publisher == "SYRATO EDV Ing. Büro GmbH" ||
                                    x.Publisher == "EurotaxGlass's Österreich GmbH" ||
                                    x.Publisher == "GCS Garage + Carrosserie System GmbH" ||
                                    x.Publisher == "DF Deutsche Fiskal GmbH")
                        // A version that is no plain numeric version (such as "5") is skipped, as in the server's updateable clients.
                        .Where(x => Version.TryParse(x.Version, out _))
                        .Select(v => new SoftwareDto
                        {
                            Name = v.Name,
                            Publisher = v.Publisher,
                            InstallationDate = v.InstallationDate,
                            Version = new Version(v.Version).ToVersionWithoutUndefined().ToString()
                        }).ToList();

                    // Collapsing happens per client, so the same product can show different
                    // versions on different clients.
                    usedSoftwares = UpgradeToSetupCollection(usedSoftwares);

                    // IpAddress falls back to an empty string when the client has no network data;
                    // the result lists clients by Status descending, by the enum's numeric value,
                    // then by machine name.
                    return new UpgradedSoftwareDto
                    {
                        MachineName = client.MachineName,
                        Status = client.Status,
                        OsName = client.OsName,
                        NetFrameworkVersion = client.NetFrameworkVersion,
                        IpAddress = client.Network?.IpAddress ?? string.Empty,
                        ConfiguredServerAddress = client.ConfiguredServerAddress,
                        RegAsmPossible = client.RegAsmPossible,
                        SoftwareDtos = usedSoftwares
                    };
                })
                .OrderByDescending(client => client.Status)
                .ThenBy(client => client.MachineName)
                .ToList();
        }

        /// <summary>
        /// Ersetzt die Einzelnen Installerkomponenten wie KMG, BusinessServiceHost, Picture Service und KSA, durch ein API-Setup.
        /// Für Produkte der bekannten Hersteller wird nur die neueste Version angezeigt.
        /// </summary>
        private List<SoftwareDto> UpgradeToSetupCollection(List<SoftwareDto> usedSoftwares)
        {

            if (usedSoftwares.Any(x => x.Name == "BusinessServicesHost" ||
                                       x.Name == "KMG" ||
                                       x.Name == "Picture Service" ||
                                       x.Name == "KSA"))

            {
                usedSoftwares.Add(new SoftwareDto
                {
                    Name = "API-Setup",
                    Version = "1.0.0.0",
                    Publisher = "SYRATO EDV Ing. Büro GmbH"
                });
                usedSoftwares.RemoveAll(x => x.Name == "BusinessServicesHost" ||
                                             x.Name == "KMG" ||
                                             x.Name == "Picture Service" ||
                                             x.Name == "KSA");
            }

            var publisherGroup = usedSoftwares.GroupBy(x => x.Name).ToList();
            var upgradeAbleSoftwares = new List<SoftwareDto>();
            foreach (var group in publisherGroup)
            {
                // An exception drops only its own group, with no log; groups handled before it
                // stay in the result.
                try
                {
                    if (group.Any(x => x.Publisher == "SYRATO EDV Ing. Büro GmbH" ||
                                       x.Publisher == "GCS Garage + Carrosserie System GmbH" ||
                                       x.Publisher == "EurotaxGlass's Österreich GmbH"))
                    {
                        var latest = group
                            .MaxBy(x => new Version(x.Version))
                            .FirstOrDefault();

                        upgradeAbleSoftwares.Add(latest);
                    }
                    else
                    {
                        upgradeAbleSoftwares.AddRange(group.Select(s => s).ToList());
                    }
                }
                catch (Exception)
                {
                }
            }

            usedSoftwares = upgradeAbleSoftwares;
            return usedSoftwares;
        }
    }

    /// <summary>
    /// Pairs a product name with a version string; holds both threshold versions and highest
    /// installed versions.
    /// </summary>
    public class ProductnameAndVersion
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Filled by JsonConvert from the threshold configuration; Versions lists every version that
    /// counts as a threshold for ApplicationName, and ApplicationId is not read here.
    /// </summary>
    class ThresholdVersion
    {
        public string ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public string[] Versions { get; set; }
    }
    /// <summary>
    /// Per-client shape returned as JSON by GetClientsWithSoftware and read by the threshold check;
    /// SoftwareDtos holds the filtered, collapsed entries.
    /// </summary>
    class UpgradedSoftwareDto
    {
        public string MachineName { get; set; }

        public ClientStatus Status { get; set; }

        public string OsName { get; set; }

        // Quelle: https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
        public int NetFrameworkVersion { get; set; }

        public string IpAddress { get; set; }

        public string ConfiguredServerAddress { get; set; }

        public bool RegAsmPossible { get; set; }

        public List<SoftwareDto> SoftwareDtos { get; set; }
    }
}
