using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess.Context;
using SYRATO.SELLEZO.OperationContracts.CQRS;
using SYRATO.SELLEZO.OperationContracts.Context;
using SYRATO.SELLEZO.SharedContracts.DataContracts;

namespace SYRATO.SELLEZO.DataAccess.QueryHandler
{
    /// <summary>
    /// Lists every role the user does not hold yet, meaning the roles that can still be assigned.
    /// </summary>
    public class UserRolesToAddByIdQueryHandler : IQueryHandler<UserRolesToAddByIdQuery, IEnumerable<RoleDto>>
    {
        private readonly IContextFactory _contextFactory;

        public UserRolesToAddByIdQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<RoleDto> Handle(UserRolesToAddByIdQuery query)
        {
            using (var dbContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // An unknown user id matches no role's users, so all roles are returned.
                var roles =
                    dbContext.Roles.Where(r => r.Users.Select(u => u.Id).Contains(query.UserId) == false).ToArray();

                return roles.Select(userRole => new RoleDto()
                {
                    Id = userRole.Id,
                    Name = userRole.Name,
                }).ToArray();
            }
        }
    }
}
