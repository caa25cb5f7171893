/*
 * Works out which setups apply to this customer and downloads them into a file store. Installed
 * product names come from query handlers and are folded into setup names. They are then joined to
 * the product catalog, mapped to remote software ids (with per-country overrides for CH and A),
 * and joined to the remote catalog from IVvwClient. Those ids go to FindUpdates, whose releases
 * become either update entries tagged with application ids or offers for setups not yet stored.
 * Download fetches one setup by id with retries, streams it into the file store and records its
 * decoded file name.
 */
using SYRATO.LicensingContracts_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.VvwApiClients.Contracts.DataContracts;
using SYRATO.VvwApiClients.Contracts.OperationContracts;
using Newtonsoft.Json;
using Polly;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Common.Logging;
using MoreLinq;

namespace SYRATO.SELLEZO.ServerComponents_
{
    /// <summary>
    /// Holds only injected services and a logger, so each public call rebuilds its product lists
    /// from the services at call time.
    /// </summary>
    public class SetupProvider : ISetupProvider
    {
        /// <summary>
        /// Remote catalog client: supplies the software list that is joined by id, and answers
        /// FindUpdates.
        /// </summary>
        private readonly IVvwClient _client;
        /// <summary>
        /// Receives downloaded setups; its FileInformations also decide which offers count as
        /// already present.
        /// </summary>
        private readonly IFileStore _fileStore;
        /// <summary>
        /// Supplies OsaId and SellezoId, used both for the country lookup and for the CustomerId
        /// sent with every FindUpdates call.
        /// </summary>
        private readonly IEvsaNex _customer;
        private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceSellezo;
        private readonly IQueryProcessor _queryProcessor;
        private readonly IProductInfoManager _productInfoManager;
        private readonly IPCSv2Client _pcsV2Client;
        private readonly ILog _log = LogManager.GetLogger<SetupProvider>();

        /// <summary>
        /// Carrier for the active-client pipeline; each join stage copies the fields forward, and
        /// VvwName is filled only by the final join against the remote catalog.
        /// </summary>
        class ProductInfoWithVersion
        {
            public int ApplicationId { set; get; }
            public string ApplicationName { set; get; }
            public string Version { get; set; }
            public Guid VvwId { get; set; }
            public string VvwName { get; set; }
        }

        /// <summary>
        /// Stores the services as given; none is called until a method needs it.
        /// </summary>
        public SetupProvider(IVvwClient client, 
            IFileStore fileStore, 
            IEvsaNex customer,
            IQueryProcessor queryProcessor, 
            IProductInfoManager productInfoManager, 
            IOnlineLicenseServiceSellezo onlineLicenseServiceSellezo, 
            IPCSv2Client pcsV2Client)
        {
            _client = client;
            _fileStore = fileStore;
            _customer = customer;
            _queryProcessor = queryProcessor;
            _productInfoManager = productInfoManager;
            _onlineLicenseServiceSellezo = onlineLicenseServiceSellezo;
            _pcsV2Client = pcsV2Client;
        }

        /// <summary>
        /// Update candidates come from versions reported by active clients, each sent with that
        /// version so FindUpdates can compare against it.
        /// </summary>
        public IReadOnlyList<SyratoProductInfoWithVersion> GetAvailableUpdateForActiveClients()
        {
            var softwaresForActiveClients = GetUsedSoftwaresForActiveClients();

            var productInfosForUpdateRequest = softwaresForActiveClients
                .Select(ReleaseIdentifierWithVersion)
                .ToList();

            var findUpdatesParam = GetFindUpdatesParam(productInfosForUpdateRequest);
            var possibleUpdates = _client.FindUpdates(findUpdatesParam);

            // Callers get null, not an empty list, when FindUpdates returns nothing.
            if (!possibleUpdates.Any())
                return null;

            // Each release is mapped back to its application id by product name; Single throws
            // when zero or several active-client entries carry that VvwName, e.g. two application
            // ids mapped to the same remote software.
            return possibleUpdates
                .Select(x => new SyratoProductInfoWithVersion
                {
                    Version = x.Version,
                    Name = x.ProductName,
                    ApplicationId = softwaresForActiveClients.Single(y => y.VvwName == x.ProductName).ApplicationId
                })
                .ToList();
        }

