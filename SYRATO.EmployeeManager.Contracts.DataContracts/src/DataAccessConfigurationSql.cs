/*
 * Carries a SQL connection string as a settable property, with nothing here to validate it or
 * check it for null.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class DataAccessConfigurationSql
{
    public string ConnectionString { get; set; }
}
