/*
 * Runs SQL Server's DBCC CHECKDB on the database named as the initial catalog of the query's
 * connection string, and reports the outcome as text.
 */
using System.Data;
using System.Data.SqlClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.DatabaseTools
{
    internal class CheckDatabaseQueryHandler : IQueryHandler<CheckDatabaseQuery, string>
    {
        public string Handle(CheckDatabaseQuery query)
        {
            var builder = new SqlConnectionStringBuilder(query.ConnectionString);
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "dbcc checkdb (@databaseName)";
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@databaseName", builder.InitialCatalog);
                    // A timeout of 0 lets the command run without limit, because a full
                    // consistency check can outlast the default timeout.
                    command.CommandTimeout = 0;

                    connection.Open();
                    var queryResult = command.ExecuteNonQuery();
                    var result = queryResult.ToString();
                    // ExecuteNonQuery gives -1 for statements other than INSERT, UPDATE or DELETE,
                    // and that is reported as "OK"; any other value is returned as its number
                    // text.
                    return result == "-1" ? "OK" : result;
                }
            }
        }
    }
}
