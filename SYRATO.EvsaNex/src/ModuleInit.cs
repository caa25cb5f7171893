/*
 * Registers EvsaNex as the singleton IEvsaNex, so every resolving module shares one set of cached
 * values.
 */
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.OperationContracts_;
using SimpleInjector;
using System.ComponentModel.Composition;

namespace SYRATO.EvsaNex_
{
    // giver adgang til SELLEZO-Guid og Beskrivelse
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container) =>
            container.Register<IEvsaNex, EvsaNex>(Lifestyle.Singleton);
    }
}