        /// <summary>
        /// With allSetups every catalog product is considered, otherwise only used and licensed
        /// ones; only remote entries of Type "Product" are kept, and each is requested with version
        /// 0.0.0.0.
        /// </summary>
        public IReadOnlyList<ProductSetupInformation> GetOffers(bool allSetups)
        {
            var usedSoftwareIds = GetUsedSoftwares(allSetups)
                .Where(x => x.Type == "Product")
                .Select(ReleaseIdentifier)
                .ToList();

            var findUpdatesParam = GetFindUpdatesParam(usedSoftwareIds);
            var productReleases = _client.FindUpdates(findUpdatesParam);

            return CollectOffers(productReleases);
        }

        // Hack für die Desktop-Setup-Tabelle, da es hier keine eigen Setup-ID gibt
        private List<SoftwareDto> UpgradeToSetupCollectionWithVersion(List<SoftwareDto> usedSoftwares)
        {
            var hostExists = usedSoftwares.Any(x => x.Name == "BusinessServicesHost"
                                                    || x.Name == "KMG"
                                                    || x.Name == "Picture Service"
                                                    || x.Name == "KSA");

            if (hostExists)
            {
                usedSoftwares.Add(new SoftwareDto
                {
                    Name = "API-Setup",
                    Publisher = "Sample Vendor Inc.",
                    Version = "1.0.0.0"
                });

                usedSoftwares.RemoveAll(x => x.Name == "BusinessServicesHost"
                                             || x.Name == "KMG"
                                             || x.Name == "Picture Service"
                                             || x.Name == "KSA");
            }

            return usedSoftwares;
        }

        /// <summary>
        /// Name-only variant that mutates the given list: adds API-Setup once if any host name is
        /// present, then removes the host names; e.g. [KMG, KSA, Shop] becomes [Shop, API-Setup].
        /// </summary>
        private List<string> UpgradeToSetupCollection(List<string> usedSoftwares)
        {
            var hostExists = usedSoftwares.Any(x => x == "BusinessServicesHost"
                                                    || x == "KMG"
                                                    || x == "Picture Service"
                                                    || x == "KSA");

            if (hostExists)
            {
                usedSoftwares.Add("API-Setup");
            }

            usedSoftwares.RemoveAll(x => x == "BusinessServicesHost"
                                         || x == "KMG"
                                         || x == "Picture Service"
                                         || x == "KSA");

            return usedSoftwares;
        }

        /// <summary>
        /// Any exception from the license service yields an empty string, which skips the country
        /// override in both callers.
        /// </summary>
        private string GetCustomerCountry()
        {
            var customer = new OsaSellezoDto(_customer.OsaId, _customer.SellezoId);
            try
            {
                return _onlineLicenseServiceSellezo.GetCustomerCountry(customer);
            }
            catch
            {
                return string.Empty;
            }
        }

