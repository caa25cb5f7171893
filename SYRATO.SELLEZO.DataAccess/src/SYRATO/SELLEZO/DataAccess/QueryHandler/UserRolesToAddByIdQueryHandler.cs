/*
 * Lists the roles a user does not yet hold, as id and name pairs, by querying for roles whose set
 * of users lacks the query's UserId.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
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
                // The filter runs in the database. For an unknown UserId no role contains it, so
                // every role is returned.
                var roles =
                    dbContext.Roles.Where(r => r.Users.Select(u => u.Id).Contains(query.UserId) == false).ToArray();

                // The roles were already materialized by ToArray above, so this mapping runs in
                // memory.
                return roles.Select(userRole => new RoleDto()
                {
                    Id = userRole.Id,
                    Name = userRole.Name,
                }).ToArray();
            }
        }
    }
}
