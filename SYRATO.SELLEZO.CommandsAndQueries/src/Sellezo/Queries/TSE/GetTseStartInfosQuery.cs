using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE
{
    public class GetTseStartInfosQuery : IQuery<IReadOnlyList<TseStartInformation>>
    {
    }
}
