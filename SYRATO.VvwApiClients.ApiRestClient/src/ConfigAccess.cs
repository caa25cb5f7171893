/*
 * Resolves the server base address once per instance from the VVW_ServerAddress app setting of the
 * given configuration and caches it in _serverAddress. A missing or empty setting selects the
 * built-in default. A configured value that cannot be parsed also selects the default, after the
 * failure is logged. Each path logs which address is used.
 */
using System;
using System.Configuration;
using Common.Logging;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.ApiRestClient
{
    public class ConfigAccess : IConfigAccess
    {
        private readonly ILog _log;
        private readonly Configuration _configuration;
        /// <summary>
        /// Null until the first get of ServerAddress; after that, every get returns this value
        /// without reading the configuration again.
        /// </summary>
        private Uri _serverAddress;

        public ConfigAccess(Configuration configuration)
        {
            _configuration = configuration;
            _log = LogManager.GetLogger<ConfigAccess>();
        }

        public Uri ServerAddress
        {
            get
            {
                if (_serverAddress != null)
                {
                    return _serverAddress;
                }
                var defaultServerAddress = new Uri(@"https://vvw-server.example");
                var serverAddress = string.Empty;
                try
                {
                    serverAddress = TryGetAppSetting(_configuration, "VVW_ServerAddress");
                    // Null from TryGetAppSetting and an empty string both fail this test, so both
                    // lead to the default address.
                    if (!string.IsNullOrEmpty(serverAddress))
                    {
                        _log.Info(m => m("Die konfigurierte Serveradresse wird verwendet.\n" + serverAddress));
                        // A non-empty value that is not an absolute URI makes new Uri throw, and
                        // the catch below then caches the default instead.
                        return _serverAddress = new Uri(serverAddress);
                    }
                    _log.Info(m => m($"Die Standardserveradresse wird verwendet.\n{defaultServerAddress}"));
                    return _serverAddress = defaultServerAddress;
                }
                catch (Exception exc)
                {
                    _log.Error(m => m("Die konfigurierte Serveradresse konnte nicht verwendet werden.\n" + serverAddress), exc);
                    _log.Info(m => m($"Die Standardserveradresse wird verwendet.\n{defaultServerAddress}"));
                    return _serverAddress = defaultServerAddress;
                }
            }
        }

        private static string TryGetAppSetting(Configuration configuration, string node)
        {
            try
            {
                // For a missing key the indexer returns null, so reading Value throws and the
                // catch turns that into a null result.
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
