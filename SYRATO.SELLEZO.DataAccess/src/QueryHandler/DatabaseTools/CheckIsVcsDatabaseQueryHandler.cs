/*
 * Tells whether the database behind the query's connection string has a dbo.CashTerminals table,
 * by counting matching rows in INFORMATION_SCHEMA.TABLES.
 */
using System.Data.SqlClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.DatabaseTools
{
    internal class CheckIsVcsDatabaseQueryHandler : IQueryHandler<CheckIsVcsDatabaseQuery, bool>
    {
        public bool Handle(CheckIsVcsDatabaseQuery query)
        {
            using (var connection = new SqlConnection(query.ConnectionString))
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND " +
                                          " TABLE_NAME = 'CashTerminals'";
                    connection.Open();

                    // COUNT(*) comes back as a boxed int, so the cast holds; only a count of
                    // exactly 1 gives true.
                    var result = (int)command.ExecuteScalar() == 1;
                    return result;
                }
            }
        }
    }
}