        private List<ProductInfoWithVersion> GetUsedSoftwaresForActiveClients()
        {
            var allSyratoProductInfos = _productInfoManager.GetSyratoProducts();

            // Software reported by active clients, with versions; the host components are
            // collapsed into API-Setup before the catalog join.
            var activeClientSoftware = _queryProcessor.Process(new GetUsedSyratoProductsByActiveClientsQuery())
                .ToList();

            activeClientSoftware = UpgradeToSetupCollectionWithVersion(activeClientSoftware);

            // Inner join by name drops installed names that have no catalog product; DistinctBy
            // keeps the first row per ApplicationId, so if a product shows up with two versions
            // only the first one survives.
            var syratoProductInfos = allSyratoProductInfos
                .Join(activeClientSoftware, info => info.ApplicationName, used => used.Name, (info, used) =>
                    new ProductInfoWithVersion
                    {
                        ApplicationName = info.ApplicationName,
                        ApplicationId = info.ApplicationId,
                        Version = used.Version
                    })
                .DistinctBy(x => x.ApplicationId)
                .ToList();

            var syratoProductInfos_id2vvwIdMapping = _productInfoManager.GetSyratoProductsId2VvwIdMapping();

            // Inner join on ApplicationId drops products that have no mapping, so no software id
            // is sent for them.
            var syratoProductInfoWithVvwIds = syratoProductInfos
                .Join(syratoProductInfos_id2vvwIdMapping, syratoProductInfo => syratoProductInfo.ApplicationId,
                    id2VvwIdMapping => id2VvwIdMapping.ApplicationId,
                    (syratoProductInfo, id2VvwIdMapping) => new ProductInfoWithVersion
                    {
                        Version = syratoProductInfo.Version,
                        ApplicationId = syratoProductInfo.ApplicationId,
                        ApplicationName = syratoProductInfo.ApplicationName,
                        VvwId = id2VvwIdMapping.VvwId
                    })
                .ToList();

            var customerCountry = GetCustomerCountry();
            // For CH and A, the rows for ApplicationId 9000 and 110000 take their VvwId from a
            // country-specific mapping fetched as JSON configuration; any other country keeps the
            // default mapping.
            if (customerCountry == "CH" || customerCountry == "A")
            {
                string syratoProductInfos_id2vvwIdMapping_country = null;

                switch (customerCountry)
                {
                    case "CH":
                        syratoProductInfos_id2vvwIdMapping_country = _pcsV2Client.GetCommonConfiguration("ProductId2VvwIdSchweiz").Config;
                        break;
                    case "A":
                        syratoProductInfos_id2vvwIdMapping_country = _pcsV2Client.GetCommonConfiguration("ProductId2VvwIdAustria").Config;
                        break;
                }

                    // The JSON is read as a list of ApplicationId-to-VvwId pairs; each override
                    // applies only when both the country entry and the default row exist.
                    var productMapping_country = JsonConvert.DeserializeObject<IEnumerable<SyratoProductId2VvwIdMapping>>(syratoProductInfos_id2vvwIdMapping_country).ToList();
                    var countryBackoffice = productMapping_country.FirstOrDefault(x => x.ApplicationId == 9000);
                    var countryDesktop = productMapping_country.FirstOrDefault(x => x.ApplicationId == 110000);

                    var defaultBackoffice = syratoProductInfoWithVvwIds.FirstOrDefault(x => x.ApplicationId == 9000);
                    var defaultDesktop = syratoProductInfoWithVvwIds.FirstOrDefault(x => x.ApplicationId == 110000);

                    if (defaultBackoffice != null && countryBackoffice != null)
                    {
                        // This row was created by the join above, so the change affects only this
                        // call's list.
                        defaultBackoffice.VvwId = countryBackoffice.VvwId;
                    }

                    if (defaultDesktop != null && countryDesktop != null)
                    {
                        defaultDesktop.VvwId = countryDesktop.VvwId;
                    }
                
            }

            // The final inner join against the remote software list supplies VvwName; rows whose
            // VvwId has no remote software are dropped.
            var allVvwSoftware = _client.GetSoftware();

            return syratoProductInfoWithVvwIds
                .Join(allVvwSoftware, syratoProductInfo => syratoProductInfo.VvwId, software => software.Id,
                    (syratoProductInfo, software) => new ProductInfoWithVersion
                    {
                        Version = syratoProductInfo.Version,
                        ApplicationId = syratoProductInfo.ApplicationId,
                        ApplicationName = syratoProductInfo.ApplicationName,
                        VvwId = syratoProductInfo.VvwId,
                        VvwName = software.Name
                    })
                .ToList();
        }

