/*
 * Registers the server components' services in a SimpleInjector container. The class is exported
 * through MEF under IModuleInit, so a module loader can find it and call Initialize with the
 * shared container before anything is resolved. Every registration except the UDP discovery
 * listener is a singleton, so one instance of each is shared for the container's lifetime.
 */
using System.ComponentModel.Composition;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SimpleInjector;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.ServerComponents_.ConnectionManager;
using SYRATO.VvwApiClients.ApiClient;
using SYRATO.VvwApiClients.ApiRestClient;
using SYRATO.VvwApiClients.Contracts.OperationContracts;
using LazyCache;

namespace SYRATO.SELLEZO.ServerComponents_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IConnectionInfoService, ConnectionInfoServiceCore>(Lifestyle.Singleton);
            // Resolving IConnectionInfoService returns ConnectionInfoService wrapping the
            // ConnectionInfoServiceCore registered above, and both are single instances.
            container.RegisterDecorator<IConnectionInfoService, ConnectionInfoService>(Lifestyle.Singleton);

            container.Register<ITseApi, TseApi>(Lifestyle.Singleton);
            container.Register<IAutoUpdateManager, AutoUpdateManager>(Lifestyle.Singleton);
            container.Register<SYRATO.SELLEZO.OperationContracts_.IFileStore, FileStore>(Lifestyle.Singleton);
            container.Register<IProductInfoManager, ProductInfoManager>(Lifestyle.Singleton);
            container.Register<ILanguageManager, LanguageManager>(Lifestyle.Singleton);
            container.Register<IRmaResourceManager, RmaResourceManager>(Lifestyle.Singleton);
            // No lifestyle is passed, so the container's default applies, which is transient
            // unless configured otherwise, giving each resolution a new listener.
            container.Register<IUdpBroadcastDiscoveryListener, UdpBroadcastDiscoveryListener>();
            // The factory runs only once, so every consumer shares one cache.
            container.RegisterSingleton<IAppCache>(() => new CachingService());
            
            container.Register<ITseClient, TseClient>(Lifestyle.Singleton);

            container.RegisterSingleton<SYRATO.VvwApiClients.Contracts.OperationContracts.IConfigAccess, ConfigAccess>();
            container.Register<IVvwRestClient, VvwRestClient>(Lifestyle.Singleton);
            container.Register<IVvwClient, VvwClient>(Lifestyle.Singleton);
            container.Register<ISetupProvider, SetupProvider>(Lifestyle.Singleton);
        }
    }

}
