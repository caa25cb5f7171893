using System;

namespace SYRATO.EmployeeManager.Contracts.DataContracts;

/// <summary>
/// Parameters for cloning an employee; mapped by name onto the internal CloneEmployeeParamsDto.
/// SourceEmployeeId and DisplayName are required, CloneEmployeeId 0 draws a new staff number.
/// </summary>
public class CloneEmployeeParams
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
