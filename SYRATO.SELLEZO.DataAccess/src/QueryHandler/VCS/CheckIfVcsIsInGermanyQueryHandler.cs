/*
 * Reports whether ApplicationParameters holds a row with parameter ID 112 whose numeric value is
 * 1, and returns true only when that count is at least one. A failed connection or query is logged
 * as a warning and also yields false, so callers cannot tell an error from a missing row.
 */
using System;
using System.Linq;
using Common.Logging;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

public class CheckIfVcsIsInGermanyQueryHandler : IQueryHandler<CheckIfVcsIsInGermanyQuery, bool>
{
    private readonly ILog _log = LogManager.GetLogger<CheckIfVcsIsInGermanyQueryHandler>();
    private readonly IConnectionInfoService _connectionInfoService;

    public CheckIfVcsIsInGermanyQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }

    public bool Handle(CheckIfVcsIsInGermanyQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        using (var connection = new SqlConnection(connectionString))
        {
            try
            {
                // COUNT(*) always returns exactly one row, so FirstOrDefault yields the count
                // itself; Dapper opens and closes the unopened connection around the query.
                var applicationParameter = connection.Query<int>($"select count (*) FROM ApplicationParameters where ApPaParameterID = 112 AND ApPaNumericValue = 1").FirstOrDefault();

                if (applicationParameter < 1)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("Fehler bei der Überprüfung der VCS Länder Version. {0}", ex.Message), ex);
                return false;
            }

            return true;
        }
    }
}
