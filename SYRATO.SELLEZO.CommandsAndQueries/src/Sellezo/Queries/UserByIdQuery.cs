using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class UserByIdQuery : IQuery<UserDto>
    {
        public Guid Id { get; }

        public UserByIdQuery(Guid id)
        {
            Id = id;
        }
    }
}
