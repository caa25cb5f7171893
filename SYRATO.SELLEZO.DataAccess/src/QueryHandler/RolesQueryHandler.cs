/*
 * Returns every role as a DTO holding its id and name.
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
    public class RolesQueryHandler : IQueryHandler<RolesQuery, IEnumerable<RoleDto>>
    {
        private readonly IContextFactory _contextFactory;

        public RolesQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<RoleDto> Handle(RolesQuery query)
        {
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // The first ToArray loads whole role rows and ends the database query, and the
                // mapping then runs in memory. The second ToArray builds the DTOs before the
                // context is disposed.
                return context.Roles.ToArray().Select(userRole => new RoleDto
                {
                    Id = userRole.Id,
                    Name = userRole.Name
                }).ToArray();
            }
        }
    }
}