        /// <summary>
        /// Returns the remote Software entries for the products in scope: with allSetups every
        /// catalog product, otherwise only those used locally or provided by a license.
        /// </summary>
        private List<Software> GetUsedSoftwares(bool allSetups)
        {
            var allSyratoProductInfos = _productInfoManager.GetSyratoProducts();

            List<SyratoProductInfo> syratoProductInfos;

            if (allSetups)
            {
                syratoProductInfos = allSyratoProductInfos
                    .DistinctBy(x => x.ApplicationId)
                    .ToList();
            }
            else
            {
                // Alle genutzten SYRATO-Produkte lokaler Benutzer
                var usedSyratoProducts = _queryProcessor.Process(new GetUsedSyratoProductsQuery()).ToList();
                // Collapsing runs before licensed names are added, so licensed host names stay as
                // they are.
                usedSyratoProducts = UpgradeToSetupCollection(usedSyratoProducts);
                usedSyratoProducts = GetSyratoProductsByExistingLicense(usedSyratoProducts);
                // Names containing Fiskal Cloud Connector are cut down to exactly that text so
                // they match the catalog name in the join, e.g. "Fiskal Cloud Connector 2" becomes
                // "Fiskal Cloud Connector".
                usedSyratoProducts = usedSyratoProducts.Select(x => x.Contains("Fiskal Cloud Connector") ? x = "Fiskal Cloud Connector" : x).ToList();

                // A product that is both used and licensed appears twice here, and DistinctBy
                // reduces it to one row.
                syratoProductInfos = allSyratoProductInfos
                    .Join(usedSyratoProducts, info => info.ApplicationName, used => used, (info, used) => info)
                    .DistinctBy(x => x.ApplicationId)
                    .ToList();
            }

            var syratoProductInfos_id2vvwIdMapping = _productInfoManager.GetSyratoProductsId2VvwIdMapping();

            // The mapping rows themselves are kept, so the country override below assigns VvwId on
            // objects obtained from the product info manager.
            var syratoProductInfoWithVvwIds = syratoProductInfos.Join(syratoProductInfos_id2vvwIdMapping,
                syratoProductInfo => syratoProductInfo.ApplicationId,
                id2VvwIdMapping => id2VvwIdMapping.ApplicationId,
                (syratoProductInfo, id2VvwIdMapping) => id2VvwIdMapping).ToList();

            var customerCountry = GetCustomerCountry();
            if (customerCountry == "CH" || customerCountry == "A")
            {
                string syratoProductInfos_id2vvwIdMapping_country = null;

                switch (customerCountry)
                {
                    case "CH":
                        syratoProductInfos_id2vvwIdMapping_country = _pcsV2Client.GetCommonConfiguration("ProductId2VvwIdSchweiz").Config;
                        break;
                    case "A":
                        syratoProductInfos_id2vvwIdMapping_country = _pcsV2Client.GetCommonConfiguration("ProductId2VvwIdAustria").Config;
                        break;
                }

                var productMapping_country = JsonConvert.DeserializeObject<IEnumerable<SyratoProductId2VvwIdMapping>>(syratoProductInfos_id2vvwIdMapping_country).ToList();
                var countryBackoffice = productMapping_country.FirstOrDefault(x => x.ApplicationId == 9000);
                var countryDesktop = productMapping_country.FirstOrDefault(x => x.ApplicationId == 110000);

                var defaultBackoffice = syratoProductInfoWithVvwIds.FirstOrDefault(x => x.ApplicationId == 9000);
                var defaultDesktop = syratoProductInfoWithVvwIds.FirstOrDefault(x => x.ApplicationId == 110000);

                if(defaultBackoffice != null && countryBackoffice != null)
                {
                    defaultBackoffice.VvwId = countryBackoffice.VvwId;
                }

                if(defaultDesktop != null && countryDesktop != null)
                {
                    defaultDesktop.VvwId = countryDesktop.VvwId;
                }
            }

            var allVvwSoftware = _client.GetSoftware();

            // The result is the remote Software objects; products whose VvwId is unknown remotely
            // drop out.
            return syratoProductInfoWithVvwIds.Join(allVvwSoftware, syratoProductInfo => syratoProductInfo.VvwId,
                software => software.Id, (syratoProductInfo, software) => software).ToList();
        }

        /// <summary>
        /// Appends licensed product names to the given list in place; duplicates are left for the
        /// later DistinctBy.
        /// </summary>
        private List<string> GetSyratoProductsByExistingLicense(List<string> softwares)
        {
            var syratoProducts = _productInfoManager.GetSyratoProductsProvidedByLicense();
            foreach (var syratoProduct in syratoProducts)
            {
                softwares.Add(syratoProduct.ApplicationName);
            }

            return softwares;
        }

        private ReleaseIdentifier ReleaseIdentifierWithVersion(ProductInfoWithVersion software)
        {
            return new ReleaseIdentifier
            {
                SoftwareId = software.VvwId,
                Version = software.Version
            };
        }

        private ReleaseIdentifier ReleaseIdentifier(Software software)
        {
            return new ReleaseIdentifier
            {
                SoftwareId = software.Id,
                Version = "0.0.0.0"
            };
        }

        /// <summary>
        /// Every request carries a customer id built fresh from _customer.
        /// </summary>
        private FindUpdatesParam GetFindUpdatesParam(IReadOnlyList<ReleaseIdentifier> releaseIdentifiers)
        {
            return new FindUpdatesParam
            {
                CustomerId = GetCustomerId(),
                Products = releaseIdentifiers
            };
        }

        /// <summary>
        /// OsaId is converted to a string for the request, while SellezoId is passed through as is.
        /// </summary>
        private CustomerId GetCustomerId()
        {
            return new CustomerId
            {
                OsaId = _customer.OsaId.ToString(),
                SellezoId = _customer.SellezoId
            };
        }

