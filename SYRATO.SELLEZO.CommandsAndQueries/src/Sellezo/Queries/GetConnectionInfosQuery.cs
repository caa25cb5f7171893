using System.Collections.Generic;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class GetConnectionInfosQuery : IQuery<IEnumerable<ConnectionInfo>>
    {
    }
}
