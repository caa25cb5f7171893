/*
 * Declares the public employee contract: lookups by EmployeeKey, integer company id or CompanyKey,
 * plus cloning and deactivation.
 */
using SYRATO.EmployeeManager.Contracts.DataContracts;
using System.Collections.Generic;

namespace SYRATO.EmployeeManager
{
    public interface IManager
    {
        Employee GetEmployee(EmployeeKey key);
        /// <summary>
        /// Returns a concrete List and takes an integer company id, unlike the IEnumerable,
        /// CompanyKey-based lookups below.
        /// </summary>
        List<Employee> GetActivEmployees(int companyId);
        IEnumerable<Employee> GetAllEmployees();
        IEnumerable<Employee> GetJobResponsibleEmployees(CompanyKey companyKey);
        IEnumerable<Employee> GetEmployees(CompanyKey companyKey);
        EmployeeKey CloneEmployee(CloneEmployeeParams cloneParams);
        void DeactivateEmployee(int employeeId);
    }
}
