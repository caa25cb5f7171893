using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserRolesByIdQuery : IQuery<IEnumerable<RoleDto>>
    {
        public Guid Id { get; }

        public UserRolesByIdQuery(Guid id)
        {
            Id = id;
        }
    }
}
