/*
 * Returns, for each ApplicationParaComp row with parameter ID 110039 under application ID 110000,
 * the company ID and that row's date value as a TseStartInformation start date.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

public class GetTseStartInfosQueryHandler : IQueryHandler<GetTseStartInfosQuery, IReadOnlyList<TseStartInformation>>
{
    private readonly IConnectionInfoService _connectionInfoService;

    public GetTseStartInfosQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }
    
    public IReadOnlyList<TseStartInformation> Handle(GetTseStartInfosQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        using (var connection = new SqlConnection(connectionString))
        {
            // The aliases CompanyId and StartDate are what Dapper maps onto TseStartInformation; a
            // company without such a row does not appear in the list at all.
            var ct = connection.Query<TseStartInformation>($"SELECT APaCCompanyId as CompanyId ,APaCDateValue as StartDate FROM ApplicationParaComp where APaCParameterID = 110039  and APaCApplicationID = 110000").ToList();
            return ct;
        }
    }
}
