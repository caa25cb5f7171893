/*
 * Wraps a single integer id in its own company key type.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class CompanyKey
{
    public int Id { get; set; }
}
