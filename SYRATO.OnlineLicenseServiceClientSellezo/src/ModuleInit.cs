/*
 * Registers the Sellezo license service client as a container singleton, so every resolution of
 * its interface shares one instance and one REST client.
 */
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SimpleInjector;
using System.ComponentModel.Composition;

namespace SYRATO.SELLEZO.OnlineLicenseServiceClientSellezo_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit :IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IOnlineLicenseServiceSellezo, OnlineLicenseServiceClientSellezo>(Lifestyle.Singleton);
        }
    }
}
