using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserPermissionsByIdQuery : IQuery<IReadOnlyList<PermissionDto>>
    {
        public Guid UserId { get; }

        public UserPermissionsByIdQuery(Guid userId)
        {
            UserId = userId;
        }
    }
}
