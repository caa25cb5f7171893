/*
 * Loads every employee row by passing a WHERE fragment and a parameter object to the Execute
 * method inherited from GetEmployeesBase. The only filter applied is a staff id different from 0.
 */
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using System.Collections.Generic;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.DataAccess.Components;

namespace SYRATO.EmployeeManager.DataAccess.Querys
{
   internal class GetAllEmployeesQueryHandler : GetEmployeesBase, IQueryHandler<GetAllEmployeesQuery, IEnumerable<Employee>>
   {
      private readonly ISqlConnectionFactory _sqlConnectionFactory;

      public GetAllEmployeesQueryHandler(ISqlConnectionFactory sqlConnectionFactory) : base(sqlConnectionFactory)
      {
         _sqlConnectionFactory = sqlConnectionFactory;
      }

      public IEnumerable<Employee> Execute(GetAllEmployeesQuery query)
      {
         // The anonymous object supplies @StaffId. A value of 0 drops only the rows whose
         // StafStaffID is 0.
         var param = new
         {
            StaffId = 0
         };

         return Execute($"WHERE (StafStaffID <> @StaffId)", param);
      }
   }
}
