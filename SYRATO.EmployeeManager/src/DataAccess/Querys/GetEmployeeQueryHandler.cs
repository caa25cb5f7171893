/*
 * Loads one employee by company id and staff id through the inherited Execute. The key is
 * validated before any query runs, and the handler returns the first matching row, or null when no
 * row matches.
 */
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.DataAccess.Components;
using System.Linq;
using System;

namespace SYRATO.EmployeeManager.DataAccess.Querys
{
   internal class GetEmployeeQueryHandler : GetEmployeesBase, IQueryHandler<GetEmployeeQuery, Employee>
   {
      private readonly ISqlConnectionFactory _sqlConnectionFactory;

      public GetEmployeeQueryHandler(ISqlConnectionFactory sqlConnectionFactory) : base(sqlConnectionFactory)
      {
         _sqlConnectionFactory = sqlConnectionFactory;
      }

      public Employee Execute(GetEmployeeQuery query)
      {
         // The checks run in order: null key, then Id, then CompanyId. A key of Id 5 with
         // CompanyId 0 fails on the third check. nameof(query.Key) yields just "Key".
         if (query.Key == null)
         {
            throw new ArgumentNullException(nameof(query.Key));
         }

         if (query.Key.Id == 0)
         {
            throw new ArgumentException("Id darf nicht 0 sein.");
         }

         if (query.Key.CompanyId == 0)
         {
            throw new ArgumentException("CompanyId darf nicht 0 sein.");
         }

         var param = new
         {
            CompId = query.Key.CompanyId,
            StaffId = query.Key.Id
         };

         // Both columns must match. FirstOrDefault turns an empty result into null, which
         // Manager.GetEmployee returns unchanged.
         return Execute($"WHERE (StafStaffID = @StaffId) AND (StafCompId = @CompId)", param).FirstOrDefault();
      }
   }
}
