/*
 * Declares an empty configuration class that has no members.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class EmployeeManagerConfiguration
{ }
