using System;
using System.Data.SqlClient;
using Common.Logging;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

/// <summary>
/// Reads the OSA id stored in the VCS database (application 1, parameter 141); Guid.Empty when
/// there is no VCS connection, no entry or the database cannot be read.
/// </summary>
public class GetOsaIdQueryHandler : IQueryHandler<GetOsaIdQuery, Guid>
{
    private readonly ILog _log = LogManager.GetLogger<GetOsaIdQueryHandler>();
    private readonly IConnectionInfoService _connectionInfoService;

    public GetOsaIdQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }

    public Guid Handle(GetOsaIdQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        if (string.IsNullOrEmpty(connectionString))
            return Guid.Empty;

        try
        {
            using (var connection = new SqlConnection(connectionString))
            {
                var osaId = connection.ExecuteScalar<string>("SELECT Appatextvalue as OsaId FROM ApplicationParameters WHERE ApPaApplicationID = 1 AND ApPaParameterID = 141");
                return Guid.TryParse(osaId, out var guid) ? guid : Guid.Empty;
            }
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("Fehler beim Abruf der OSA-ID aus der VCS Datenbank."), ex);
            return Guid.Empty;
        }
    }
}
