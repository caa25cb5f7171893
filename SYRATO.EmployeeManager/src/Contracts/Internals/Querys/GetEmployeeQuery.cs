/*
 * A query for a single employee by key. The key is not checked here; GetEmployeeQueryHandler
 * rejects a null key or zero ids.
 */
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;

namespace SYRATO.EmployeeManager.Contracts.Internals.Querys
{
   internal class GetEmployeeQuery : BaseQuery<Employee>
   {
      public GetEmployeeQuery(EmployeeKey key)
      {
         Key = key;
      }

      public EmployeeKey Key { get; }
   }
}
