/*
 * A query with no parameters whose result is a sequence of internal Employee records. Its private
 * constructor forces callers through Create, and GetAllEmployeesQueryHandler answers it.
 */
using System.Collections.Generic;
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;

namespace SYRATO.EmployeeManager.Contracts.Internals.Querys
{
   internal class GetAllEmployeesQuery : BaseQuery<IEnumerable<Employee>>
   {
      private GetAllEmployeesQuery()
      {
      }

      public static GetAllEmployeesQuery Create()
      {
         return new GetAllEmployeesQuery();
      }
   }
}
