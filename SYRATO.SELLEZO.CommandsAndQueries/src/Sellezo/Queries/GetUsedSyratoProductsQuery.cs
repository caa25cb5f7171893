using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetUsedSyratoProductsQuery : IQuery<IReadOnlyList<string>>
    {
    }
}
