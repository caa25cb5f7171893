/*
 * Reads every cash terminal whose CaTeDisabled flag is 0 and returns its company ID and serial
 * number as CashTerminalDetails, one entry per row; the query object plays no part in the
 * selection.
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

public class GetActiveCashTerminalDetailsQueryHandler : IQueryHandler<GetActiveCashTerminalDetailsQuery, IReadOnlyList<CashTerminalDetails>>
{
    private readonly IConnectionInfoService _connectionInfoService;

    public GetActiveCashTerminalDetailsQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }

    public IReadOnlyList<CashTerminalDetails> Handle(GetActiveCashTerminalDetailsQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        using (var connection = new SqlConnection(connectionString))
        {
            // The column aliases match the CashTerminalDetails property names that Dapper maps by,
            // and ToList materialises the rows before the using block disposes the connection.
            var ct = connection.Query<CashTerminalDetails>($"SELECT CaTeCompanyID as CompanyId, CaTeSerialNumber as SerialNumber FROM CashTerminals where CaTeDisabled = 0").ToList();
            return ct;
        }
    }
}
