using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserByTcsUserIdQuery : IQuery<UserDto>
    {
        public Guid TcsUserId { get; }

        public UserByTcsUserIdQuery(Guid tcsUserId)
        {
            TcsUserId = tcsUserId;
        }
    }
}
