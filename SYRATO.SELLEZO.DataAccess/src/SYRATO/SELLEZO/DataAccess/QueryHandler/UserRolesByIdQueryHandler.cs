/*
 * Returns the id and name of every role assigned to a user, or an empty sequence when no user has
 * the query's id.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class UserRolesByIdQueryHandler : IQueryHandler<UserRolesByIdQuery, IEnumerable<RoleDto>>
    {
        private readonly IContextFactory _contextFactory;

        public UserRolesByIdQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<RoleDto> Handle(UserRolesByIdQuery query)
        {
            using (var dbContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Roles are eagerly included so that user.Roles is filled by this single query.
                var user = dbContext.Users.Include(x => x.Roles).FirstOrDefault(x => x.Id == query.Id);
                if (user == null)
                {
                    return Enumerable.Empty<RoleDto>();
                }

                // ToArray runs the projection while the context is still open, before the using
                // block disposes it.
                return user.Roles.Select(userRole => new RoleDto()
                {
                    Id = userRole.Id,
                    Name = userRole.Name,
                }).ToArray();
            }
        }
    }
}
