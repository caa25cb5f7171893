/*
 * Registers the connection-info service client and two helper types as singletons in a
 * SimpleInjector container, so each resolution returns one shared instance.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;

using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.ConnectionInfoServiceClient;
using SimpleInjector;


namespace SYRATO.SELLEZO.ServerService_
{
    public static class ConnectionInfoServiceClientRegistrations
    {
        #region Public Methods

        public static void RegisterComponents(Container container)
        {
            // Bound to its interface, while the two helpers below are resolved by their concrete
            // types.
            container.Register<IConnectionInfoServiceClient, ConnectionInfoServiceClient.ConnectionInfoServiceClient>(Lifestyle.Singleton);
            container.RegisterSingleton<ChannelFactoryBuilder>();
            container.RegisterSingleton<ConfigAccess>();
        }

        #endregion Public Methods
    }
}
