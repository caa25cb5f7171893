/*
 * Declares one internal contract whose single method returns a SqlConnection for data-access code.
 */
using System.Data.SqlClient;

namespace SYRATO.EmployeeManager.DataAccess.Components
{
    internal interface ISqlConnectionFactory
    {
        SqlConnection GetOpenSqlConnection();
    }
}
