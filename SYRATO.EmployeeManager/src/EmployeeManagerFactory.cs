/*
 * A builder for managers. UseDataAccessSql stores the SQL configuration and returns the factory
 * for chaining. CreateEmployeeManager requires that configuration first, then builds a fresh
 * container for each call and resolves IManager from it.
 */
using System;
using SYRATO.EmployeeManager.Contracts.DataContracts;

namespace SYRATO.EmployeeManager
{
   public class EmployeeManagerFactory : IEmployeeManagerFactory
   {
      private DataAccessConfigurationSql _dataAccessConfigurationSql;

      public IManager CreateEmployeeManager()
      {
         // Calling CreateEmployeeManager before UseDataAccessSql fails here.
         if (_dataAccessConfigurationSql == null)
         {
            throw new InvalidOperationException("Erstellen eines EmployeeManager ist nicht möglich. Grund: Es wurde kein DataAccess konfiguriert!");
         }

         // Each call creates a new container, so singletons such as the mapper and the connection
         // factory are not shared between managers.
         var container = ContainerFactory.CreateContainer(_dataAccessConfigurationSql);

         return container.GetInstance<IManager>();
      }

      public IEmployeeManagerFactory UseDataAccessSql(DataAccessConfigurationSql dataAccessConfigurationSql)
      {
         // A null argument throws and leaves any previously stored configuration in place.
         _dataAccessConfigurationSql = dataAccessConfigurationSql ?? throw new ArgumentNullException(nameof(dataAccessConfigurationSql));
         return this;
      }
   }
}
