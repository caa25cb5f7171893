using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
    public class GetLastBackupDateQuery : IQuery<DateTime?>
    {
        public string ConnectionString { get; }

        public GetLastBackupDateQuery(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