        /// <summary>
        /// Keeps releases that have a file whose id is not already in the store; e.g. releases with
        /// file ids A, none and B, when the store holds B, yield only A. ToDictionary throws if the
        /// store lists the same Id twice.
        /// </summary>
        private List<ProductSetupInformation> CollectOffers(IReadOnlyList<ProductRelease> productReleases)
        {
            var fileStoreLookup = _fileStore.FileInformations.ToDictionary(file => file.Id);

            return productReleases
                .Select(ProductSetupInformation)
                .Where(setupInformation =>
                    setupInformation.SetupId != default(Guid) && !fileStoreLookup.ContainsKey(setupInformation.SetupId))
                .ToList();
        }

        /// <summary>
        /// A missing File maps to Guid.Empty, which CollectOffers treats as no setup.
        /// </summary>
        private ProductSetupInformation ProductSetupInformation(ProductRelease productRelease)
        {
            return new ProductSetupInformation
            {
                ProductId = productRelease.ProductId,
                Name = productRelease.ProductName,
                Version = productRelease.Version,
                SetupId = productRelease.File?.FileId ?? default(Guid)
            };
        }

        /// <summary>
        /// Makes one first attempt plus up to three retries after 1, 5 and 10 seconds, retrying on
        /// any exception; the last failure is logged and rethrown to the caller.
        /// </summary>
        public void Download(Guid setupId)
        {
            var sleepDurations = new[]
            {
                TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(5),
                TimeSpan.FromSeconds(10)
            };

            var downloadRetryPolicy = Policy.Handle<Exception>()
                .WaitAndRetry(
                    sleepDurations,
                    (exception, duration, retryCount, context) =>
                    {
                        // retryCount starts at 1, so the warnings read attempt 1 of 3 through 3 of
                        // 3.
                        _log.Warn(
                            m => m(
                                $"Retry Policy: Download with SetUpId: {setupId} failed! Retrying! Attempt {retryCount} of {sleepDurations.Length} "),
                            exception);
                    });

            try
            {
                var response = downloadRetryPolicy.Execute(() => SendDownloadRequest(setupId));

                // Single throws if the response has no Content-Disposition header or more than
                // one; that exception reaches the catch below after the body has already been
                // written to the store.
                var contentDispositionParameter = response.Headers.Single(x => x.Name == "Content-Disposition");

                AddFileInformation(setupId, contentDispositionParameter);
            }
            catch (Exception exception)
            {
                _log.Error(
                    m => m(
                        $"Retry Policy: Download failed after max download attempts"),
                    exception);
                throw;
            }
        }

        /// <summary>
        /// Each attempt creates its own client and request, and the body is handed to
        /// _fileStore.Upload through ResponseWriter.
        /// </summary>
        private IRestResponse SendDownloadRequest(Guid setupId)
        {
            var client = new RestClient("https://setups.vendor.example/");
            var requestUri = $"api/DownloadFile/{setupId}";

            var request = new RestRequest(requestUri)
            {
                Method = Method.GET,
                ResponseWriter = responseStream => _fileStore.Upload(responseStream, setupId)
            };

            var response = client.Execute(request);
            // A transport failure or any status other than 200 throws, and the retry policy
            // catches it; ErrorException is kept as the inner exception.
            if (response.ResponseStatus != ResponseStatus.Completed || response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("RestRequest failed", response.ErrorException);
            }

            return response;
        }

        private void AddFileInformation(Guid setupId, Parameter contentDispositionParameter)
        {
            // Captures everything after the filename*=UTF-8'' prefix to the end of the header;
            // e.g. filename*=UTF-8''Setup%20X.exe gives Setup%20X.exe, which is decoded to Setup
            // X.exe.
            var regex = new System.Text.RegularExpressions.Regex(@"filename\*=UTF-8''(.*)");
            var match = regex.Match(contentDispositionParameter.Value.ToString());
            var filename = match.Groups[1].Value;
            var filenameDecoded = DecodeUrl(filename);
            // The same decoded name serves as FileName and Alias, and the record is stored under
            // the setup id, which also names the uploaded file.
            var fileInformation = new SimpleFileInformation
            {
                Id = setupId,
                FileName = filenameDecoded,
                Alias = filenameDecoded,
                Parameters = "/s"
            };

            _fileStore.AddOrUpdateFileInformation(fileInformation);
        }

        /// <summary>
        /// Unescapes repeatedly until the string stops changing, so double-encoded names are fully
        /// decoded; e.g. a%2520b gives a%20b, then a b, and the next pass changes nothing, so the
        /// loop stops.
        /// </summary>
        private string DecodeUrl(string url)
        {
            string decodedUrl;

            while ((decodedUrl = Uri.UnescapeDataString(url)) != url)
            {
                url = decodedUrl;
            }

            return decodedUrl;
        }
    }
}
