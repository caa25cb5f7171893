/*
 * Builds a SimpleInjector container for one employee manager. The SQL data-access configuration
 * and an AutoMapper mapper are registered as singletons. The manager and the query and command
 * processors are bound with the default lifestyle. ModuleInit then adds the connection factory and
 * the query and command handlers to the same container. CreateContainer only delegates to
 * CreateBaseContainer, and every call produces a new, independent container.
 */
using SYRATO.CQRS.Command;
using SYRATO.CQRS.ContainerExtensions.Extensions;
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.Commands;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using SYRATO.EmployeeManager.DataAccess;
using SYRATO.EmployeeManager.DataAccess.Commands;
using SYRATO.EmployeeManager.DataAccess.Components;
using SYRATO.EmployeeManager.DataAccess.Querys;
using SimpleInjector;
using AutoMapper;

namespace SYRATO.EmployeeManager
{
   internal static class ContainerFactory
   {
      internal static Container CreateContainer(DataAccessConfigurationSql dataAccessConfigurationSql)
      {
         return CreateBaseContainer(dataAccessConfigurationSql);
      }

      private static Container CreateBaseContainer(DataAccessConfigurationSql dataAccessConfigurationSql)
      {
         var container = new Container();

         RegisterDataAccess(container, dataAccessConfigurationSql);
         RegisterBaseModules(container);

         return container;
      }

      private static void RegisterDataAccess(Container container, DataAccessConfigurationSql dataAccessConfigurationSql)
      {
         // The instance passed in is registered as is, so every component resolved from this
         // container shares that one configuration object.
         container.RegisterSingleton(dataAccessConfigurationSql);
      }

      private static void RegisterBaseModules(Container container)
      {
         // The mapper is built once per container and reused by every Manager that the container
         // resolves.
         container.RegisterSingleton(Mappings.GetEmployeeMapper());

         // Registered without a lifestyle argument, so SimpleInjector's default transient
         // lifestyle gives a new Manager on each resolution.
         container.Register<IManager, Manager>();

         container.Register<IQueryProcessor, QueryProcessor>();
         container.Register<ICommandProcessor, CommandProcessor>();

         // This runs after the base registrations, so the connection factory and handlers land in
         // the container built above.
         new ModuleInit().Initialize(container);
      }
   }
}
