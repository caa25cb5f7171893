/*
 * Loads all TseConfiguration rows whose Deactivated column is 0 into TseConfigurationSettings
 * objects; the query argument is not used.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

public class GetTseConfigurationsQueryHandler : IQueryHandler<GetTseConfigurationsQuery, IReadOnlyList<TseConfigurationSettings>>
{
    private readonly IConnectionInfoService _connectionInfoService;

    public GetTseConfigurationsQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }
    
    public IReadOnlyList<TseConfigurationSettings> Handle(GetTseConfigurationsQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        using (var connection = new SqlConnection(connectionString))
        {
            // SELECT * relies on Dapper matching column names to TseConfigurationSettings
            // properties, so renaming either side silently leaves that property at its default,
            // and columns with no matching property are ignored.
            var tse = connection.Query<TseConfigurationSettings>($"SELECT * FROM TseConfiguration where Deactivated = 0").ToList();
            return tse;
        }
    }
}
