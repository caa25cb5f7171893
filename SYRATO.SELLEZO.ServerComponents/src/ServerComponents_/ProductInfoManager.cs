/*
 * Serves a product list and a product-id mapping read through an IPCSv2Client, along with the
 * products that the license service reports as licensed. The first two lookups keep their last
 * result in a field with a timestamp and reuse it for one hour. The licensed-product lookup
 * fetches both of its sources on every call. All three catch any exception, log it as an error and
 * return an empty list; the cached methods then leave their timestamp unchanged, so the next call
 * tries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Newtonsoft.Json;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class ProductInfoManager : IProductInfoManager
    {
        private readonly IPCSv2Client _pcsV2Client;
        /// <summary>
        /// Holds the last successful product result and stays null until a fetch succeeds.
        /// </summary>
        private IReadOnlyList<SyratoProductInfo> _syratoProductsCache;
        private IReadOnlyList<SyratoProductId2VvwIdMapping> _syratoProductsMappingCache;
        private readonly ILicenseService _licenseServiceClient;
        private readonly object _syratoProductsLock = new object();
        private readonly object _syratoProductsMappingLock = new object();
        private readonly ILog _log = LogManager.GetLogger<ProductInfoManager>();
        /// <summary>
        /// MinValue makes the first freshness check fail, so the first call always fetches.
        /// </summary>
        private DateTime _lastSyratoProductsCacheUpdate = DateTime.MinValue;
        private DateTime _lastSyratoProductsMappingCacheUpdate = DateTime.MinValue;

        public ProductInfoManager(IPCSv2Client pcsV2Client,
            ILicenseService licenseServiceClient)
        {
            _pcsV2Client = pcsV2Client;
            _licenseServiceClient = licenseServiceClient;
        }
        
        public IReadOnlyList<SyratoProductInfo> GetSyratoProducts()
        {
            try
            {
                // Checked without taking the lock and against local time: a refresh 59 minutes ago
                // is reused, while one 61 minutes ago triggers a new fetch.
                if (DateTime.Now - _lastSyratoProductsCacheUpdate < TimeSpan.FromHours(1))
                {
                    return _syratoProductsCache;
                }

                _log.Trace(m => m("SyratoProdukte werden vom ProductsConfigService abgerufen."));

                // Copies only these five fields from each Product; ToArray evaluates the query at
                // once, so the cache holds a fixed snapshot rather than a deferred query.
                var result = _pcsV2Client.GetProducts().Select(p => new SyratoProductInfo
                    {
                        ApplicationId = p.ApplicationId,
                        ApplicationName = p.ApplicationName,
                        ApplicationExecuteable = p.ApplicationExecuteable,
                        ApplicationSetup = p.ApplicationSetup,
                        ApplicationSetupRegex = p.ApplicationSetupRegex
                    }
                ).ToArray();

                // The lock only pairs the list and timestamp assignments; the reads above do not
                // take it.
                lock (_syratoProductsLock)
                {
                    _syratoProductsCache = result;
                    _lastSyratoProductsCacheUpdate = DateTime.Now;
                }

                return result;
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                return Array.Empty<SyratoProductInfo>();
            }
        }

        public IReadOnlyList<SyratoProductId2VvwIdMapping> GetSyratoProductsId2VvwIdMapping()
        {
            try
            {
                if (DateTime.Now - _lastSyratoProductsMappingCacheUpdate < TimeSpan.FromHours(1))
                {
                    return _syratoProductsMappingCache;
                }

                _log.Trace(m => m("syratoProductsMapping werden vom ProductsConfigService abgerufen."));

                // The mapping is the JSON text in the Config property of the "ProductId2VvwId"
                // common configuration; malformed text throws and ends in the catch below with an
                // empty result.
                var result = JsonConvert
                    .DeserializeObject<IEnumerable<SyratoProductId2VvwIdMapping>>(_pcsV2Client
                        .GetCommonConfiguration("ProductId2VvwId").Config).ToList();

                lock (_syratoProductsMappingLock)
                {
                    _syratoProductsMappingCache = result;
                    _lastSyratoProductsMappingCacheUpdate = DateTime.Now;
                }

                return result;
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                return Array.Empty<SyratoProductId2VvwIdMapping>();
            }
        }

        public IReadOnlyList<SyratoProductInfo> GetSyratoProductsProvidedByLicense()
        {
            try
            {
                _log.Trace(m => m("ProductWithRequiredLicense werden vom ProductsConfigService abgerufen."));

                // Not cached: this configuration and the license list are fetched again on every
                // call.
                var productWithRequiredLicense = JsonConvert.DeserializeObject<List<ProductWithRequiredLicense>>(_pcsV2Client
                    .GetCommonConfiguration("ProductWithRequiredLicense").Config).ToList();

                // Materialized once, so the Any check in the loop does not re-enumerate the
                // license source for each product.
                var productLicenseInfos = _licenseServiceClient.GetLicenseInfos().ToArray();
                List<SyratoProductInfo> result = new List<SyratoProductInfo>();
                
                foreach (var pr in productWithRequiredLicense)
                {
                    // A product is kept when some license info's ProductId equals its LicenseId;
                    // e.g. licenses with ProductIds 5 and 9 keep a product with LicenseId 9 and
                    // drop one with LicenseId 3, and duplicate config entries yield duplicate
                    // results.
                    if (productLicenseInfos.Any(x => x.ProductId == pr.LicenseId))
                    {
                        // Only the id and name are set. The executable and setup fields stay at
                        // their defaults here, unlike in GetSyratoProducts.
                        result.Add(new SyratoProductInfo
                        {
                            ApplicationId = pr.ApplicationId,
                            ApplicationName = pr.Name
                        });
                    }
                }

                return result;
            }
            catch (Exception exc)
            {
                _log.Error(m => m(exc.Message), exc);
                return Array.Empty<SyratoProductInfo>();
            }
        }
    }
}
