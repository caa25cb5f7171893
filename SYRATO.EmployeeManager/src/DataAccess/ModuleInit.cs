/*
 * Registers the data-access parts in the container that ContainerFactory passes in: one connection
 * factory and the query and command handlers. GetEmployeeQueryHandler and both command handlers
 * are bound explicitly to their closed handler interfaces. The two list handlers go through the
 * RegisterQueryHandler extension. Handlers get the default transient lifestyle, while the
 * connection factory is shared.
 */
using SYRATO.CQRS.Command;
using SYRATO.CQRS.ContainerExtensions.Extensions;
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.Commands;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using SYRATO.EmployeeManager.DataAccess.Commands;
using SYRATO.EmployeeManager.DataAccess.Components;
using SYRATO.EmployeeManager.DataAccess.Querys;
using SimpleInjector;

namespace SYRATO.EmployeeManager.DataAccess
{
   internal class ModuleInit
   {
      public void Initialize(Container container)
      {
         // As a singleton, one connection factory instance serves every handler resolved from this
         // container.
         container.Register<ISqlConnectionFactory, SqlConnectionFactory>(Lifestyle.Singleton);

         container.Register<IQueryHandler<GetEmployeeQuery, Contracts.Internals.DataContracts.Employee>, GetEmployeeQueryHandler>();
         container.RegisterQueryHandler<GetEmployeesQueryHandler>();
         container.RegisterQueryHandler<GetAllEmployeesQueryHandler>();

         container.Register<ICommandHandler<CloneEmployeeCommand, Contracts.Internals.DataContracts.EmployeeKey>, CloneEmployeeCommandHandler>();
         container.Register<ICommandHandler<DeactivateEmployeeCommand>, DeactivateEmployeeCommandHandler>();
      }
   }
}
