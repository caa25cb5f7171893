/*
 * Wraps another IPCSv2Client so that each lookup of configurations, products, connection types and
 * permissions checks an in-process cache first and calls the wrapped client only on a miss. Each
 * successful live result is serialized to JSON and written through a command under a string name.
 * If anything in that step throws, the same name is read back through a query and deserialized, so
 * the last stored copy takes the place of the live answer. Each method builds its own memory-cache
 * key and offline-store name, and only the memory key carries the "PCSv2ClientDecorator" prefix.
 */
using Common.Logging;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using LazyCache;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.ServerComponents_
{
    /// <summary>
    /// Implements the same interface it wraps, so callers can be given this decorator in place of
    /// the inner client.
    /// </summary>
    public class PCSv2ClientDecorator : IPCSv2Client
    {
        /// <summary>
        /// Inner client that performs the live calls; every method reaches it only on a
        /// memory-cache miss.
        /// </summary>
        private readonly IPCSv2Client _pcSv2Client;
        /// <summary>
        /// Used only to write the JSON copy of each successful live result.
        /// </summary>
        private readonly ICommandProcessor _commandProcessor;
        /// <summary>
        /// Used only inside catch blocks, to read back the last stored JSON copy.
        /// </summary>
        private readonly IQueryProcessor _queryProcessor;
        /// <summary>
        /// GetOrAdd runs the factory only when the key is absent, and whatever the factory returns
        /// is what gets cached, including a value read back from the offline store.
        /// </summary>
        private readonly IAppCache _memoryCache;
        private readonly ILog _log = LogManager.GetLogger<PCSv2ClientDecorator>();

        public PCSv2ClientDecorator(IPCSv2Client pcSv2Client, IQueryProcessor queryProcessor, ICommandProcessor commandProcessor, IAppCache memoryCache)
        {
            _pcSv2Client = pcSv2Client;
            _queryProcessor = queryProcessor;
            _commandProcessor = commandProcessor;
            _memoryCache = memoryCache;
        }

        public IEnumerable<AppConfiguration> GetAppConfigurations()
        {
            _log.Trace(m => m("GetAppConfigurations"));

            // An exception from the live call, the serialization or the store command all land in
            // the catch, so the stored copy is returned whenever any of those steps fails, even if
            // the live call itself succeeded.
            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetAppConfigurations", () =>
            {
                try
                {
                    IEnumerable<AppConfiguration> appConfigs = _pcSv2Client.GetAppConfigurations();
                    string serializedJson = JsonConvert.SerializeObject(appConfigs);
                    // The offline-store name is the bare method name, without the prefix used for
                    // the memory key.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetAppConfigurations", serializedJson));
                    return appConfigs;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    // Falls back to the copy written by an earlier successful call under the same
                    // name; the exception is logged only at trace level and is not rethrown.
                    return JsonConvert.DeserializeObject<IEnumerable<AppConfiguration>>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetAppConfigurations")));
                }

            });
        }

        public AppConfiguration GetAppConfiguration(AppIdAndVersion appIdAndVersion)
        {
            _log.Trace(m => m("GetAppConfiguration"));

            // AppId and Version are appended with no separator, e.g. AppId "A" and Version "2"
            // give "PCSv2ClientDecoratorGetAppConfigurationA2", so each pair is cached under its
            // own key.
            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetAppConfiguration" + appIdAndVersion.AppId + appIdAndVersion.Version, () =>
            {
                try
                {
                    AppConfiguration appConfig = _pcSv2Client.GetAppConfiguration(appIdAndVersion);
                    string serializedJson = JsonConvert.SerializeObject(appConfig);
                    // Uses the same concatenation as the memory key but without the prefix, so the
                    // catch block below must build the identical string to find this copy.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetAppConfiguration" + appIdAndVersion.AppId + appIdAndVersion.Version, serializedJson));
                    return appConfig;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    return JsonConvert.DeserializeObject<AppConfiguration>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetAppConfiguration" + appIdAndVersion.AppId + appIdAndVersion.Version)));
                }
            });
        }

        public IEnumerable<CommonConfiguration> GetCommonConfigurations()
        {
            _log.Trace(m => m("GetCommonConfigurations"));

            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetCommonConfigurations", () =>
            {
                try
                {
                    IEnumerable<CommonConfiguration> commonConfigs = _pcSv2Client.GetCommonConfigurations();
                    string serializedJson = JsonConvert.SerializeObject(commonConfigs);
                    // The copy is written before the result is returned, so a later failure of the
                    // live call can still be answered from it.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetCommonConfigurations", serializedJson));
                    return commonConfigs;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    return JsonConvert.DeserializeObject<IEnumerable<CommonConfiguration>>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetCommonConfigurations")));
                }

            });
        }

        public CommonConfiguration GetCommonConfiguration(string name)
        {
            _log.Trace(m => m("GetCommonConfiguration"));
            // The memory key is prefixed, but the offline-store name used below is only the
            // configuration name passed in.
            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetCommonConfiguration" + name, () =>
            {
                try
                {
                    CommonConfiguration commonConfig = _pcSv2Client.GetCommonConfiguration(name);
                    string serializedJson = JsonConvert.SerializeObject(commonConfig);
                    // Stored under the configuration name alone, whereas the other methods store
                    // under a method name.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand(name, serializedJson));
                    return commonConfig;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    // Reads back with the same bare name that was used when storing.
                    return JsonConvert.DeserializeObject<CommonConfiguration>(_queryProcessor.Process(new GetOfflineCacheByNameQuery(name)));
                }
            });
        }

        public IEnumerable<Product> GetProducts()
        {
            _log.Trace(m => m("GetProducts"));

            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetProducts", () =>
            {
                try
                {
                    IEnumerable<Product> products = _pcSv2Client.GetProducts();
                    string serializedJson = JsonConvert.SerializeObject(products);
                    // Products are stored under the fixed name "GetProducts", which the catch
                    // block below must match exactly.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetProducts", serializedJson));
                    return products;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    return JsonConvert.DeserializeObject<IEnumerable<Product>>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetProducts")));
                }
            });
        }

        public IEnumerable<ConnectionType> GetConnectionTypes()
        {
            _log.Trace(m => m("GetConnectionTypes"));

            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetConnectionTypes", () =>
            {
                try
                {
                    IEnumerable<ConnectionType> connectionTypes = _pcSv2Client.GetConnectionTypes();
                    string serializedJson = JsonConvert.SerializeObject(connectionTypes);
                    // Same pattern as above: the live list is saved before it is returned.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetConnectionTypes", serializedJson));
                    return connectionTypes;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    return JsonConvert.DeserializeObject<IEnumerable<ConnectionType>>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetConnectionTypes")));
                }
            });
        }

        public IEnumerable<Permission> GetPermissions()
        {
            _log.Trace(m => m("GetPermissions"));

            return _memoryCache.GetOrAdd("PCSv2ClientDecoratorGetPermissions", () =>
            {
                try
                {
                    IEnumerable<Permission> permissions = _pcSv2Client.GetPermissions();
                    string serializedJson = JsonConvert.SerializeObject(permissions);
                    // A failure of this write also sends control to the catch, which then returns
                    // the older stored copy.
                    _commandProcessor.Process(new AddOrUpdateOfflineCacheCommand("GetPermissions", serializedJson));
                    return permissions;
                }
                catch (Exception e)
                {
                    _log.Trace(m => m("Fehler beim PCS Aufruf."), e);
                    return JsonConvert.DeserializeObject<IEnumerable<Permission>>(_queryProcessor.Process(new GetOfflineCacheByNameQuery("GetPermissions")));
                }
            });
        }
    }
}
