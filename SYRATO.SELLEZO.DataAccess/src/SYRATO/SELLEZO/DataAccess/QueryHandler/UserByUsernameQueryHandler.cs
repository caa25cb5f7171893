/*
 * Looks up one user by username and turns it into a UserDto through the injected user factory.
 * Each call opens its own context from the context factory. The user is loaded with its roles,
 * their role permissions and its resource key eagerly included. Null is returned when no username
 * matches.
 */
using System;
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
    public class UserByUsernameQueryHandler : IQueryHandler<UserByUsernameQuery, UserDto>
    {
        private readonly IContextFactory _contextFactory;
        private readonly IUserFactory _userFactory;

        public UserByUsernameQueryHandler(IContextFactory contextFactory, IUserFactory userFactory)
        {
            _contextFactory = contextFactory;
            _userFactory = userFactory;
        }

        public UserDto Handle(UserByUsernameQuery query)
        {
            using (var dbContext = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Include loads the roles, role permissions and resource key in this same query,
                // so they are already present when CreateUser reads them.
                var user = dbContext.Users
                                    .Include(u => u.Roles.Select(r => r.RolePermissions))
                                    .Include(x => x.JpsResourceKey)
                                    .FirstOrDefault(u => u.Username.Equals(query.Username, StringComparison.InvariantCultureIgnoreCase));
                if (user == null)
                {
                    return null;
                }
                return _userFactory.CreateUser(user);
            }
        }
    }
}
