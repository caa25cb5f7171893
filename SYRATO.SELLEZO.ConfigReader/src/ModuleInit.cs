/*
 * Registers ConfigReader as the single shared IConfigReader in the SimpleInjector container when
 * the module loader calls Initialize.
 */
using System.ComponentModel.Composition;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SimpleInjector;

namespace SYRATO.SELLEZO.ConfigReader_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IConfigReader, ConfigReader>(Lifestyle.Singleton);
        }
    }
}
