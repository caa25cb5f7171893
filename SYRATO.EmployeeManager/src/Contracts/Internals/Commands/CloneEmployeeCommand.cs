/*
 * A command asking to clone an existing employee, whose result is the new employee's EmployeeKey.
 * The private constructor means instances only come from Create, which checks the parameters
 * first.
 */
using System;
using SYRATO.CQRS.Command;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;

namespace SYRATO.EmployeeManager.Contracts.Internals.Commands
{
   internal class CloneEmployeeCommand : ICommand<EmployeeKey>
   {
      private CloneEmployeeCommand(CloneEmployeeParamsDto cloneParams)
      {
         CloneParams = cloneParams;
      }

      public CloneEmployeeParamsDto CloneParams { get; private set; }
      public Guid Guid { get; }

      /// <summary>
      /// Create rejects a null object, a SourceEmployeeId of zero or below, and a DisplayName that
      /// is null, empty or whitespace. All other fields, CloneEmployeeId included, pass through
      /// unchecked.
      /// </summary>
      public static CloneEmployeeCommand Create(CloneEmployeeParamsDto cloneParams)
      {
         if (cloneParams == null)
         {
            throw new ArgumentNullException(nameof(cloneParams));
         }

         if (cloneParams.SourceEmployeeId <= 0)
         {
            throw new ArgumentException("SourceEmployeeId muss einen Wert >0 haben.");
         }

         if (string.IsNullOrWhiteSpace(cloneParams.DisplayName))
         {
            throw new ArgumentException("DisplayName muss einen Wert haben.");
         }

         return new CloneEmployeeCommand(cloneParams);
      }
   }
}
