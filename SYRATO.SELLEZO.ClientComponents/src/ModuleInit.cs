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
    /// Called through the MEF export when the module loads; the endpoint service and the file store
    /// client (per call, as its ServiceBehavior says) use the container's default lifestyle, and the
    /// others are singletons.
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
        container.Register<IEndpointsClientService, EndpointsClientService>();
        container.Register<IFileStoreClient, FileStoreClient>();
        container.RegisterSingleton<IAppCache>(() => new CachingService());
    }
}
