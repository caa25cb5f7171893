/*
 * Resolves resource keys, each a company id and resource id pair, to display names read from the
 * WPTRessources table with Dapper. The key pairs are split into two id lists that are passed as IN
 * parameters, and every returned row becomes a JpsResourceInfo. Any exception while connecting or
 * querying is logged and an empty list is returned, so callers get no error signal.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Common.Logging;
using Dapper;
using SYRATO.AuthenticationClientShared_.DataContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class UserNamesByResourceKeysQueryHandler : IQueryHandler<UserNamesByResourceKeysQuery, IReadOnlyList<JpsResourceInfo>>
    {
        private readonly IConnectionInfoService _connectionInfoService;
        private readonly ILog _log = LogManager.GetLogger<UserNamesByResourceKeysQueryHandler>();

        public UserNamesByResourceKeysQueryHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }

        public IReadOnlyList<JpsResourceInfo> Handle(UserNamesByResourceKeysQuery query)
        {
            // ToList enumerates the query's keys once. companyIds and resourceIds keep the keys'
            // order and may hold duplicates.
            var jpsResourceKeys = query.JpsResourceKeys.ToList();
            var companyIds = new List<int>();
            var resourceIds = new List<int>();
            foreach (var jpsResourceKey in jpsResourceKeys)
            {
                companyIds.Add(jpsResourceKey.CompanyId);
                resourceIds.Add(jpsResourceKey.ResourceId);
            }

            IReadOnlyList<JpsResourceInfo> jpsResourceInfos = new List<JpsResourceInfo>();
            try
            {
                using (var conn = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    // Company and resource ids are filtered independently, so keys (1,10) and
                    // (2,20) also match a row with company 1 and resource 20. Disabled rows are
                    // skipped, as are rows whose description is null or only spaces.
                    const string sql = @"SELECT WResDescription AS FullName, WResCompanyID AS CompanyId, WResRessourceID AS ResourceId
                            FROM WPTRessources
                            WHERE WResCompanyID in @companyIds and WResRessourceID in @resourceIds
                            and WResDisabled = 0
                            and ltrim(rtrim(isNull(WResDescription,''))) <> ''";
                    // Dapper expands each list into an IN parameter list and maps the aliased
                    // columns onto JpsResourceInfosDbo.
                    var ressources = conn.Query<JpsResourceInfosDbo>(sql, new { companyIds, resourceIds }).ToList();
                    jpsResourceInfos = ressources.Select(x => new JpsResourceInfo()
                    {
                        CompanyId = x.CompanyId,
                        ResourceId = x.ResourceId,
                        FullName = x.FullName ?? string.Empty
                    }).ToList();
                }
            }
            catch (System.Exception ex)
            {
                _log.Error(m => m("Beim Auslesen der JpsRessource kam es zu einem Fehler."), ex);
            }

            return jpsResourceInfos;
        }

        private class JpsResourceInfosDbo
        {
            internal int CompanyId { get; set; }
            internal int ResourceId { get; set; }
            internal string FullName { get; set; }
        }
    }
}
