using System.Collections.Generic;
using SYRATO.AuthenticationClientShared_.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserNamesByResourceKeysQuery : IQuery<IReadOnlyList<JpsResourceInfo>>
    {
        public IEnumerable<JpsResourceKey> JpsResourceKeys { get; }

        public UserNamesByResourceKeysQuery(IEnumerable<JpsResourceKey> jpsResourceKeys)
        {
            JpsResourceKeys = jpsResourceKeys;
        }
    }
}
