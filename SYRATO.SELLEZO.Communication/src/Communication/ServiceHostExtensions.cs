/*
 * Extension methods that set up a WCF ServiceHost: UDP discovery and announcements, secure net.tcp
 * endpoints bound to the communication certificate, exception details in faults, and client
 * authentication by certificate with a custom validator. Both endpoint methods take their binding
 * from BindingFactory and pass it to AddServiceEndpoint. That method reuses a binding already
 * registered on the same port and scheme, so the first endpoint added on a port fixes the binding
 * for the rest.
 */
namespace SYRATO.SELLEZO.Communication_
{
  using System;
  using System.IdentityModel.Selectors;
  using System.Linq;
  using System.ServiceModel;
  using System.ServiceModel.Channels;
  using System.ServiceModel.Description;
  using System.ServiceModel.Discovery;
  using System.ServiceModel.Security;
  using System.Security.Cryptography.X509Certificates;

  using SYRATO.SELLEZO.Communication_;

  public static class ServiceHostExtensions
  {
    /// <summary>
    /// The announcement endpoint makes the host announce itself over UDP, and the discovery
    /// endpoint answers probes for its endpoints.
    /// </summary>
    public static void AddServiceDiscovery(this ServiceHost serviceHost)
    {
      var serviceDiscoveryBehavior = new ServiceDiscoveryBehavior();
      serviceDiscoveryBehavior.AnnouncementEndpoints.Add(new UdpAnnouncementEndpoint());

      serviceHost.Description.Behaviors.Add(serviceDiscoveryBehavior);
      serviceHost.AddServiceEndpoint(new UdpDiscoveryEndpoint());
    }

    public static void AddSecureTcpEndpoint<T>(this ServiceHost serviceHost, Uri endpointAddress)
    {
      var tcpBinding = BindingFactory.CreateSecureNetTcpBinding();

      AddServiceEndpoint<T>(serviceHost, endpointAddress, tcpBinding);
    }

    /// <summary>
    /// If an endpoint on the same port and scheme already exists, its binding is used instead, so
    /// the streaming settings apply only if this is the first endpoint on the port.
    /// </summary>
    public static void AddSecureTcpStreamingEndpoint<T>(this ServiceHost serviceHost, Uri endpointAddress)
    {
      var tcpBinding = BindingFactory.CreateSecureNetTcpStreamingBinding();

      AddServiceEndpoint<T>(serviceHost, endpointAddress, tcpBinding);
    }

    private static void AddServiceEndpoint<T>(ServiceHost serviceHost, Uri endpointAddress, Binding tcpBinding)
    {
      // Mono opens one TCP listener per binding object, so endpoints of a host on one port share one.
      tcpBinding = serviceHost.Description.Endpoints.FirstOrDefault(x => x.Address.Uri.Port == endpointAddress.Port && x.Binding.Scheme == tcpBinding.Scheme)?.Binding ?? tcpBinding;

      // The empty relative address resolves against the host's base addresses, so the host needs a
      // base address for the binding's scheme; the absolute address is assigned right after.
      var tcpEndpoint = serviceHost.AddServiceEndpoint(
            typeof(T),
            tcpBinding,
            string.Empty);

      // The endpoint's identity is the communication certificate, which clients check against the
      // server's certificate.
      tcpEndpoint.Address =
             new EndpointAddress(
                       endpointAddress,
                       new X509CertificateEndpointIdentity(CertificateLoader.CommunicationCertificateOld));

      tcpEndpoint.AddEndpointDiscovery();
    }
    public static void EnableIncludeExceptionDetailInFaults(this ServiceHost serviceHost)
    {
      var debug = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();

      // Behaviors is keyed by type, so an existing ServiceDebugBehavior is updated instead of
      // adding a second one, which the collection would reject.
      if (debug == null) // adding debug info for faults
      {
        serviceHost.Description.Behaviors.Add(
          new ServiceDebugBehavior
          {
            IncludeExceptionDetailInFaults = true
          });
      }
      else
      {
        debug.IncludeExceptionDetailInFaults = true;
      }
    }

    public static void ConfigureCustomClientAuthByCertificate(this ServiceHost serviceHost)
    {
      // The host presents this certificate; client certificates go only through
      // CustomClientCertificateValidator, with revocation checks turned off.
      serviceHost.Credentials.ServiceCertificate.Certificate = CertificateLoader.CommunicationCertificateOld;
      serviceHost.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
      serviceHost.Credentials.ClientCertificate.Authentication.CustomCertificateValidator = new CustomClientCertificateValidator();
      serviceHost.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;    
    }
  }
}
