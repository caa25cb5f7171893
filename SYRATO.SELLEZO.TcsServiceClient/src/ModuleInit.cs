/*
 * Registers the stamp service client as the one IStampService instance, and the channel factory
 * builder as a singleton, when the module loader initializes this exported module.
 */
using System.ComponentModel.Composition;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.TcsServiceClient.ServiceContracts;
using SimpleInjector;

namespace SYRATO.SELLEZO.TcsServiceClient
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IStampService, StampServiceClient>(Lifestyle.Singleton);
            container.RegisterSingleton<ChannelFactoryBuilder>();
        }
    }
}
