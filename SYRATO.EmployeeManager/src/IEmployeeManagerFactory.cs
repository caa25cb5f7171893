using SYRATO.EmployeeManager.Contracts.DataContracts;

namespace SYRATO.EmployeeManager
{
    /// <summary>
    /// Fluent builder of an <see cref="IManager"/>; UseDataAccessSql must be called before
    /// CreateEmployeeManager.
    /// </summary>
    public interface IEmployeeManagerFactory
    {
        IManager CreateEmployeeManager();
        IEmployeeManagerFactory UseDataAccessSql(DataAccessConfigurationSql dataAccessConfigurationSql);
    }
}
