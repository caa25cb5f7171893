/*
 * Registers the connection-info service clients and their supporting types in a Simple Injector
 * container, each as a singleton shared for the container's lifetime.
 */
using SYRATO.ConnectionInfoServiceAdminClient_;
using SYRATO.ConnectionInfoServiceClient;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SimpleInjector;

namespace SYRATO.SELLEZO.ServerApp_
{
    public static class ConnectionInfoServiceClientRegistrations
    {
        public static void RegisterComponents(Container container)
        {
            container.Register<IConnectionInfoServiceAdminClient, ConnectionInfoServiceAdminClient>(Lifestyle.Singleton);
            // The implementation is qualified with its namespace because that namespace has the
            // same name as the class.
            container.Register<IConnectionInfoServiceClient, ConnectionInfoServiceClient.ConnectionInfoServiceClient>(Lifestyle.Singleton);
            container.RegisterSingleton<ChannelFactoryBuilder>();
            container.RegisterSingleton<ConfigAccess>();
        }
    }
}
