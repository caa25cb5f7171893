using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.DatabaseTools
{
    public class BackupDatabaseCommand : ICommandWithReturnValue<string>
    {
        public string ConnectionString { get; }

        public BackupDatabaseCommand(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
