/*
 * Registers Discovery as the singleton IDiscovery, so every resolve shares one instance and thus
 * one cached discovery result.
 */
using SYRATO.ModuleLoader_;
using SimpleInjector;
using SYRATO.SELLEZO.OperationContracts_.Server;
using System.ComponentModel.Composition;

namespace SYRATO.SELLEZO.ServiceDiscovery_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IDiscovery, Discovery>(Lifestyle.Singleton);
        }
    }
}
