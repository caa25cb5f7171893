using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
    public class GetDatabaseSizeQuery : IQuery<string>
    {
        public string ConnectionString { get; }

        public GetDatabaseSizeQuery(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
