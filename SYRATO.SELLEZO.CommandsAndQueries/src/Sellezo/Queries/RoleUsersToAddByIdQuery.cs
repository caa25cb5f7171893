using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class RoleUsersToAddByIdQuery : IQuery<IEnumerable<UserDto>>
    {
        public Guid RoleId { get; }

        public RoleUsersToAddByIdQuery(Guid roleId)
        {
            RoleId = roleId;
        }
    }
}
