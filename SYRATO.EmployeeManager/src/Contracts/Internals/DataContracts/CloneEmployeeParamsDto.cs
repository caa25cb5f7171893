/*
 * Internal clone parameters, filled by the mapper from the public CloneEmployeeParams. Only
 * SourceEmployeeId and DisplayName are validated, and that happens in CloneEmployeeCommand.Create.
 */
using System;

namespace SYRATO.EmployeeManager.Contracts.Internals.DataContracts
{
   internal class CloneEmployeeParamsDto
   {
      public int SourceEmployeeId { get; set; }
      public int CloneEmployeeId { get; set; }
      public Guid? LinkToTcsEmployee { get; set; }
      public string PersonnelNumber { get; set; }
      public string DisplayName { get; set; }
      public string Phone { get; set; }
      public string Username { get; set; }
      public string Email { get; set; }
   }
}
