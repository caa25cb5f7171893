/*
 * Lists the users who are not yet members of the given role, as candidates for adding, and maps
 * them to UserDtos.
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
    public class RoleUsersToAddByIdQueryHandler : IQueryHandler<RoleUsersToAddByIdQuery, IEnumerable<UserDto>>
    {
        private readonly IContextFactory _contextFactory;

        public RoleUsersToAddByIdQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<UserDto> Handle(RoleUsersToAddByIdQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // The membership test runs in the database as part of one query. A user with no
                // roles at all is included, and if no role has this id, every user is returned.
                User[] usersToAdd = context.Users.Where(r => r.Roles.Select(u => u.Id).Contains(query.RoleId) == false).ToArray();
                // This check only chooses Enumerable.Empty over an empty array; callers receive an
                // empty sequence either way.
                if (usersToAdd.Any() == false)
                {
                    return Enumerable.Empty<UserDto>();
                }

                return usersToAdd.Select(user => new UserDto
                {
                    Id = user.Id,
                    LastName = user.LastName,
                    PreName = user.PreName,
                    Salutation = user.Salutation,
                    VcsUserId = user.VcsUserId,
                    TcsUserId = user.TcsUserId,
                    Username = user.Username,
                    UserLanguage = user.Language
                }).ToArray();
            }
        }
    }
}
