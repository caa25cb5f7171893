/*
 * Registers OnlineLicenseServiceConfigReader with the container as the single shared
 * IOnlineLicenseServiceConfigReader instance.
 */
using SYRATO.ModuleLoader_;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SimpleInjector;
using System.ComponentModel.Composition;

namespace SYRATO.OnlineLicenseServiceConfigReader_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            // Singleton lifestyle lets the reader's cached values persist for the container's
            // lifetime.
            container.Register<IOnlineLicenseServiceConfigReader, OnlineLicenseServiceConfigReader>(Lifestyle.Singleton);
        }
    }
}
