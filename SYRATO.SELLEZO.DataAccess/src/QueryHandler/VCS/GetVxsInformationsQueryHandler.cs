/*
 * Gathers a status summary of the database that the connection info service returns for 9000 into
 * one VxsInfos. It covers the application version, archive and report paths, company count, SQL
 * Server details, last backup date, database size, last consistency check, the active user count
 * from the database for 156000, and sales of the last 365 days. Each private getter opens its own
 * connection, catches its own errors, logs them and returns a fallback, so one failing lookup
 * leaves a default instead of failing the call. Backup date and size go through the query
 * processor without a catch, so their exceptions leave Handle.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Common.Logging;
using Dapper;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS
{
    public class GetVxsInformationsQueryHandler : IQueryHandler<GetVxsInformationsQuery, VxsInfos>
    {
        private readonly IConnectionInfoService _connectionInfoService;
        private readonly IQueryProcessor _queryProcessor;
        /// <summary>
        /// One logger serves all getters; most failures are logged at Trace level, and only the
        /// consistency-check lookup logs at Warn.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger<GetVxsInformationsQueryHandler>();

        public GetVxsInformationsQueryHandler(IConnectionInfoService connectionInfoService, IQueryProcessor queryProcessor)
        {
            _connectionInfoService = connectionInfoService;
            _queryProcessor = queryProcessor;
        }

        public VxsInfos Handle(GetVxsInformationsQuery query)
        {
            var salesData = new SalesData();
            // For this one OsaId the sales lookup is skipped, so Sales and SalesMonths stay 0, the
            // defaults of a new SalesData.
            if (query.OsaId != Guid.Parse("99e74c36-f5e4-4bfd-96d1-2ea88db842ae"))
            {
                try
                {
                    salesData = GetSales();
                }
                catch (Exception ex)
                {
                    _log.Trace(m => m("Fehler beim Abruf von GetSales"), ex);
                    salesData = new SalesData {Sales = 0, SalesMonths = 0};
                }
            }

            // Properties are evaluated in the order written, and each getter runs its own queries
            // in turn, so the call takes as long as all lookups together.
            return new VxsInfos
                   {
                       VxsVersion = GetVxsVersion(),
                       ArchivePath = GetArchivePath(),
                       ReportPath = GetReportPath(),
                       CompanyCont = GetCompanyCount(),
                       VxsServer = GetSqlServerInfo(),
                       LastBackup = _queryProcessor.Process(
                           new GetLastBackupDateQuery(_connectionInfoService.GetDefaultConnectionString(9000))),
                       DbSize = _queryProcessor.Process(
                           new GetDatabaseSizeQuery(_connectionInfoService.GetDefaultConnectionString(9000))),
                       LastConsistencyCheck = GetLastDbCcDate(),
                       ActiveTcsEmployees = GetActiveTcsEployeesCount(),
                       Sales = salesData.Sales,
                       SalesMonths = salesData.SalesMonths
                   };
        }

        /// <summary>
        /// Counts SYRATOSystem_SecurityUser rows whose Leaving is NULL in the database given for
        /// 156000; a missing or blank connection string, or any error, gives 0.
        /// </summary>
        private int GetActiveTcsEployeesCount()
        {
            try
            {
                var connectionString = _connectionInfoService.GetDefaultConnectionString(156000);
                if (string.IsNullOrWhiteSpace(connectionString)) return 0;

                using (var connection = new SqlConnection(connectionString))
                {
                    var sqlStatement = new StringBuilder();
                    sqlStatement.AppendLine("SELECT count(*)");
                    sqlStatement.AppendLine("FROM SYRATOSystem_SecurityUser");
                    sqlStatement.AppendLine("WHERE Leaving is null");
                    var sql = sqlStatement.ToString();

                    // count(*) always returns one row, so FirstOrDefault reads the count; its
                    // default of 0 applies only if no row came back.
                    return connection.Query<int>(sql).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Zugriff auf die TCS Datenbank."), ex);
                return 0;
            }
        }

        /// <summary>
        /// Reads the date of the last known good DBCC check from DBCC DBINFO, returning null when
        /// no row matches or the lookup fails.
        /// </summary>
        private DateTime? GetLastDbCcDate()
        {
            // The connection string is read outside the try so that the catch can parse it for the
            // log message; an exception from the service itself is not caught here.
            var connString = _connectionInfoService.GetDefaultConnectionString(9000);
            try
            {
                using (var connection = new SqlConnection(connString))
                {
                    var sqlStatement = new StringBuilder();
                    // The whole batch runs as one command in one session, which the #DBCCs temp
                    // table needs. The DBCC DBINFO WITH TABLERESULTS output is inserted into it,
                    // the dbi_dbccLastKnownGood value is selected, and the table is dropped.
                    sqlStatement.AppendLine("CREATE TABLE #DBCCs(");
                    sqlStatement.AppendLine("ID INT IDENTITY(1, 1)");
                    sqlStatement.AppendLine("PRIMARY KEY ,");
                    sqlStatement.AppendLine("ParentObject VARCHAR(255) ,");
                    sqlStatement.AppendLine("Object VARCHAR(255) ,");
                    sqlStatement.AppendLine("Field VARCHAR(255) ,");
                    sqlStatement.AppendLine("Value VARCHAR(255) )");
                    sqlStatement.AppendLine("INSERT #DBCCs");
                    sqlStatement.AppendLine("(ParentObject,");
                    sqlStatement.AppendLine("Object,");
                    sqlStatement.AppendLine("Field,");
                    sqlStatement.AppendLine("Value)");
                    sqlStatement.AppendLine("EXEC ('DBCC DBInfo() With TableResults, NO_INFOMSGS');");
                    sqlStatement.AppendLine("SELECT Value as [Last DBCC] from #DBCCs");
                    sqlStatement.AppendLine("WHERE Field = 'dbi_dbccLastKnownGood'");
                    sqlStatement.AppendLine("Drop TABLE #DBCCs");
                    var sql = sqlStatement.ToString();

                    // FirstOrDefault gives null when no row has the dbi_dbccLastKnownGood field.
                    return connection.Query<DateTime?>(sql).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Only the server, database and user id are taken from the connection string for
                // the warning.
                var builder = new SqlConnectionStringBuilder(connString);
                var server = builder.DataSource;
                var database = builder.InitialCatalog;
                var userId = builder.UserID;

                _log.Warn(m => m("Fehler beim Abrufen des Konsistenzprüfungsdatums. Server: {0}, Datenbank: {1}, Benutzer: {2}",
                    server, database, userId), ex);
                return null;
            }
        }

        private SqlServerVersionInfos GetSqlServerInfo()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var productVersionStatement =
                        "SELECT SERVERPROPERTY('InstanceName') AS SqlServerInstanceName," +
                        "  SERVERPROPERTY('productversion') AS ProductVersion," +
                        " SERVERPROPERTY('productlevel') AS ProductLevel," +
                        " SERVERPROPERTY('edition') AS Edition," +
                        " SERVERPROPERTY('MachineName') as 'MachineName'";
                    // A SELECT without FROM yields exactly one row, so First does not run out; the
                    // aliases match the SqlServerInfo property names.
                    var result = connection.Query<SqlServerInfo>(productVersionStatement).First();

                    var versionStatement = "SELECT @@VERSION;";
                    var versionResult = connection.Query<string>(versionStatement).Single();

                    var sqlConBuilder = new SqlConnectionStringBuilder(connection.ConnectionString);
                    // The server name is the DataSource up to the first backslash: "host\INST"
                    // gives "host", and a DataSource without a backslash is kept whole.
                    var sqlserver = sqlConBuilder.DataSource.Split('\\')[0];

                    // Version.Parse needs a dotted numeric string such as "15.0.2000.5"; a value
                    // it cannot parse throws and falls to the catch below.
                    return new SqlServerVersionInfos
                           {
                               Edition = result.Edition,
                               ProductLevel = result.ProductLevel,
                               ProductName = "Microsoft SQL Server",
                               SqlServerVersion = Version.Parse(result.ProductVersion),
                               FullQualifiedName = versionResult,
                               MachineName = result.MachineName,
                               SqlServerName = sqlserver,
                               SqlServerInstanceName = result.SqlServerInstanceName
                           };
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf der Vxs Sql Server Infos"), ex);
                // MachineName, SqlServerName and SqlServerInstanceName are not set here and keep
                // their defaults.
                return new SqlServerVersionInfos
                       {
                           Edition = string.Empty,
                           FullQualifiedName = string.Empty,
                           ProductLevel = string.Empty,
                           ProductName = string.Empty,
                           SqlServerVersion = new Version(0, 0, 0, 0)
                       };
            }
        }

        /// <summary>
        /// Runs the SQL text of the embedded resource ActiveCompanyCount.sql and returns the first
        /// column of its first row, or 0 when there is no row or an error occurs.
        /// </summary>
        private int GetCompanyCount()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var sql = ResourceAccess.GetEmbeddedResource("ActiveCompanyCount.sql");
                    var result = connection.Query<int>(sql).FirstOrDefault();
                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf der Vxs Mandantenanzahl"), ex);
                return 0;
            }
        }

        /// <summary>
        /// Reads the text value of application parameter 107. A missing row gives null from
        /// FirstOrDefault, while an error gives an empty string, so the two cases stay
        /// distinguishable.
        /// </summary>
        private string GetReportPath()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var sqlStatement = new StringBuilder();
                    sqlStatement.AppendLine("SELECT TOP(1) ApPaTextValue");
                    sqlStatement.AppendLine("From ApplicationParameters");
                    sqlStatement.AppendLine("where ApPaParameterID = 107");
                    var sql = sqlStatement.ToString();

                    var result = connection.Query<string>(sql).FirstOrDefault();
                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf vom Vxs Report Pfad"), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the text value of parameter 173 for application 1; as with the report path, a
        /// missing row gives null and an error gives an empty string.
        /// </summary>
        private string GetArchivePath()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var sqlStatement = new StringBuilder();
                    sqlStatement.AppendLine("SELECT TOP(1) ApPaTextValue");
                    sqlStatement.AppendLine("From ApplicationParameters");
                    sqlStatement.AppendLine("where ApPaParameterID = 173 and ApPaApplicationID = 1");
                    var sql = sqlStatement.ToString();

                    var result = connection.Query<string>(sql).FirstOrDefault();
                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf vom Vxs Archiv Pfad"), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sums PrBiAmmountEuro over ProcessBillingSpecials rows created within the last 365 days,
        /// and counts how many 31-day months have passed since the earliest such row.
        /// </summary>
        private SalesData GetSales()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var salesStatement = new StringBuilder();
                    salesStatement.AppendLine("SELECT SUM(PrBiAmmountEuro) AS Expr1");
                    salesStatement.AppendLine("FROM dbo.ProcessBillingSpecials");
                    // GETDATE() - 365 subtracts 365 days from the current datetime, so the window
                    // covers the last 365 days up to now.
                    salesStatement.AppendLine("WHERE (CreateDate >= GETDATE() - 365 AND CreateDate <= GETDATE())");
                    var salesSql = salesStatement.ToString();
                    var sales = connection.Query<int>(salesSql).FirstOrDefault();

                    var date = new StringBuilder();
                    date.AppendLine("select top 1 CreateDate");
                    date.AppendLine("from dbo.ProcessBillingSpecials");
                    date.AppendLine("WHERE (CreateDate >= GETDATE() - 365 AND CreateDate <= GETDATE()) order by CreateDate asc");
                    var dateSql = date.ToString();
                    // With no row in the window, FirstOrDefault yields DateTime.MinValue.
                    var createData = connection.Query<DateTime>(dateSql).FirstOrDefault();

                    // The days are divided by 31 and rounded up: an earliest row 40 days back
                    // gives 40 / 31 ≈ 1.29, so 2 months, and 62 days gives exactly 2.
                    var months = (int) Math.Ceiling((DateTime.Today.Date - createData.Date).Days / 31m);

                    return new SalesData {Sales = sales, SalesMonths = months};


                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf von GetSales"), ex);
                // A new SalesData carries 0 for both values.
                return new SalesData();
            }
        }

        /// <summary>
        /// Receives the SERVERPROPERTY columns; its property names match the query aliases.
        /// </summary>
        private class SqlServerInfo
        {
            internal string SqlServerInstanceName { get; set; }
            internal string ProductVersion { get; set; }
            internal string ProductLevel { get; set; }
            internal string Edition { get; set; }
            internal string MachineName { get; set; }
        }

        /// <summary>
        /// Holds the sales total and the month span; both default to 0.
        /// </summary>
        private class SalesData
        {
            public int Sales { get; set; }

            public int SalesMonths { get; set; }
        }

        /// <summary>
        /// Returns the highest ApLVersion logged for app id '9000'; it gives null when there is no
        /// row and an empty string on error.
        /// </summary>
        private string GetVxsVersion()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
                {
                    var getVersionSql = new StringBuilder();
                    getVersionSql.AppendLine("Select Top(1) ApLVersion");
                    getVersionSql.AppendLine("From AppLog");
                    getVersionSql.AppendLine("where ApLAppID = '9000'");
                    getVersionSql.AppendLine("Order By Cast(Parsename(  AppLog.ApLVersion , 4 ) As Int) Desc");
                    getVersionSql.AppendLine(", Cast(Parsename( AppLog.ApLVersion , 3 ) As Int) Desc");
                    getVersionSql.AppendLine(", Cast(Parsename( AppLog.ApLVersion , 2 ) As Int) Desc ");
                    getVersionSql.AppendLine(", Cast(Parsename( AppLog.ApLVersion ,1 ) As Int) Desc");

                    var getVersionParameters = new
                                               {
                                                   Sql = getVersionSql.ToString()
                                               };
                    var result = connection.Query<string>(getVersionParameters.Sql).FirstOrDefault();
                    return result;
                }
            }
            catch (Exception ex)
            {
                _log.Trace(m => m("Fehler beim Abruf der Vxs Version"), ex);
                return string.Empty;
            }
        }
    }
}
