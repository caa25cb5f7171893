using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using LazyCache;
using SimpleInjector;
using System.ComponentModel.Composition;

namespace SYRATO.SELLEZO.ClientComponents_;

[Export(typeof(IModuleInit))]
public class ModuleInit : IModuleInit
{
    /// <summary>
    /// Called through the MEF export when the module loads; all services are singletons (the
    /// singleton FileStoreClient depends on the endpoint service).
    /// </summary>
    public void Initialize(Container container)
    {
        container.Register<ISoftwareBuilder, SoftwareBuilder>(Lifestyle.Singleton);
        container.Register<IHardwareBuilder, HardwareBuilder>(Lifestyle.Singleton);
        container.Register<INetworkBuilder, NetworkBuilder>(Lifestyle.Singleton);
        container.Register<ISecurityBuilder, SecurityBuilder>(Lifestyle.Singleton);
        container.Register<IClientInformationBuilder, ClientInformationBuilder>(Lifestyle.Singleton);
        container.Register<IWindowsAccount, WindowsAccount>(Lifestyle.Singleton);
        container.Register<ITaskScheduler, TaskScheduler>(Lifestyle.Singleton);
        container.Register<IEndpointsClientService, EndpointsClientService>(Lifestyle.Singleton);
        container.Register<IFileStoreClient, FileStoreClient>(Lifestyle.Singleton);
        container.RegisterSingleton<IAppCache>(() => new CachingService());
    }
}
