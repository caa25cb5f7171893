using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserRolesToAddByIdQuery : IQuery<IEnumerable<RoleDto>>
    {
        public Guid UserId { get; }

        public UserRolesToAddByIdQuery(Guid userId)
        {
            UserId = userId;
        }
    }
}
