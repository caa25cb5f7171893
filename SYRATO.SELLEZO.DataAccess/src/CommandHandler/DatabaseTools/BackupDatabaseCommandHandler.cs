/*
 * Takes a copy-only SQL Server backup of the database named in the command's connection string and
 * reports the outcome as text. The backup file is named from the catalog and the local time, and a
 * copy-only backup leaves the server's regular backup sequence unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.DatabaseTools
{
    internal class BackupDatabaseCommandHandler : ICommandWithReturnValueHandler<BackupDatabaseCommand, string>
    {
        public string Handle(BackupDatabaseCommand command)
        {
            var scsb = new SqlConnectionStringBuilder(command.ConnectionString);

            using (var conn = new SqlConnection(scsb.ConnectionString))
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "BACKUP DATABASE @databaseName TO DISK = @path WITH COPY_ONLY";
                    // Zero removes the command timeout, so a long backup is not cut off by the
                    // client.
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("@databaseName", scsb.InitialCatalog);
                    // The file name is the catalog plus local time, for example
                    // "Shop_yyyyMMdd_HHmmss.Bak". The relative path is resolved by the server, not
                    // on this machine.
                    cmd.Parameters.AddWithValue("@path", $"{scsb.InitialCatalog}_{DateTime.Now:yyyyMMdd_HHmmss}.Bak");
                    cmd.CommandType = CommandType.Text;

                    conn.Open();
                    var result = cmd.ExecuteNonQuery().ToString();
                    // ExecuteNonQuery returns -1 for a statement that affects no rows, which is
                    // mapped to "OK". Any other count is passed back as its text.
                    return result == "-1" ? "OK" : result;
                }
            }
        }
    }
}
