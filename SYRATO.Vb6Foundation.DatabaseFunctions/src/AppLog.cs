/*
 * Records application runs in an AppLog table, keeping one row with a run counter per application
 * name, host name, host IPv4 list and calendar month. WriteAppLog gathers the host name, IPv4
 * addresses and entry assembly version through GetWriteLogParams, opens the connection and checks
 * with DoesTableExist that the table exists. It then hands over to WriteAppLogRecord, which reads
 * the month's row inside a transaction and either raises its counter or inserts a new row with a
 * RecordID from GetNextNumbers. An optional ApLVersion column is detected at run time and written
 * only when present, and write errors are rolled back without reaching the caller.
 */
using SYRATO.Vb6Foundation.DataContracts;
using SYRATO.Vb6Foundation.DataContracts.AppLog;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Reflection;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    /// Loggen von Aufrufen
    /// </summary>
    public static class AppLog
    {
        /// <summary>
        /// Schreibt einen Los-Eintrag in der Datenbank
        /// </summary>
        public static void WriteAppLog(AppLogParams appLogParams)
        {
            if (appLogParams == null)
            {
                throw new ArgumentNullException(nameof(appLogParams));
            }

            // The connection is closed and disposed in the finally block on every path after the
            // try, including the early return when the table is missing.
            SqlConnection sqlConnection = new SqlConnection(appLogParams.SqlConnectionString);

            WriteAppLogParams writeAppLogParams = GetWriteLogParams(appLogParams);

            if (writeAppLogParams == null)
            {
                throw new ArgumentNullException();
            }
            try
            {
                sqlConnection.Open();

                // A missing AppLog table, or any error while reading the schema, ends the call
                // without logging and without an exception.
                bool doesTableExist = DoesTableExist(sqlConnection, "AppLog");

                if (!doesTableExist)
                {
                    return;
                }
                WriteAppLogRecord(sqlConnection, writeAppLogParams);
            }
            finally
            {
                if (sqlConnection.State != System.Data.ConnectionState.Closed)
                {
                    sqlConnection.Close();
                }
                sqlConnection.Dispose();
            }
        }

        /// <summary>
        /// Prüft ob die Spalte ApLVersion in der AppLog Tabelle vorhanden ist
        /// </summary>
        private static bool FieldApLVersionExists(SqlConnection sqlConnection)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException(nameof(sqlConnection));
            }
            bool found = false;

            // Any failure in the schema query is swallowed and reported as false, so the version
            // column is then left out of both statements.
            try
            {
                var reader = new SqlCommand("SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'AppLog' AND COLUMN_NAME = 'ApLVersion'", sqlConnection).ExecuteReader();

                found = reader.HasRows;

                if (!reader.IsClosed)
                {
                    reader.Close();
                }
            }
            catch
            {
            }

            return found;
        }

        /// <summary>
        /// Schreibt einen Los-Eintrag in der Datenbank
        /// </summary>
        internal static void WriteAppLogRecord(SqlConnection sqlConnection, WriteAppLogParams writeAppLogParams)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException(nameof(sqlConnection));
            }
            if (writeAppLogParams == null)
            {
                throw new ArgumentNullException(nameof(writeAppLogParams));
            }

            // This check runs before BeginTransaction. SqlClient refuses a command that lacks the
            // transaction while a local transaction is pending on the connection, so running it
            // later would throw and be reported as false.
            bool ApLVersionexists = FieldApLVersionExists(sqlConnection);

            // The month window runs from the first of the current month up to, but not including,
            // the first of the next. For example, on 17 March it covers 1 March 00:00 to just
            // before 1 April 00:00, so each month starts a new row for the same application, host
            // and IP.
            string whereCondition =
                $" WHERE ApLAppName = {writeAppLogParams.AppName.GetConvertValue2Sql()}" +
                $" AND ApLComputerName = {writeAppLogParams.HostName.GetConvertValue2Sql()}" +
                $" AND ApLComputerIP = {writeAppLogParams.HostIp.GetConvertValue2Sql()}" +
                $" AND CreateDate >= {new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).GetConvertValue2Sql()}" +
                $" AND CreateDate < {new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1).GetConvertValue2Sql()}";

            string readLogRecord = "SELECT ApLCountRun, ChangeDate FROM AppLog" + whereCondition;

            SqlTransaction sqlTransaction = sqlConnection.BeginTransaction();

            try
            {
                var reader = new SqlCommand(readLogRecord, sqlConnection, sqlTransaction).ExecuteReader();

                if (reader.HasRows)
                {
                    DateTime lastChange = DateTime.MinValue;
                    int countRun = 1;

                    while (reader.Read())
                    {
                        // Only the counter of the first row found is used. A stored 5 becomes 6,
                        // and a NULL or non-int counter counts as 1 and becomes 2.
                        countRun = reader["ApLCountRun"] as int? ?? 1;
                        countRun += 1;

                        lastChange = reader["ChangeDate"] as DateTime? ?? DateTime.MinValue;

                        //Es wird nur der erste Datensatz der Query ausgewertet
                        break;
                    }

                    if (!reader.IsClosed)
                    {
                        //Bevor ein Befehl ausgeführt werden kann, 
                        //wird der Reader zuerst geschlossen
                        reader.Close();
                    }
                    //bei Änderung von lokales / WebService auch Änderung nötig einmal am Tag 

                    if (writeAppLogParams.ApplicationType != ApplicationType.Service || //wenn ist applictype != service
                       !lastChange.Date.Equals(DateTime.Now.Date)) // oder wenn letzte Datum nicht gleich heute Datum ist.
                    {  //dann folgende Command die Version Aktualisieren!

                        // This branch is reached on every call from non-service types. For
                        // services it runs only when the row was last changed on an earlier day,
                        // so a service's counter rises at most once per calendar day.
                        string commandText = string.Empty;

                        if (ApLVersionexists)
                        {
                            // The update reuses the same WHERE window, so every row of this
                            // application, host and IP in the month gets the new count, not only
                            // the row that was read.
                            commandText = "UPDATE AppLog" +
                                        " Set ApLCountRun = " + countRun.GetConvertValue2Sql() +
                                        ", ChangeDate = " + DateTime.Now.GetConvertValue2Sql() +
                                        ", ChangeBy = 'AppLog' " +
                                        ", ApLVersion = @Version " +
                                        whereCondition;
                        }
                        else
                        {
                            commandText = "UPDATE AppLog" +
                             " Set ApLCountRun = " + countRun.GetConvertValue2Sql() +
                             ", ChangeDate = " + DateTime.Now.GetConvertValue2Sql() +
                             ", ChangeBy = 'AppLog'" +
                             whereCondition;
                        }

                        DbCommand dbCommand = new SqlCommand(commandText, sqlConnection, sqlTransaction);
                        if (ApLVersionexists)
                        {
                            dbCommand.Parameters.Add(new SqlParameter("Version", writeAppLogParams.Version ?? string.Empty));
                        }
                        // Each write gets a two-second timeout. A timeout throws and is rolled
                        // back by the catch below.
                        dbCommand.CommandTimeout = 2;
                        dbCommand.ExecuteScalar();
                    }
                }
                else
                {
                    //Datensatz ist in der Datenbank nicht vorhanden und wird neu angelegt.
                    if (!reader.IsClosed)
                    {
                        //Bevor ein Befehl ausgeführt werden kann, 
                        //wird der Reader zuerst geschlossen
                        reader.Close();
                    }

                    // GetNextNumber receives the connection string, not this open connection or
                    // its transaction. The new row's RecordID is the Maximum of the range it
                    // returns.
                    RangeBounds rangeBounds = GetNextNumbers.GetNextNumber(new GetNextNumberParams(writeAppLogParams.SqlConnectionString, "AppLog", "RecordID"));

                    string insertTextTest =
                        "INSERT INTO AppLog ([ApLAppID], [ApLAppName], [ApLComputerName], [ApLComputerIP], [ApLCountRun], [CreateDate], [CreateBy],[ChangeDate],[ChangeBy], [RecordID] ";

                    if (ApLVersionexists == true)
                    {
                        insertTextTest += ", [ApLVersion] ";
                    }


                    insertTextTest += ") VALUES (";
                    insertTextTest += writeAppLogParams.ApplicationId.GetConvertValue2Sql() + "," +
                                   writeAppLogParams.AppName.GetConvertValue2Sql() + "," +
                                   writeAppLogParams.HostName.GetConvertValue2Sql() + ",";

                    // A new row starts with ApLCountRun 1 and the same current time in CreateDate
                    // and ChangeDate.
                    insertTextTest += writeAppLogParams.HostIp.GetConvertValue2Sql() + ",1," +
                                   DateTime.Now.GetConvertValue2Sql() + ",'AppLog'," +
                                   DateTime.Now.GetConvertValue2Sql() + ",'AppLog'," +
                                   rangeBounds.Maximum.GetConvertValue2Sql();

                    if (ApLVersionexists == true)
                    {
                        insertTextTest += ",@Version ";
                    }

                    insertTextTest += ")";

                    DbCommand dbCommand = new SqlCommand(insertTextTest, sqlConnection, sqlTransaction);
                    if (ApLVersionexists == true)
                    {
                        dbCommand.Parameters.Add(new SqlParameter("Version", writeAppLogParams.Version ?? string.Empty));
                    }
                    dbCommand.CommandTimeout = 2;
                    dbCommand.ExecuteScalar();
                }



                sqlTransaction.Commit();
            }
            catch
            {
                // Every exception inside the try, including those from the reader, GetNextNumber
                // or a timeout, leads to a rollback and is then swallowed, so a failed log write
                // never reaches the caller.
                sqlTransaction.Rollback();
            }
        }

        internal static WriteAppLogParams GetWriteLogParams(AppLogParams appLogParams)
        {
            if (appLogParams == null)
            {
                throw new ArgumentNullException(nameof(appLogParams));
            }

            string hostName = string.Empty;
            string ipString = string.Empty;
            string version = string.Empty;

            try
            {
                // Lookup failures are swallowed and leave the host name or IP text empty, and the
                // entry is still written.
                hostName = Dns.GetHostName();
                ipString = AppLog.GetIpAddressesString(System.Net.Dns.GetHostAddresses(hostName));
            }
            catch
            {
            }

            // Host name and IP text are each cut to 50 characters.
            if (hostName.Length > 50)
            {
                hostName = hostName.Substring(0, 50);
            }

            try
            {
                // GetEntryAssembly can return null. That, like any other failure here, is
                // swallowed and leaves the version empty.
                version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
            catch
            {
            }

            return new WriteAppLogParams(appLogParams.SqlConnectionString, appLogParams.ApplicationId, appLogParams.AppName, appLogParams.ApplicationType, hostName, ipString, version);
        }

        internal static bool DoesTableExist(SqlConnection sqlConnection, string tableName)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException(nameof(sqlConnection));
            }

            if (tableName == null)
            {
                throw new ArgumentNullException(nameof(tableName));
            }

            try
            {
                // The restriction array filters by catalog, schema, table name and table type.
                // Only the name is set, so a table with this name in any schema counts.
                if (sqlConnection.GetSchema("Tables", new string[4] { null, null, tableName, null }).Rows.Count == 0)
                {
                    return false;
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        internal static string GetIpAddressesString(IPAddress[] ipAddresses)
        {
            string ipString = string.Empty;

            if (ipAddresses == null)
            {
                return ipString;
            }

            if (ipAddresses.Length == 0)
            {
                return ipString;
            }

            foreach (var ipAddress in ipAddresses.Where(ipAddress => ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
            {
                if (ipString.Length > 0)
                {
                    ipString += ";";
                }
                ipString += ipAddress.ToString();
            }

            // The 50-character cut can end in the middle of an address.
            if (ipString.Length > 50)
            {
                ipString = ipString.Substring(0, 50);
            }
            return ipString;
        }
    }
}
