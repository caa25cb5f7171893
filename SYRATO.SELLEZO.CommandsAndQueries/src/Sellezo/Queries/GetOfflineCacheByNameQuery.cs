using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetOfflineCacheByNameQuery : IQuery<string>
    {
        public string Name { get; }

        public GetOfflineCacheByNameQuery(string name)
        {
            Name = name;
        }
    }
}
