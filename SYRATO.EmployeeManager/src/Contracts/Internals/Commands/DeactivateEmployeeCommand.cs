/*
 * A command to deactivate one employee, identified by id alone, with no result value.
 */
using SYRATO.CQRS.Command;
using System;

namespace SYRATO.EmployeeManager.Contracts.Internals.Commands
{
   internal class DeactivateEmployeeCommand : ICommand
   {
      public DeactivateEmployeeCommand(int employeeId)
      {
         EmployeeId = employeeId;
      }

      internal int EmployeeId { get; private set; }
      public Guid Guid { get; }

      /// <summary>
      /// Create throws for an id of zero or below. The public constructor stores whatever id it is
      /// given.
      /// </summary>
      public static DeactivateEmployeeCommand Create(int employeeId)
      {
         if (employeeId <= 0)
         {
            throw new ArgumentException("employeeId muss einen Wert >0 haben.");
         }
         return new DeactivateEmployeeCommand(employeeId);
      }
   }
}
