/*
 * Describes the database behind the Sellezo context: its name, host, SQL Server instance and
 * connection string, all read from the context's connection. When the connection reports no data
 * source, the result is null.
 */
using System;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Dapper;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetSellezoDatabaseInformationQueryHandler : IQueryHandler<GetSellezoDatabaseInformationQuery, SqlDatabaseInformationWithConnectString>
    {
        private readonly IContextFactory _contextFactory;

        public GetSellezoDatabaseInformationQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public SqlDatabaseInformationWithConnectString Handle(GetSellezoDatabaseInformationQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())
            {
                var dataSource = db.Database.Connection.DataSource;
                if (dataSource == null)
                {
                    return null;
                }

                // The data source is split at the first backslash: "DBHOST\SQLEXPRESS" gives host
                // "DBHOST" and instance "SQLEXPRESS", while a plain "DBHOST" gives host "DBHOST"
                // and an empty instance.
                var hostname = dataSource.Contains("\\") ? dataSource.Substring(0, dataSource.IndexOf("\\", StringComparison.InvariantCulture)) : dataSource;
                // Everything after the first backslash becomes the instance, so "a\b\c" gives
                // instance "b\c".
                var instance = dataSource.Contains("\\") ? dataSource.Substring(dataSource.IndexOf("\\", StringComparison.InvariantCulture) + 1) : string.Empty;

                return new SqlDatabaseInformationWithConnectString
                {
                    DatabaseName = db.Database.Connection.Database,
                    Hostname = hostname,
                    Instance = instance,
                    ConnectionString = db.Database.Connection.ConnectionString
                };

            }
        }
    }

}
