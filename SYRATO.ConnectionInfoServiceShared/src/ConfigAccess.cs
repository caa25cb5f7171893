/*
 * Reads the connection info service settings from an application Configuration's appSettings: an
 * optional fixed server address and a discovery scope. Both methods take the same lock, so reads
 * and the write-back of a missing scope do not overlap on the shared Configuration object. Bad or
 * missing values are logged and answered with a fallback rather than an exception.
 */
using System;
using System.Configuration;
using Common.Logging;

namespace SYRATO.ConnectionInfoServiceShared
{
    public class ConfigAccess
    {
        private readonly Configuration _configuration;
        private readonly object _cisConfigAccessLock = new object();
        private readonly ILog _log = LogManager.GetLogger<ConfigAccess>();

        public ConfigAccess(Configuration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Returns false when CIS_ServerAddress is absent or is not an absolute URI; endpointUri
        /// then stays null, and ChannelFactoryBuilder falls back to discovery. Example: a relative
        /// value such as "cis/service" makes the Uri constructor throw, which is logged as an error
        /// and returns false.
        /// </summary>
        public bool TryGetServerUri(out Uri endpointUri)
        {
            endpointUri = null;

            lock (_cisConfigAccessLock)
            {
                var serverUri = _configuration.AppSettings.Settings["CIS_ServerAddress"]?.Value;
                if (serverUri == null) return false;
                try
                {
                    endpointUri = new Uri(serverUri);
                    _log.Info(m => m("Die konfigurierte Serveradresse wird verwendet.\n{0}", serverUri));
                    return true;
                }
                catch (Exception exception)
                {
                    _log.Error(m => m("Die konfigurierte Serveradresse ist fehlerhaft."), exception);
                    return false;
                }
            }
        }

        public Uri GetDiscoveryUri()
        {
            var discoveryUri = new Uri("http://Standard");
            var logMessage = string.Empty;
            try
            {
                lock (_cisConfigAccessLock)
                {
                    var scope = _configuration.AppSettings.Settings["CIS_Scope"]?.Value;
                    if (scope != null)
                    {
                        logMessage += "SYRATO.config Value für CIS_Scope = " + scope + "\n";
                        scope = Environment.ExpandEnvironmentVariables(scope);
                        logMessage += "SYRATO.config Value (Expanded) für CIS_Scope = " + scope + "\n";
                        discoveryUri = new Uri(scope);
                    }
                    else {
                        _configuration.AppSettings.Settings.Add("CIS_Scope", discoveryUri.ToString());
                        _configuration.Save(ConfigurationSaveMode.Modified);
                    }
                }
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
            // All collected steps are logged together at debug level, along with the scope
            // actually returned.
            logMessage = logMessage + "ACTIVE CIS_SCOPE = " + discoveryUri;
            _log.Debug(m=>m(logMessage));
            return discoveryUri;
        }
    }
}
