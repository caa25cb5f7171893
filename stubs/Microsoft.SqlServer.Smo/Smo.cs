// Stand-in for SQL Server Management Objects (SMO), written from its callers in SYRATO.MssqlMaintenance:
// Server(ServerConnection), ServerConnection(SqlConnection), ConnectionContext.ExecuteNonQuery(StringCollection)
// and the RecoveryModel enum (values as sys.databases.recovery_model). ExecuteNonQuery runs each script batch by
// batch, split at "GO" lines, on the given connection.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        public ServerConnection(SqlConnection sqlConnection)
        {
            SqlConnectionObject = sqlConnection ?? throw new ArgumentNullException(nameof(sqlConnection));
        }

        public SqlConnection SqlConnectionObject { get; }

        public int StatementTimeout { get; set; } = 600;

        public int ExecuteNonQuery(string sqlCommand)
        {
            var result = 0;
            foreach (var batch in BatchSeparator.Split(sqlCommand))
            {
                if (string.IsNullOrWhiteSpace(batch))
                    continue;

                if (SqlConnectionObject.State != ConnectionState.Open)
                    SqlConnectionObject.Open();

                using (var command = new SqlCommand(batch, SqlConnectionObject) { CommandTimeout = StatementTimeout })
                {
                    result += Math.Max(command.ExecuteNonQuery(), 0);
                }
            }

            return result;
        }

        public int[] ExecuteNonQuery(StringCollection sqlCommands)
        {
            var results = new List<int>();
            foreach (var sqlCommand in sqlCommands)
                results.Add(ExecuteNonQuery(sqlCommand));
            return results.ToArray();
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum RecoveryModel
    {
        Full = 1,
        BulkLogged = 2,
        Simple = 3
    }

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection ?? throw new ArgumentNullException(nameof(serverConnection));
        }

        public ServerConnection ConnectionContext { get; }
    }
}
