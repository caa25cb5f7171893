using SYRATO.ModuleLoader_;
using SimpleInjector;
using LazyCache;
using System.ComponentModel.Composition;

namespace SYRATO.SELLEZO.ClientService
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            // Registers a single shared LazyCache instance for all modules; the lambda is called
            // once, on first resolution.
            container.RegisterSingleton<IAppCache>(() => new CachingService());
        }
    }

}
