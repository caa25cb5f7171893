using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.DataAccess_.Components;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.DataAccess_.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SimpleInjector;

// ReSharper disable once CheckNamespace
namespace SYRATO.SELLEZO.DataAccess_
{
    /// <summary>
    /// Exported through MEF so the module loader finds this class and calls Initialize with the
    /// shared container.
    /// </summary>
    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            // These services are singletons, so one instance serves every handler resolved from
            // the container.
            container.RegisterSingleton<IContextFactory, ContextFactory>();
            container.RegisterSingleton<ICommandProcessor, CommandProcessor>();
            container.RegisterSingleton<IQueryProcessor, QueryProcessor>();
            container.Register<IUserFactory, UserFactory>(Lifestyle.Singleton);
            container.RegisterSingleton<IDbLicenseFunctionsProxy,DbLicenseFunctionsProxy>();

            // Handler types are matched by the open interface's name, not its type, so an
            // interface with the same name from another namespace also qualifies.
            var queryHandlerAssemblyTypes = Assembly.GetAssembly(typeof(ModuleInit))
                                      .GetTypes()
                                      .Where(
                                          t => t.IsInterface == false
                                               && t.GetInterfaces().Any(x => x.Name == typeof(IQueryHandler<,>).Name))
                                      .ToArray();

            // Registers every closed implementation found; two handlers for the same query and
            // result types make this registration throw.
            container.Register(typeof(IQueryHandler<,>), queryHandlerAssemblyTypes);


            var commandHandlerAssemblyTypes = Assembly.GetAssembly(typeof(ModuleInit))
                                      .GetTypes()
                                      .Where(
                                          t => t.IsInterface == false
                                               && t.GetInterfaces().Any(x => x.Name == typeof(ICommandHandler<>).Name))
                                      .ToArray();

            container.Register(typeof(ICommandHandler<>), commandHandlerAssemblyTypes);

            // A type implementing several handler interfaces lands in more than one list and is
            // registered under each.
            var commandWithReturnValueHandlerAssemblyTypes = Assembly.GetAssembly(typeof(ModuleInit))
                                     .GetTypes()
                                     .Where(
                                         t => t.IsInterface == false
                                              && t.GetInterfaces().Any(x =>
                                                  x.Name == typeof(ICommandWithReturnValueHandler<,>).Name))
                                     .ToArray();

            container.Register(typeof(ICommandWithReturnValueHandler<,>), commandWithReturnValueHandlerAssemblyTypes);
        }
    }
}
