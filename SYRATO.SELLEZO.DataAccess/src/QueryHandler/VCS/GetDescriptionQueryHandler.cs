using System;
using System.Data.SqlClient;
using Common.Logging;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

/// <summary>
/// Reads the description of the main company (contact -10) from the VCS database; null when there
/// is no VCS connection, no such company or the database cannot be read, so the caller falls back
/// to the OSA registration.
/// </summary>
public class GetDescriptionQueryHandler : IQueryHandler<GetDescriptionQuery, string>
{
    private readonly ILog _log = LogManager.GetLogger<GetDescriptionQueryHandler>();
    private readonly IConnectionInfoService _connectionInfoService;

    public GetDescriptionQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }

    public string Handle(GetDescriptionQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);
        if (string.IsNullOrEmpty(connectionString))
            return null;

        try
        {
            using (var connection = new SqlConnection(connectionString))
            {
                const string sql = "SELECT Company.CompDescription1 FROM Company " +
                                   "INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId " +
                                   "INNER JOIN Ansprechpartner ON Adress.AdreAddrId = Ansprechpartner.AnspAddrId " +
                                   "WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0)";
                return connection.ExecuteScalar<string>(sql);
            }
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("Fehler beim Abruf der Firmenbezeichnung aus der VCS Datenbank."), ex);
            return null;
        }
    }
}
