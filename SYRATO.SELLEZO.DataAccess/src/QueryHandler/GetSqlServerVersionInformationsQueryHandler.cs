/*
 * Gathers version details for each distinct SQL Server behind the database-kind connections known
 * to the connection info service. The default connection string of each such application id is
 * parsed, empty ones are dropped, and servers are deduplicated by data source. Each remaining
 * server is queried for its version properties and its @@VERSION text. A server that fails is
 * logged with its application id and left out, so the list holds only servers that answered.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Common.Logging;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.LicensingContracts_;
using MoreLinq;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetSqlServerVersionInformationsQueryHandler : IQueryHandler<GetSqlServerVersionInformationsQuery, IReadOnlyList<SqlServerVersionInfos>>
    {
        private readonly IConnectionInfoService _connectionInfoService;
        private readonly ILog _log = LogManager.GetLogger<GetSqlServerVersionInformationsQueryHandler>();

        public GetSqlServerVersionInformationsQueryHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }


        public IReadOnlyList<SqlServerVersionInfos> Handle(GetSqlServerVersionInformationsQuery query)
        {
            // The builders are created in this pipeline, outside the per-server try, so a
            // connection string the builder cannot parse ends the whole call with its exception.
            var sqlConnections = _connectionInfoService.GetConnectionTypes().Where(x => x.Kind == ConnectionInfoServiceShared.DataContracts.Kind.Database)
                .Select(x => x.ApplicationId)
                .Select(x => new
                {
                    Connection =  _connectionInfoService.GetDefaultConnectionString(x),
                    Name = x
                })
                .Select(x => new
                {
                    ConnectionStringBuilder = new SqlConnectionStringBuilder(x.Connection),
                    Name = x.Name
                })
                .Where(x=>!string.IsNullOrWhiteSpace(x.ConnectionStringBuilder.ToString()))
                .DistinctBy(x=>x.ConnectionStringBuilder.DataSource.ToLower()).ToArray();
            
            var resultSqls = new List<SqlServerVersionInfos>();

            foreach (var connectionInfo in sqlConnections)
            {
                try
                {
                    // Dapper opens the closed connection for each query and closes it again, and
                    // the using disposes it at the end.
                    using (var connection = new SqlConnection(connectionInfo.ConnectionStringBuilder.ToString()))
                    {
                        var query2 = "SELECT SERVERPROPERTY('productversion') AS ProductVersion, SERVERPROPERTY('productlevel') AS ProductLevel, SERVERPROPERTY('edition') AS Edition";
                        // First throws on an empty result, and Version.Parse below throws on text
                        // such as "abc"; both land in the catch, which skips this server.
                        var paresedResult = connection.Query<SqlServerInfoDbo>(query2).First();

                        var query3 = "SELECT @@VERSION;";
                        var fullQualifiedName = connection.Query<string>(query3).Single();

                        var info = new SqlServerVersionInfos
                        {
                            Edition = paresedResult.Edition,
                            ProductLevel = paresedResult.ProductLevel,
                            ProductName = "Microsoft SQL Server",
                            SqlServerVersion = Version.Parse(paresedResult.ProductVersion),
                            FullQualifiedName = fullQualifiedName
                        };

                        resultSqls.Add(info);
                    }
                }
                catch (Exception e)
                {
                    _log.Error(m=>m("Beim Auslesen der SqlServerInformationen für den Connectionstring für {0} kam es zu einem Fehler.",connectionInfo.Name),e);
                }

     
            }


       
            return resultSqls;
        }

        /// <summary>
        /// The column aliases in the SERVERPROPERTY query must match these property names for the
        /// mapping to fill them.
        /// </summary>
        private class SqlServerInfoDbo
        {
            internal string ProductVersion { get; set; }

            internal string ProductLevel { get; set; }

            internal string Edition { get; set; }
        }
    }
}
