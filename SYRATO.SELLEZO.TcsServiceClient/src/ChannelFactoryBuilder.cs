/*
 * Builds WCF channel factories for a service contract T over message-secured net.tcp.
 * GetTcpFactory first resolves the endpoint address. An address in the TcsService_ServerAddress
 * app setting wins; otherwise a UDP WS-Discovery probe, filtered by a scope URI from the
 * TcsService_Scope setting, takes the first endpoint found. The factory then gets a binding that
 * sends user name credentials in the message, plus a client credentials behavior carrying a
 * certificate loaded from an embedded resource. The shared Configuration is read on every call and
 * written when the scope setting is missing, so the scope lookup is done under a lock.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.ServiceModel.Security;
using Common.Logging;

namespace SYRATO.SELLEZO.TcsServiceClient
{
    public class ChannelFactoryBuilder
    {
        /// <summary>
        /// Configuration read for the address and scope settings; DiscoveryUri may add a setting to
        /// it and save it to disk.
        /// </summary>
        private readonly Configuration _configuration;
        private readonly ILog _log = LogManager.GetLogger<ChannelFactoryBuilder>();
        private readonly object _tcsServiceScopeLock = new object();

        public ChannelFactoryBuilder(Configuration configuration)
        {
            _configuration = configuration;
        }

        public ChannelFactory<T> GetTcpFactory<T>()
        {
            var endpointUri = FindEndpointAddress<T>();
            return GetTcpFactoryIntern<T>(endpointUri);
        }

        /// <summary>
        /// Attaches a fixed DNS identity to the address, which WCF compares with the identity the
        /// service presents under message security.
        /// </summary>
        private ChannelFactory<T> GetTcpFactoryIntern<T>(Uri addressUri)
        {
            var netTcpBinding = CreateSecureNetTcpBinding();
            var endpointAddress = new EndpointAddress(addressUri, new DnsEndpointIdentity("ChronosServiceClient2011"));
            var channelFactory = new ChannelFactory<T>(netTcpBinding, endpointAddress);
            // The default ClientCredentials behavior is removed first because an endpoint's
            // behavior collection is keyed by type and throws when a second behavior of the same
            // type is added.
            channelFactory.Endpoint.Behaviors.RemoveAll<ClientCredentials>();
            channelFactory.Endpoint.Behaviors.Add(CreateClientCredentials());
            return channelFactory;
        }

        /// <summary>
        /// Reads the embedded .pfx resource into a byte array and opens it with its password; a
        /// missing resource throws before any bytes are read.
        /// </summary>
        private X509Certificate2 LoadCertificate()
        {
            byte[] certificateBytes;
            using (var certificateStream =
                Assembly.GetAssembly(typeof(ChannelFactoryBuilder)).
                         GetManifestResourceStream("SYRATO.SELLEZO.TcsServiceClient.Resources.ChronosServiceClient2011.pfx"))
            {
                if (certificateStream == null)
                {
                    throw new Exception("Fehler beim Laden des Zertifikats.");
                }
                certificateBytes = new byte[certificateStream.Length];
                certificateStream.Read(certificateBytes, 0, certificateBytes.Length);
            }
            return new X509Certificate2(certificateBytes, "<certificate-password>");
        }

        /// <summary>
        /// The configured address takes priority; discovery runs only when that setting is absent
        /// or does not parse as a URI.
        /// </summary>
        private Uri FindEndpointAddress<T>()
        {	
            Uri endpointUri;
            if (TryGetConfiguredUri(out endpointUri))
            {
                return endpointUri;
            }

            // Probes for endpoints implementing T within the configured scope, waiting at most
            // three seconds and stopping after the first match.
            var findCriteria = new FindCriteria(typeof(T))
            {
                Scopes = {DiscoveryUri()},
                Duration = new TimeSpan(0, 0, 3),
                MaxResults = 1
            };

            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var findResponse = discoveryClient.Find(findCriteria);
            discoveryClient.Close();

            // An empty response yields null here, so the method throws EndpointNotFoundException
            // rather than returning null to the factory.
            endpointUri = findResponse.Endpoints.FirstOrDefault()?.Address.Uri;
            if (endpointUri == null)
            {
                throw new EndpointNotFoundException("Konnte keinen Endpoint vom Stempeldienst (IStampService) finden");
            }
            return endpointUri;
        }

        private Uri DiscoveryUri()
        {
            Uri scopeUri = new Uri("http://Standard");
            var logMessage = string.Empty;
            try
            {
                // Serializes the read, add and save steps on the shared configuration among
                // callers of this builder.
                lock (_tcsServiceScopeLock)
                {
                    var settingValue = TryGetAppSetting(_configuration, "TcsService_Scope");
                    if (settingValue  != null)
                    {
                        logMessage += "SYRATO.config Value = " + settingValue + "\n";
                        settingValue = Environment.ExpandEnvironmentVariables(settingValue);
                        logMessage += "SYRATO.config Value (Expanded) = " + settingValue + "\n";
                        scopeUri = new Uri(settingValue);
                    }
                    else
                    {
                        _configuration.AppSettings.Settings.Add("TcsService_Scope", scopeUri.ToString());
                        _configuration.Save(ConfigurationSaveMode.Modified);
                    }
                    logMessage += "ACTIVE SCOPE = " + scopeUri;
                    _log.Debug(m => m(logMessage));
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }

            return scopeUri;
        }

        /// <summary>
        /// Returns false when TcsService_ServerAddress is missing or not an absolute URI, logging a
        /// parse failure, so the caller falls back to discovery.
        /// </summary>
        private bool TryGetConfiguredUri(out Uri endpointUri)
        {
            endpointUri = null;
            var serverUri = TryGetAppSetting(_configuration, "TcsService_ServerAddress");
            if (serverUri == null)
                return false;

            try
            {
                endpointUri = new Uri(serverUri);
                _log.Info(m => m("Die konfigurierte Serveradresse wird verwendet.\n{0}", serverUri));
                return true;
            }
            catch (Exception e)
            {
                _log.Error(m => m("Die konfigurierte Serveradresse ist fehlerhaft."), e);
                return false;
            }
        }

        /// <summary>
        /// A missing key indexes to null and .Value then throws; the catch turns that, and any
        /// other read failure, into a null result.
        /// </summary>
        private string TryGetAppSetting(Configuration configuration, string node)
        {
            try
            {
                return configuration.AppSettings.Settings[node].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The message, buffer and buffer pool limits are raised from the defaults to 20,000,000
        /// bytes each; MaxBufferSize equals MaxReceivedMessageSize, as buffered transfer requires.
        /// </summary>
        private NetTcpBinding CreateSecureNetTcpBinding()
        {
            return new NetTcpBinding
            {
                Security =
                {
                    Mode = SecurityMode.Message,
                    Message = {ClientCredentialType = MessageCredentialType.UserName}
                },
                MaxReceivedMessageSize = 20000000,
                MaxBufferSize = 20000000,
                MaxBufferPoolSize = 20000000
            };
        }

        /// <summary>
        /// Loads the certificate again each time a factory is built and sets fixed user name
        /// credentials that are sent in the message.
        /// </summary>
        private ClientCredentials CreateClientCredentials()
        {
            return new ClientCredentials
            {
                ServiceCertificate =
                {
                    Authentication = {      
                        CertificateValidationMode = X509CertificateValidationMode.None
                    }
                },
                ClientCertificate =
                {
                    Certificate = LoadCertificate()
                },
                UserName =
                {
                    UserName = "TMT",
                    Password = "<service-password>"
                }
            };
        }
    }
}
