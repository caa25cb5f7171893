using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class RoleUsersByIdQuery : IQuery<IEnumerable<UserDto>>
    {
        public Guid RoleId { get; }

        public RoleUsersByIdQuery(Guid roleId)
        {
            RoleId = roleId;
        }
    }
}
