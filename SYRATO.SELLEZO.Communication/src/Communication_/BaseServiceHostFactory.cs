/*
 * Builds a WCF ServiceHost around an existing service instance and the given base addresses. It
 * runs AddServiceDiscovery, EnableIncludeExceptionDetailInFaults, LeaveOutHelpPageTransactionFlow
 * and ConfigureCustomClientAuthByCertificate in that order, then returns the host unopened so the
 * caller opens it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace SYRATO.SELLEZO.Communication_
{
    public class BaseServiceHostFactory
    {
        public static ServiceHost CreateBaseServiceHost(object instance, params System.Uri[] addresses)
        {
            // This constructor hosts that one instance, so the service class must use
            // InstanceContextMode.Single or opening the host fails.
            var host = new ServiceHost(instance, addresses);
            host.AddServiceDiscovery();
            host.EnableIncludeExceptionDetailInFaults();
            BindingFactory.LeaveOutHelpPageTransactionFlow(host);
            host.ConfigureCustomClientAuthByCertificate();
            // Mono's throttle keeps the .NET 3.5 defaults (10 sessions per host) and ends no idle session: under Mono
            // the hosts take the .NET 4 defaults, so a few channels a caller left open do not block the service.
            if (BindingFactory.PipeOverLoopbackTcp)
                host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentCalls = 16 * Environment.ProcessorCount,
                    MaxConcurrentSessions = 100 * Environment.ProcessorCount, MaxConcurrentInstances = 116 * Environment.ProcessorCount });
            // With PipeOverLoopbackTcp set, the limits scale with processor count: on 4 processors
            // that gives 64 calls, 400 sessions and 464 instances (calls plus sessions).
            return host;
        }
    }
}
