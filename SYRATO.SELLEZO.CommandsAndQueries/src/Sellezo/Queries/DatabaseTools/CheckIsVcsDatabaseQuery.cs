using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
    public class CheckIsVcsDatabaseQuery : IQuery<bool>
    {
        public string ConnectionString { get; }

        public CheckIsVcsDatabaseQuery(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
