/*
 * Plain data holder for an employee, which points to its identity through an EmployeeKey and to
 * its address through an AddressKey.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class Employee
{
    /// <summary>
    /// Key and AddressKey are reference types, so they stay null until a caller assigns them.
    /// </summary>
    public EmployeeKey Key { get; set; }

    public string ShortName { get; set; }

    public string Signature { get; set; }

    public string PhoneInternally { get; set; }

    public string PersonnelNumber { get; set; }

    public bool Active { get; set; }

    public AddressKey AddressKey { get; set; }

    public string Email { get; set; }
}
