/*
 * The module initializer is exported through MEF, and Initialize registers the license server's
 * services in the Simple Injector container, all as singletons. LicenseAssignmentManager is
 * registered once, and that single registration is added for four interfaces. All four therefore
 * resolve to one shared instance, which holds the cached assignment list.
 */
using System.ComponentModel.Composition;
using SYRATO.LicenseServer_.Abstractions;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SimpleInjector;

namespace SYRATO.LicenseServer_
{
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            container.Register<IClock, StandardClock>(Lifestyle.Singleton);
            container.Register<ILicenseContingent, LicenseContingent>(Lifestyle.Singleton);
            container.Register<ILicensePackageStore, LicensePackageStore>(Lifestyle.Singleton);
            container.Register<ILicensePackageValidator, LicensePackageValidator>(Lifestyle.Singleton);
            container.Register<IServiceInfo, ServiceInfo>(Lifestyle.Singleton);
            container.Register<ILicenseAssignmentStore, LicenseAssignmentStore>(Lifestyle.Singleton);
            container.Register<ILicenseService, LicenseService>(Lifestyle.Singleton);
            container.Register<ILicenseConverter, LicenseConverter>(Lifestyle.Singleton);
            // RegisterSingleton is shorthand for Register with Lifestyle.Singleton.
            container.RegisterSingleton<ILicenseRestrictionsManager, LicenseRestrictionsManager>();
            container.RegisterSingleton<ILicenseServiceSignalR, LicenseServiceSignalR>();

            // Registering the class separately for each interface with Register would create
            // separate singletons, each with its own assignment cache.
            var registration = Lifestyle.Singleton.CreateRegistration<LicenseAssignmentManager>(container);
            container.AddRegistration(typeof(ILicenseAssignmentInfo), registration);
            container.AddRegistration(typeof(ILicenseAssignment), registration);
            container.AddRegistration(typeof(ILicenseInfo), registration);
            container.AddRegistration(typeof(ILicenseUpdate), registration);
        }
    }
}
