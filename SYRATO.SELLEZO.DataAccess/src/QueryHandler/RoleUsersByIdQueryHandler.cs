/*
 * Lists the users assigned to one role as UserDtos, copying the entity's Language into
 * UserLanguage. An empty sequence is returned when no role has the given id.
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
    public class RoleUsersByIdQueryHandler : IQueryHandler<RoleUsersByIdQuery, IEnumerable<UserDto>>
    {
        private readonly IContextFactory _contextFactory;

        public RoleUsersByIdQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<UserDto> Handle(RoleUsersByIdQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Include loads the role's Users in the same query, so the mapping below reads
                // them from memory.
                Role role = context.Roles.Include(r => r.Users).FirstOrDefault(r => r.Id == query.RoleId);
                if (role == null)
                {
                    return Enumerable.Empty<UserDto>();
                }

                // ToArray builds all DTOs before the using block disposes the context, so the
                // caller gets a finished array rather than a deferred query over entities.
                return role.Users.Select(user => new UserDto
                {
                    Id = user.Id,
                    LastName = user.LastName,
                    PreName = user.PreName,
                    Salutation = user.Salutation,
                    VcsUserId = user.VcsUserId,
                    TcsUserId =  user.TcsUserId,
                    Username = user.Username,
                    UserLanguage = user.Language
                }).ToArray();
            }
        }
    }
}
