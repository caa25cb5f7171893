using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
    public class CheckDatabaseQuery : IQuery<string>
    {
        public string ConnectionString { get; }

        public CheckDatabaseQuery(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
