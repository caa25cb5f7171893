using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
    public class IsCashTerminalResetNeededQuery : IQuery<bool>
    {
        public string ConnectionString { get; }

        public IsCashTerminalResetNeededQuery(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
