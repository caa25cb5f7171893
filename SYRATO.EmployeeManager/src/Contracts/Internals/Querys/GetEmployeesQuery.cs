/*
 * A query for one company's employees, with flags that limit the result to active or
 * job-responsible employees. It implements IQuery directly with a List result, and its handler is
 * registered in ModuleInit.
 */
using SYRATO.CQRS.Query;
using System.Collections.Generic;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;

namespace SYRATO.EmployeeManager.Contracts.Internals.Querys
{
   internal class GetEmployeesQuery : IQuery<List<Employee>>
   {
      /// <summary>
      /// OnlyJobResponsible keeps its default of false in this constructor and the next one.
      /// Manager only uses the three-argument form.
      /// </summary>
      public GetEmployeesQuery(CompanyKeyDto companyKey)
      {
         CompanyKey = companyKey;
         OnlyActive = false;
      }

      public GetEmployeesQuery(CompanyKeyDto companyKey, bool onlyActive)
      {
         CompanyKey = companyKey;
         OnlyActive = onlyActive;
      }

      public GetEmployeesQuery(CompanyKeyDto companyKey, bool onlyActive, bool onlyJobResponsible)
      {
         CompanyKey = companyKey;
         OnlyActive = onlyActive;
         OnlyJobResponsible = onlyJobResponsible;
      }

      public CompanyKeyDto CompanyKey { get; }
      public bool OnlyActive { get; }
      public bool OnlyJobResponsible { get; }
   }
}
