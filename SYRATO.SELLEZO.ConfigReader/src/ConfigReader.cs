/*
 * Reads service settings from a System.Configuration Configuration supplied by the caller: the
 * connection string, the SMS gateway address and key, all app settings and the download portal
 * address. The connection string and portal address are cached in fields after the first read; the
 * others are read on each access. A missing or empty portal address adds an empty entry to the
 * file and falls back to a fixed address.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using SYRATO.SELLEZO.OperationContracts_.Server;

namespace SYRATO.SELLEZO.ConfigReader_
{
    public class ConfigReader : IConfigReader
    {
        private readonly Configuration _configuration;
        private string _sellezoConnectionString;
        private Uri _sellezoDownloadPortalAddress;
        private readonly object _sellezoDownloadPortalAddressLock = new object();

        public ConfigReader(Configuration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Cached on first read; a missing SellezoContext entry gives an empty string, which is
        /// also cached because only null causes another read.
        /// </summary>
        public string SellezoConnectionString => _sellezoConnectionString ?? (_sellezoConnectionString = GetSellezoConnectionStringFromConfig());

        /// <summary>
        /// A missing key falls back to the fixed address.
        /// </summary>
        public string SmsGatewayApiBaseUrl => TryGetAppSetting(_configuration, "SmsGatewayApiBaseUrl") ?? "https://sms-gateway.example/";

        public string SmsGatewayApiFunctionKey => "<SMS_GATEWAY_FUNCTION_KEY>";

        /// <summary>
        /// Returns a new dictionary, so changing it does not change the configuration.
        /// </summary>
        public Dictionary<string, string> GetAppSettings() => _configuration.AppSettings.Settings.Cast<KeyValueConfigurationElement>()
                                                                                                 .ToDictionary(setting => setting.Key, setting => setting.Value);

        public Uri SellezoDownloadPortalAddress
        {
            get
            {
                // Once set, from the file or the fallback, the address is returned without locking
                // and the file is not read again.
                if (_sellezoDownloadPortalAddress != null)
                    return _sellezoDownloadPortalAddress;

                var fallbackSellezoDownloadPortalAddress = new Uri("https://download-portal.example");
                try
                {
                    lock (_sellezoDownloadPortalAddressLock)
                    {
                        var sellezoDownloadPortalAddress = TryGetAppSetting(_configuration, "SellezoDownloadPortalAddress");
                        if (!string.IsNullOrEmpty(sellezoDownloadPortalAddress))
                        {
                            _sellezoDownloadPortalAddress = new Uri(sellezoDownloadPortalAddress);
                            return _sellezoDownloadPortalAddress;
                        }
                        // Writes an empty entry for the key to the file, then caches the fallback.
                        CreateKeyIfNotExists("SellezoDownloadPortalAddress");

                        _sellezoDownloadPortalAddress = fallbackSellezoDownloadPortalAddress;
                        return _sellezoDownloadPortalAddress;
                    }
                }
                catch
                {
                    // Any failure, such as a malformed address or an error saving the file, also
                    // caches the fallback.
                    _sellezoDownloadPortalAddress = fallbackSellezoDownloadPortalAddress;
                    return _sellezoDownloadPortalAddress;
                }
            }
        }

        private void CreateKeyIfNotExists(string appSettingKey)
        {
            // Saves only when the key is absent, so repeated calls do not rewrite the file.
            if (!_configuration.AppSettings.Settings.AllKeys.Contains(appSettingKey))
            {
                _configuration.AppSettings.Settings.Add(appSettingKey, string.Empty);
                _configuration.Save(ConfigurationSaveMode.Modified);
            }
        }

        private string TryGetAppSetting(Configuration configuration, string node)
        {
            try
            {
                // A missing key makes Value throw, and the catch turns that into null.
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string GetSellezoConnectionStringFromConfig()
        {
            var connection = _configuration.ConnectionStrings.ConnectionStrings["SellezoContext"];
            if (connection == null)
            {
                return string.Empty;
            }

            return connection.ConnectionString;
        }
    }
}
