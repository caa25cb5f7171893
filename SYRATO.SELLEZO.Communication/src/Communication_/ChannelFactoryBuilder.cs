/*
 * Builds WCF channel factories for the local pipe endpoints and for the certificate-secured TCP
 * endpoints, all on bindings from BindingFactory. TCP factories without a given URI look up the
 * address first: a configured server address from ServiceAddresses wins, otherwise UDP discovery
 * is asked. The retrying lookup loops on EndpointNotFoundException and shares a static flag, so
 * other callers fail fast while one waits. Every TCP factory goes through GetTcpFactoryIntern,
 * which attaches the client certificate and the server certificate check.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using System.ServiceModel.Security;
using Common.Logging;
using SYRATO.SELLEZO.SharedContracts_.Exceptions;
using Polly;

namespace SYRATO.SELLEZO.Communication_
{
    using System.Threading.Tasks;

    /// <seealso cref="https://docs.microsoft.com/en-us/dotnet/framework/wcf/feature-details/how-to-create-an-endpoint-with-a-binding"/>
    public class ChannelFactoryBuilder
    {
        /// <summary>
        /// Shared by all threads and all service types; it is set only after a first failed lookup,
        /// and any lookup that starts while it is set throws instead of starting a second wait.
        /// </summary>
        private static bool _retryingToConnect;

        /// <summary>
        /// Pipe factories carry no certificate; under Mono the binding is loopback TCP answering to
        /// BindingFactory.LoopbackPipeScheme, so the uri's scheme has to match the binding in use.
        /// </summary>
        public static ChannelFactory<TService> GetPipeFactory<TService>(Uri uri)
        {
            var binding = BindingFactory.CreateNetNamedPipeBinding();
            var address = new EndpointAddress(uri);
            var factory = new ChannelFactory<TService>(binding, address);
            return factory;
        }

        public static ChannelFactory<TService> GetPipeStreamingFactory<TService>(Uri uri)
        {
            var binding = BindingFactory.CreateNetNamedPipeStreamingBinding();
            var address = new EndpointAddress(uri);
            var factory = new ChannelFactory<TService>(binding, address);
            return factory;
        }

        public static ChannelFactory<T> GetTcpFactory<T>()
        {
            var addressUri = GetAddressFromConfigFileOrDiscoveryRetryForever<T>();
            var binding = BindingFactory.CreateSecureNetTcpBinding();

            var factory = GetTcpFactoryIntern<T>(addressUri, binding);
            return factory;
        }

        public static ChannelFactory<T> GetTcpFactory<T>(Uri addressUri)
        {
            var binding = BindingFactory.CreateSecureNetTcpBinding();
            var factory = GetTcpFactoryIntern<T>(addressUri, binding);
            return factory;
        }

        public static ChannelFactory<T> GetTcpStreamingFactory<T>()
        {
            var addressUri = GetAddressFromConfigFileOrDiscoveryRetryForever<T>();
            var binding = BindingFactory.CreateSecureNetTcpStreamingBinding();

            var factory = GetTcpFactoryIntern<T>(addressUri, binding);
            return factory;
        }

        public static ChannelFactory<T> GetTcpStreamingFactory<T>(Uri addressUri)
        {
            var binding = BindingFactory.CreateSecureNetTcpStreamingBinding();
            var factory = GetTcpFactoryIntern<T>(addressUri, binding);
            return factory;
        }

        /// <summary>
        /// One lookup only: an EndpointNotFoundException from FindEndpointAddress reaches the
        /// caller, and the retry flag is neither read nor set.
        /// </summary>
        public static ChannelFactory<T> GetTcpFactoryWithoutRetry<T>()
        {
            var addressUri = FindEndpointAddress<T>();
            var binding = BindingFactory.CreateSecureNetTcpBinding();

            var factory = GetTcpFactoryIntern<T>(addressUri, binding);
            return factory;
        }

        private static Uri GetAddressFromConfigFileOrDiscoveryRetryForever<T>()
        {
            Uri address = null;
            if (_retryingToConnect)
                throw new RetryingToConnectException();

            try
            {
                // Only EndpointNotFoundException is retried, after a blocking five-minute wait on
                // the calling thread; any other exception leaves the loop at once. The address
                // reaches the outer variable through the closure.
                Policy.Handle<EndpointNotFoundException>().RetryForever(exception =>
                {
                    _retryingToConnect = true;
                    var log = LogManager.GetLogger<ChannelFactoryBuilder>();
                    log.Warn(m => m("Der SELLEZO Server-Dienst konnte nicht gefunden werden. Erneuter Versuch in 5 Minuten."));
                    Task.Delay(TimeSpan.FromMinutes(5)).Wait();
                }).Execute(() => address = FindEndpointAddress<T>());
            }
            finally
            {
                // Cleared on success and on any escaping exception alike, so a later call can
                // retry.
                _retryingToConnect = false;
            }
            return address;
        }

        private static Uri FindEndpointAddress<T>()
        {
            // A configured address skips discovery entirely.
            if (ServiceAddresses.TryGetServerAddress<T>(out var address))
                return address;

            // Discovery waits up to 3 seconds and keeps at most the first endpoint whose scope
            // matches the SELLEZO discovery URI.
            var findCriteria = new FindCriteria(typeof(T))
            {
                Scopes = { ServiceAddresses.DiscoveryUri() },
                Duration = new TimeSpan(0, 0, 3),
                MaxResults = 1
            };
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var found = discoveryClient.Find(findCriteria);
            discoveryClient.Close();
            address = found.Endpoints.FirstOrDefault()?.Address.Uri;
            // No match is turned into EndpointNotFoundException, the exception the retry policy
            // waits on.
            if (address == null)
                throw new EndpointNotFoundException("Der SELLEZO-Dienst wurde nicht gefunden. Bitte prüfen Sie, ob er konfiguriert und gestartet wurde.");
            return address;
        }

        private static ChannelFactory<T> GetTcpFactoryIntern<T>(Uri addressUri, Binding binding)
        {
            // The same certificate is both the client credential and the identity the server
            // endpoint must present.
            var clientCertificate = CertificateLoader.CommunicationCertificateOld;
            var address = new EndpointAddress(addressUri, new X509CertificateEndpointIdentity(clientCertificate));
            var factory = new ChannelFactory<T>(binding, address);
            if (factory.Credentials != null)
            {
                factory.Credentials.ClientCertificate.Certificate = clientCertificate;
                // Custom mode leaves the decision on the server's certificate to
                // CustomClientCertificateValidator.
                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
                factory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new CustomClientCertificateValidator();
            }

            return factory;
        }
    }
}
