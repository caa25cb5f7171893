/*
 * The public employee facade. Each method checks its arguments, maps public contracts to internal
 * DTOs with AutoMapper, and wraps them in a query or command. That query or command runs through
 * the injected processor, and the internal result is mapped back to the public types. The three
 * company-based list methods share GetEmployees_Intern and differ only in the two filter flags
 * they pass.
 */
using AutoMapper;
using SYRATO.CQRS.Command;
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.Commands;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using System;
using System.Collections.Generic;
using System.Linq;
using CompanyKeyDto = SYRATO.EmployeeManager.Contracts.Internals.DataContracts.CompanyKeyDto;
using InternalEmployee = SYRATO.EmployeeManager.Contracts.Internals.DataContracts.Employee;
using InternalEmployeeKey = SYRATO.EmployeeManager.Contracts.Internals.DataContracts.EmployeeKey;

namespace SYRATO.EmployeeManager
{
   public class Manager : IManager
   {
      private readonly IQueryProcessor _queryProcessor;
      private readonly ICommandProcessor _commandProcessor;

      private readonly IMapper _mapper;

      public Manager(IQueryProcessor queryProcessor, IMapper mapper, ICommandProcessor commandProcessor)
      {
         _queryProcessor = queryProcessor;
         _mapper = mapper;
         _commandProcessor = commandProcessor;
      }

      /// <summary>
      /// Returns null when no employee matches; the null result is returned without mapping.
      /// </summary>
      public Employee GetEmployee(EmployeeKey key)
      {
         if (key is null)
         {
            throw new ArgumentNullException(nameof(key));
         }

         var employeeKeyDto = _mapper.Map<InternalEmployeeKey>(key);

         var employee = _queryProcessor.Execute(new GetEmployeeQuery(employeeKeyDto));

         if (employee != null)
         {
            return _mapper.Map<Employee>(employee);
         }
         return null;
      }

      /// <summary>
      /// This check also rejects negative ids, which CompanyKeyDto.Create alone would accept. The
      /// call then asks for active employees with no job-responsible filter.
      /// </summary>
      public List<Employee> GetActivEmployees(int companyId)
      {
         if (companyId <= 0)
         {
            throw new ArgumentException("companyId muss größer 0 sein.");
         }

         var companyKeyDto = CompanyKeyDto.Create(companyId);

         return GetEmployees_Intern(companyKeyDto, true, false);
      }

      /// <summary>
      /// Select is lazy. Mapping happens only when the caller enumerates the result, and again on
      /// every enumeration, unlike the lists built in GetEmployees_Intern.
      /// </summary>
      public IEnumerable<Employee> GetAllEmployees()
      {
         var employeeDtos = _queryProcessor.Execute(GetAllEmployeesQuery.Create());

         return employeeDtos.Select(_mapper.Map<Employee>);
      }

      /// <summary>
      /// Both flags are true: only active, job-responsible employees. The company-key mapping goes
      /// through CompanyKeyDto.Create, so a key with Id 0 makes the mapping fail.
      /// </summary>
      public IEnumerable<Employee> GetJobResponsibleEmployees(CompanyKey companyKey)
      {
         if (companyKey is null)
         {
            throw new ArgumentNullException(nameof(companyKey));
         }

         var companyKeyDto = _mapper.Map<CompanyKeyDto>(companyKey);

         return GetEmployees_Intern(companyKeyDto, true, true);
      }

      /// <summary>
      /// Both flags are false, so all of the company's employees come back.
      /// </summary>
      public IEnumerable<Employee> GetEmployees(CompanyKey companyKey)
      {
         if (companyKey is null)
         {
            throw new ArgumentNullException(nameof(companyKey));
         }

         var companyKeyDto = _mapper.Map<CompanyKeyDto>(companyKey);

         return GetEmployees_Intern(companyKeyDto, false, false);
      }

      public EmployeeKey CloneEmployee(CloneEmployeeParams cloneParams)
      {
         if (cloneParams is null)
         {
            throw new ArgumentNullException(nameof(cloneParams));
         }

         // The mapped DTO is validated by CloneEmployeeCommand.Create before the command runs.
         var command = CloneEmployeeCommand.Create(_mapper.Map<Contracts.Internals.DataContracts.CloneEmployeeParamsDto>(cloneParams));

         var employeeKeyDto = _commandProcessor.Execute(command);

         return _mapper.Map<EmployeeKey>(employeeKeyDto);
      }

      public void DeactivateEmployee(int employeeId)
      {
         // Ids of zero or below are rejected here, before DeactivateEmployeeCommand.Create repeats
         // the same check.
         if (employeeId <= 0)
         {
            throw new ArgumentNullException(nameof(employeeId));
         }

         var command = DeactivateEmployeeCommand.Create(employeeId);

         _commandProcessor.Execute(command);
      }

      /// <summary>
      /// ToList maps every row at once, so the returned list is complete and independent of later
      /// enumeration.
      /// </summary>
      private List<Employee> GetEmployees_Intern(CompanyKeyDto companyKey, bool onlyActive, bool onlyJobResponsible)
      {
         var employeeDtos = _queryProcessor.Execute(new GetEmployeesQuery(companyKey, onlyActive, onlyJobResponsible));

         return employeeDtos
            .Select(x => _mapper.Map<Employee>(x))
            .ToList();
      }
   }
}
