using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS
{
    public class CheckIfVcsIsInGermanyQuery : IQuery<bool>
    {
    }
}
