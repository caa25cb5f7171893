/*
 * Supplies the license service's password prefix and server address, each computed on first read
 * and cached in a field. The address comes from the "OLS_ServerAddress" app setting when it has
 * text; otherwise both values come from a PcsOlsConfig deserialized from JSON that the PCSv2
 * client returns, fetched once and shared through OlsConfig.
 */
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SYRATO.OlsSyncClient.SharedContracts.DataContracts;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Linq;

namespace SYRATO.OnlineLicenseServiceConfigReader_
{
    public class OnlineLicenseServiceConfigReader : IOnlineLicenseServiceConfigReader
    {
        private readonly IPCSv2Client _pcsV2;
        private readonly Configuration _config;

        private string _passwordPrefix;
        private Uri _serverAddress;
        private PcsOlsConfig _olsConfig;

        private readonly object _olsServerAddressLock = new object();

        public OnlineLicenseServiceConfigReader(IPCSv2Client pcsV2, Configuration config)
        {
            _pcsV2 = pcsV2;
            _config = config;
        }

        /// <summary>
        /// If the remote Prefix is null the field stays null, so later reads return to the already
        /// cached config.
        /// </summary>
        public string PasswordPrefix => _passwordPrefix ?? (_passwordPrefix = OlsConfig.Prefix);

        public Uri ServerAddress
        {
            get
            {
                if (_serverAddress != null)
                {
                    return _serverAddress;
                }

                try
                {
                    lock (_olsServerAddressLock)
                    {
                        var serverAddressStr = TryGetAppSetting(_config, "OLS_ServerAddress");
                        if (!string.IsNullOrEmpty(serverAddressStr))
                        {
                            _serverAddress = new Uri(serverAddressStr);
                        }
                        else
                        {
                            // A missing key is added with an empty value and the file saved, so
                            // later reads find it empty and fall through to the remote address.
                            if (!_config.AppSettings.Settings.AllKeys.Contains("OLS_ServerAddress"))
                            {
                                _config.AppSettings.Settings.Add("OLS_ServerAddress", string.Empty);
                                _config.Save(ConfigurationSaveMode.Modified);
                            }
                            _serverAddress = OlsConfig.ServerAddress;
                        }

                        return _serverAddress;
                    }
                }
                catch
                {
                    // Reached when the setting is not a valid URI or saving the configuration
                    // throws; the remote address is cached instead.
                    return _serverAddress = OlsConfig.ServerAddress;
                }
            }
        }

        private PcsOlsConfig OlsConfig => _olsConfig ?? (_olsConfig = GetPcsAppConfig());

        private PcsOlsConfig GetPcsAppConfig()
        {
            // Exceptions from the PCSv2 call or the JSON parsing are not caught here.
            return JsonConvert.DeserializeObject<PcsOlsConfig>(_pcsV2.GetAppConfiguration(new AppIdAndVersion(182000, "1.2.17160")).Config);
        }

        private static string TryGetAppSetting(Configuration configuration, string node)
        {
            try
            {
                // For a missing key the indexer yields null, so reading Value throws and null is
                // returned.
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
