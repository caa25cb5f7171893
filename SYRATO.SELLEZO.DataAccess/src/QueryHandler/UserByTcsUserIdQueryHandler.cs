/*
 * Finds the user whose TcsUserId matches the query and builds its DTO through the injected user
 * factory. Null is returned when no user matches.
 */
using System.Data.Entity;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.DataAccess_.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class UserByTcsUserIdQueryHandler : IQueryHandler<UserByTcsUserIdQuery, UserDto>
    {
        private readonly IContextFactory _contextFactory;
        private readonly IUserFactory _userFactory;

        public UserByTcsUserIdQueryHandler(IContextFactory contextFactory, IUserFactory userFactory)
        {
            _contextFactory = contextFactory;
            _userFactory = userFactory;
        }

        public UserDto Handle(UserByTcsUserIdQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // The Include path loads the user's roles and each role's RolePermissions in the
                // same query. If several users share a TcsUserId, the first one found is used.
                User user = context.Users
                    .Include(u => u.Roles.Select(r => r.RolePermissions)).FirstOrDefault(u => u.TcsUserId == query.TcsUserId);
                if (user == null)
                {
                    return null;
                }

                // CreateUser is called inside the using block, while the context is still open.
                return _userFactory.CreateUser(user);
            }
        }
    }
}
