/*
 * Resolves the API server address from the appSettings key PCS_ServerAddress of the given
 * Configuration, falling back to a built-in default and logging which one is used. The address is
 * computed on the first read of ServerAddress and cached, so later configuration changes are not
 * picked up.
 */
using System;
using System.Configuration;
using Common.Logging;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;

namespace SYRATO.PCSv2Clients.ApiRestClient_
{
    public class ConfigAccess : IConfigAccess
    {
        private readonly ILog _log;
        private readonly Configuration _configuration;
        /// <summary>
        /// Stays null until the first read of ServerAddress, then holds the configured or the
        /// default address.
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
                if (_serverAddress != null) return _serverAddress;

                var defaultServerAddress = new Uri("https://api.service.example/");
                var serverAddress = string.Empty;
                try
                {
                    // A missing key yields null here rather than an exception, so an absent or
                    // empty setting takes the default branch.
                    serverAddress = TryGetAppSetting(_configuration, "PCS_ServerAddress");
                    if (!string.IsNullOrEmpty(serverAddress))
                    {
                        _log.Info(m => m("Die konfigurierte Serveradresse wird verwendet.\n" + serverAddress));
                        // A value that is not a URI, such as "abc", makes the Uri constructor
                        // throw; the catch below then caches the default instead.
                        return _serverAddress = new Uri(serverAddress);
                    }
                    _log.Info(m => m($"Die Standardserveradresse wird verwendet.\n{defaultServerAddress}"));
                    return _serverAddress = defaultServerAddress;
                }
                catch (Exception e)
                {
                    _log.Error(m => m("Die konfigurierte Serveradresse konnte nicht verwendet werden.\n"+serverAddress),e);
                    _log.Info(m => m($"Die Standardserveradresse wird verwendet.\n{defaultServerAddress}"));
                    return _serverAddress = defaultServerAddress;
                }
            }
        }

        private static string TryGetAppSetting(Configuration configuration, string node)
        {
            try
            {
                // Settings[node] is null for an unknown key, so .Value throws and the catch turns
                // that into a null result.
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
