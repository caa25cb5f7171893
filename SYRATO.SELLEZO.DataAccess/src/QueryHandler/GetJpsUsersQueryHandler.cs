using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetJpsUsersQueryHandler : IQueryHandler<GetJpsUsersQuery, IReadOnlyList<JpsUserDto>>
    {
        private readonly IConnectionInfoService _connectionInfoService;

        public GetJpsUsersQueryHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }

        public IReadOnlyList<JpsUserDto> Handle(GetJpsUsersQuery query)
        {
            // The connection string comes from the connection info service, which must also
            // implement IConnectionInfoServiceClient or the cast throws.
            using var connection = new SqlConnection(((IConnectionInfoServiceClient)_connectionInfoService).GetDefaultConnectionString(9000));

            // Only enabled resources with a non-blank description whose group has one of the
            // listed types are returned.
            const string sql = @"SELECT c.CompDescription1 as CompanyDescription, r.WResCompanyID as CompanyId, WResDescription as Name, WResRessourceID as Id
FROM WPTRessources r
join WPTRessGroups g on (r.WResCompanyID = g.WRGrCompanyID and r.WResRessorceGroup = g.WRGrGroupID)
INNER JOIN Company c ON r.WResCompanyID = c.CompCompId 
where WResDisabled = 0 and ltrim(rtrim(isNull(WResDescription,''))) <> ''
and WRGrType in (-225,-925,-224)";

            // Dapper opens the closed connection for the query; columns map to JpsUserDto through
            // their aliases.
            return connection.Query<JpsUserDto>(sql).ToArray();
        }
    }
}
