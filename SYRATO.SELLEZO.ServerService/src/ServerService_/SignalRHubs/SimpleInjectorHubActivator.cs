using Microsoft.AspNet.SignalR.Hubs;
using SimpleInjector;

namespace SYRATO.SELLEZO.ServerService_.SignalRHubs
{
    /// <summary>
    /// Lets SignalR create the hubs through the server's container, so they get their dependencies from it.
    /// </summary>
    public class SimpleInjectorHubActivator : IHubActivator
    {
        private readonly Container _container;

        public SimpleInjectorHubActivator(Container container)
        {
            _container = container;
        }

        public IHub Create(HubDescriptor descriptor)
        {
            return (IHub)_container.GetInstance(descriptor.HubType);
        }
    }
}
