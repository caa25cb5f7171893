/*
 * Builds the Simple Injector container at application start and makes it MVC's dependency
 * resolver. Assemblies from the bin folder add their registrations first. Then come service
 * clients, the cache, config readers, AutoMapper, the Identity types, and finally the controllers
 * and filter provider. Registration must finish before the resolver is set, because the first
 * resolve locks the container.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SYRATO.PCSv2Clients.ApiClient;
using SYRATO.PCSv2Clients.ApiRestClient_;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.ConfigReader_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerApp_.Models;
using SYRATO.SELLEZO.ServerApp_.Services;
using LazyCache;
using Microsoft.AspNet.Identity;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Integration.Web;
using SimpleInjector.Integration.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class SimpleInjectorConfig
    {
        public static void RegisterComponents()
        {
            var container = new Container();
            // Services registered as Lifestyle.Scoped, such as the user manager and the user
            // store, get one instance per HTTP request.
            container.Options.DefaultScopedLifestyle = new WebRequestLifestyle();

            var binFolder = Path.Combine(HttpRuntime.AppDomainAppPath,
                "bin");
            ModuleLoade.LoadModules(container, binFolder, "SYRATO.SELLEZO.ServiceDiscovery.dll");
            ModuleLoade.LoadModules(container, binFolder, "SYRATO.SELLEZO.TcsServiceClient.dll");
            ModuleLoade.LoadModules(container, binFolder, "SYRATO.SELLEZO.SharedComponents.dll");

            container.RegisterInstance<System.Configuration.Configuration>(StaticConfig.Configuration);

            //SELLEZO Services
            
            container.Register<IServerAppToServerSvc, ServerAppToServerSvcClient>(Lifestyle.Singleton);
            container.Register<ILicenseService, LicenseServiceClient>(Lifestyle.Singleton);

            container.Register<IRmaResourceManager,
                global::SYRATO.SELLEZO.ServerComponents_.RmaResourceManager>(Lifestyle.Singleton);
            container.Register<IProductInfoManager, global::SYRATO.SELLEZO.ServerComponents_.ProductInfoManager>(
                Lifestyle.Singleton);

            container.Register<IConfigAccess, ConfigAccess>(Lifestyle.Singleton);
            container.Register<IApiRestClient, global::SYRATO.PCSv2Clients.ApiRestClient_.ApiRestClient>(Lifestyle.Singleton);
            container.Register<IPCSv2Client, PCSv2Client>(Lifestyle.Singleton);
            
            // One CachingService instance is shared by the whole application.
            container.RegisterSingleton<IAppCache>(() =>
            {
                var cache = new CachingService();
                return cache;
            });

            // No lifestyle is given, so Simple Injector's transient default creates a new reader
            // on each resolve.
            container.Register<IConfigReader, ConfigReader_.ConfigReader>();

            RegisterAutoMapper(container);
            RegisterAuthentification(container);

            container.RegisterMvcControllers(Assembly.GetExecutingAssembly());
            container.RegisterMvcIntegratedFilterProvider();

            DependencyResolver.SetResolver(new SimpleInjectorDependencyResolver(container));
            // Resolving here creates the singleton server client during startup instead of on the
            // first request, and locks the container against further registrations.
            DependencyResolver.Current.GetService<IServerAppToServerSvc>();
        }

        private static void RegisterAutoMapper(Container container)
        {
            // The MapperConfiguration is built once here; the container creates the IMapper from
            // it on first use and then reuses it.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new AutoMapperConfig());
            });

            container.RegisterSingleton<IMapper>(() => config.CreateMapper());
        }

        private static void RegisterAuthentification(Container container)
        {
            container.Register<ApplicationUserManager>(Lifestyle.Scoped);
            container.Register<ApplicationSignInManager>(Lifestyle.Scoped);
            // ApplicationUserManager's constructor needs IUserStore<ApplicationUser>, so each
            // request's manager receives that request's CustomUserStore.
            container.Register<IUserStore<ApplicationUser>, CustomUserStore>(Lifestyle.Scoped);
            // Registers the OWIN authentication manager. During container verification there is no
            // HTTP request, so a throwaway OwinContext with an empty environment supplies one.
            // Otherwise it comes from the current request's OWIN context.
            container.Register(() =>
                container.IsVerifying()
                    ? new OwinContext(new System.Collections.Generic.Dictionary<string, object>()).Authentication
                    : HttpContext.Current.GetOwinContext().Authentication, Lifestyle.Scoped);
        }
    }
}
