using System.ServiceModel;

namespace SYRATO.SELLEZO.Communication_
{
    public class BaseServiceHostFactory
    {
        public static ServiceHost CreateBaseServiceHost(object instance, params System.Uri[] addresses)
        {
            var host = new ServiceHost(instance, addresses);
            host.AddServiceDiscovery();
            host.EnableIncludeExceptionDetailInFaults();
            BindingFactory.LeaveOutHelpPageTransactionFlow(host);
            host.ConfigureCustomClientAuthByCertificate();
            return host;
        }
    }
}
