/*
 * Combines a company id with an employee id in one key; both are integers that default to zero
 * until set.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class EmployeeKey
{
    public int CompanyId { get; set; }

    public int Id { get; set; }
}
