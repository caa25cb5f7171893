/*
 * Looks up one user by id and maps it to a UserDto, or returns null when no user matches, so
 * callers must check for null.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class UserByIdQueryHandler : IQueryHandler<UserByIdQuery, UserDto>
    {
        private readonly IContextFactory _contextFactory;

        public UserByIdQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public UserDto Handle(UserByIdQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                User user = context.Users.FirstOrDefault(x => x.Id == query.Id);
                if (user == null)
                {
                    return null;
                }

                // This is the same field mapping used by the two role user handlers, with Language
                // copied to UserLanguage. A change to UserDto has to be repeated in all three
                // places.
                return new UserDto
                {
                    Id = user.Id,
                    LastName = user.LastName,
                    PreName = user.PreName,
                    Salutation = user.Salutation,
                    VcsUserId = user.VcsUserId,
                    TcsUserId = user.TcsUserId,
                    Username = user.Username,
                    UserLanguage = user.Language
                };
            }
        }
    }
}
