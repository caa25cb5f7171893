using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetDescriptionQuery : IQuery<string>
    {
    }
}
