/*
 * Builds WCF channel factories that reach the connection info service over certificate-secured
 * TCP. GetTcpFactory first resolves the server address. It uses the URI configured through
 * ConfigAccess if there is one, and otherwise probes the network with UDP discovery. It pairs that
 * address with a NetTcp binding that uses transport security, 15-second timeouts and, under Mono,
 * no transaction-flow element. One certificate is read from an embedded PFX resource on first use
 * and shared by all factories from this builder. It serves as the client credential, as the
 * expected endpoint identity and as the only server certificate the pinned validator accepts.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using Common.Logging;

namespace SYRATO.ConnectionInfoServiceShared
{
    public class ChannelFactoryBuilder
    {
        private static readonly ILog Log = LogManager.GetLogger<ChannelFactoryBuilder>();
        private readonly ConfigAccess _configAccess;
        /// <summary>
        /// Lazy uses its default thread-safe mode, so concurrent first reads of Certificate load
        /// the resource once. If LoadCertificate throws, Lazy caches that exception and rethrows it
        /// on every later access.
        /// </summary>
        private readonly Lazy<X509Certificate2> _certificate = new Lazy<X509Certificate2>(LoadCertificate);

        public ChannelFactoryBuilder(ConfigAccess configAccess)
        {
            _configAccess = configAccess;
        }

        public X509Certificate2 Certificate
        {
            get { return _certificate.Value; }
        }

        public ChannelFactory<T> GetTcpFactory<T>()
        {
            // The endpoint identity is the builder's own certificate, so the service must present
            // that same certificate. The address lookup runs on every call, so each call without a
            // configured address can block for the three-second discovery window.
            var endpointAddress = new EndpointAddress(FindEndpointAddress<T>(), new X509CertificateEndpointIdentity(Certificate));
            var factory = new ChannelFactory<T>(CreateSecureNetTcpBinding(), endpointAddress);

            // Without a credentials object the factory is returned with no client certificate and
            // no pinned server check.
            if (factory.Credentials == null) return factory;
            // Each factory gets its own X509Certificate2 object built from the shared certificate.
            factory.Credentials.ClientCertificate.Certificate = new X509Certificate2(Certificate);
            // Custom mode hands the server certificate check to the CustomCertificateValidator set
            // on the next line instead of the built-in validation modes.
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
            factory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new PinnedCertificateValidator(Certificate.Thumbprint);
            return factory;
        }

        /// <summary>
        /// Reads the whole embedded PFX resource into a buffer sized to the stream length and opens
        /// it with a fixed password. A missing resource throws a plain Exception. It is called only
        /// through the Lazy field.
        /// </summary>
        private static X509Certificate2 LoadCertificate()
        {
            Log.Trace(m => m("ConnectionInfoServiceCertificate wird geladen"));
            byte[] rawData;
            using (
                var preCertStream =
                    Assembly.GetAssembly(typeof (ChannelFactoryBuilder)).GetManifestResourceStream(
                        "SYRATO.ConnectionInfoServiceShared.Resources.ConnectionInfoService.pfx"))
            {
                if (preCertStream == null) throw new Exception("Fehler beim Laden des Zertifikats.");
                rawData = new byte[preCertStream.Length];
                preCertStream.Read(rawData, 0, rawData.Length);
            }
            return new X509Certificate2(rawData, "CERTIFICATE_PASSWORD");
        }

        private NetTcpBinding CreateSecureNetTcpBinding()
        {
            // The same 15-second limit applies to opening, closing, sending and waiting for a
            // reply.
            var timeout = TimeSpan.FromSeconds(15);
            // MaxReceivedMessageSize equals Int32.MaxValue, so the size cap does not reject large
            // replies. Transport security with certificate credentials makes both sides
            // authenticate by certificate on an encrypted and signed TCP stream.
            return new NoTransactionFlowNetTcpBinding
                   {
                       OpenTimeout = timeout,
                       CloseTimeout = timeout,
                       SendTimeout = timeout,
                       ReceiveTimeout = timeout,
                       MaxReceivedMessageSize = 2147483647,
                       Security = new NetTcpSecurity
                                  {
                                      Mode = SecurityMode.Transport,
                                      Transport = new TcpTransportSecurity
                                                  {
                                                      ClientCredentialType = TcpClientCredentialType.Certificate,
                                                      ProtectionLevel = ProtectionLevel.EncryptAndSign
                                                  }
                                  }
                   };
        }

        /// <summary>
        /// Under Mono a TransactionFlowBindingElement leaves an open ambient transaction on the thread that opens the
        /// channel, and every later SQL connection of that thread enlists in it; no transaction flows here, so the
        /// element is left out there.
        /// </summary>
        private class NoTransactionFlowNetTcpBinding : NetTcpBinding
        {
            public override System.ServiceModel.Channels.BindingElementCollection CreateBindingElements()
            {
                var elements = base.CreateBindingElements();
                // Type.GetType("Mono.Runtime") finds a type only when running on Mono; on other
                // runtimes the default element collection is returned unchanged.
                if (Type.GetType("Mono.Runtime") != null)
                    elements.Remove(elements.Find<System.ServiceModel.Channels.TransactionFlowBindingElement>());
                return elements;
            }
        }

        /// <summary>
        /// A configured CIS_ServerAddress takes precedence; discovery runs only when
        /// TryGetServerUri returns false.
        /// </summary>
        private Uri FindEndpointAddress<T>()
        {
            Uri serverUri;
            if (_configAccess.TryGetServerUri(out serverUri)) return serverUri;
            // Only services matching the contract type T and the configured scope answer. The
            // probe waits at most three seconds and keeps a single result.
            var criteria = new FindCriteria(typeof (T))
                           {
                               Scopes = {_configAccess.GetDiscoveryUri()},
                               Duration = new TimeSpan(0, 0, 3),
                               MaxResults = 1
                           };
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var findResponse = discoveryClient.Find(criteria);
            discoveryClient.Close();
            // Only the first answering endpoint is used; with no answers the URI is null.
            serverUri = findResponse.Endpoints.FirstOrDefault()?.Address.Uri;
            // The exception is thrown when no address is configured and no service answered within
            // the discovery window.
            if (serverUri == null) throw new EndpointNotFoundException("Der Verbindungsinformationsdienst wurde nicht gefunden. Bitte prüfen Sie, ob der SELLEZO-Dienst konfiguriert und gestartet wurde.");
            return serverUri;
        }

        /// <summary>
        /// Accepts a server certificate only when its thumbprint equals the one given at
        /// construction, compared ignoring case. A null certificate is rejected.
        /// </summary>
        private class PinnedCertificateValidator : X509CertificateValidator
        {
            private readonly string _thumbprint;

            public PinnedCertificateValidator(string thumbprint)
            {
                _thumbprint = thumbprint;
            }

            public override void Validate(X509Certificate2 certificate)
            {
                if (certificate == null || !string.Equals(certificate.Thumbprint, _thumbprint, StringComparison.OrdinalIgnoreCase))
                    throw new SecurityTokenValidationException("Das Serverzertifikat ist nicht vertrauenswürdig.");
            }
        }
    }
}
