/*
 * Returns every row of the AppLog table as PcInfo records, read with Dapper from the database
 * whose connection string the connection info service gives for 9000.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS
{
    internal class GetPcsAffectedBySyratoQueryHandler : IQueryHandler<GetPcsAffectedBySyratoQuery, IReadOnlyList<PcInfo>>
    {
        private readonly IConnectionInfoService _connectionInfoService;

        public GetPcsAffectedBySyratoQueryHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }

        public IReadOnlyList<PcInfo> Handle(GetPcsAffectedBySyratoQuery query)
        {
            using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
            {
                // The aliases match the PcInfo property names, so Dapper maps by name; there is no
                // WHERE clause, so all rows come back.
                var sql = @"SELECT [ApLComputerName] as Name,[ApLAppName] as Product,[ApLComputerIP] as Ip,[ChangeDate]FROM [dbo].[AppLog]";

                // Dapper opens the closed connection for the query, and ToArray materialises the
                // rows before the using block disposes the connection.
                return connection.Query<PcInfo>(sql).ToArray();
            }
        }
    }
}
