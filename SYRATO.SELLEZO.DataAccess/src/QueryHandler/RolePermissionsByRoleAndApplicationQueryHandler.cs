/*
 * Combines a role's permission grants stored in the database with permission details from the
 * PCSv2 client. Only grants whose permission belongs to the query's application are kept, and each
 * takes its name and path from the client's data.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class RolePermissionsByRoleAndApplicationQueryHandler : IQueryHandler<RolePermissionsByRoleAndApplicationQuery,
        IReadOnlyList<RolePermissionDto>>
    {
        private readonly IContextFactory _contextFactory;
        private readonly IPCSv2Client _pcSv2Client;

        public RolePermissionsByRoleAndApplicationQueryHandler(IContextFactory contextFactory, IPCSv2Client pcSv2Client)
        {
            _contextFactory = contextFactory;
            _pcSv2Client = pcSv2Client;
        }

        public IReadOnlyList<RolePermissionDto> Handle(RolePermissionsByRoleAndApplicationQuery query)
        {
            // GetPermissions is called here, before the context is opened, but the application
            // filter is deferred. It is evaluated only when the Join below enumerates it.
            var permissionsForApplication = _pcSv2Client.GetPermissions().Where(x => x.ApplicationId == query.Application.Id);
            
            using (SellezoContext context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // AsEnumerable moves the join into memory, because the permissions come from
                // outside the database, while the role filter still runs in SQL. It is an inner
                // join: a grant whose PermissionId is not among the application's permissions is
                // dropped. If two permissions shared an Id, that grant would appear twice.
                return context.RolePermissions.Where(x => x.RoleId == query.Role.Id).AsEnumerable()
                    .Join(permissionsForApplication, 
                            fromDb => fromDb.PermissionId, 
                            fromPcs => fromPcs.Id, 
                            (fromDb, fromPcs) => new {fromDb, fromPcs})
                    .Select(joined => new RolePermissionDto
                    {
                        PermissionId = joined.fromDb.PermissionId,
                        PermissionName = joined.fromPcs.Name,
                        Path = joined.fromPcs.Path,
                        IsGranted = joined.fromDb.IsGranted
                    }).ToArray();
            }
        }
    }
}
