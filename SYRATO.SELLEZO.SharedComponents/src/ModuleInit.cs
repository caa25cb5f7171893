/*
 * Registers this assembly's shared services in a SimpleInjector container; the MEF Export lets a
 * loader find this class as an IModuleInit and call Initialize. File storage, auth keys and the
 * version mapper are singletons, while the other registrations use the container's default
 * transient lifestyle.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using SYRATO.ModuleLoader_;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SimpleInjector;

namespace SYRATO.SELLEZO.SharedComponents_;

[Export(typeof(IModuleInit))]
public class ModuleInit : IModuleInit
{
    public void Initialize(Container container)
    {
        container.Register<IFileRepository, FileRepository>(Lifestyle.Singleton);
        container.Register<IAuthKeyGenerator, AuthKeyGenerator>(Lifestyle.Singleton);
        container.Register<INetFrameworkVersionMapper, NetFrameworkVersionMapper>(Lifestyle.Singleton);
        container.Register<IDateTimeAgent, DateTimeAgent>();
        container.Register<IServiceInfoCollector, ServiceInfoCollector>();
        container.Register<ISyratoHashcodeManager, SyratoHashcodeManager>();

        // The watchdog provider is registered only when the assembly is not running from ASP.NET's
        // shadow-copy folder, whose path contains "Temporary ASP.NET Files".
        if (!Assembly.GetExecutingAssembly()
            .Location.Contains("Temporary ASP.NET Files"))
        {
            container.Register<IWatchdogInfoProvider, WatchdogInfoProvider>(Lifestyle.Singleton);
        }
    }
}
