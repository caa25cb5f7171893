using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using SYRATO.Vb6Foundation.OperationContracts;
namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    /// Reads and writes application-wide settings in ApplicationParameters, keyed by application ID
    /// and parameter ID; each call opens and closes its own connection.
    /// </summary>
    public class AppParameters : IAppParameters
    {
        /// <summary>
        /// Gibt eine Liste von verfügbaren AppParametern zurück, indem ein SELECT-Statement aus der Datenbank ausgeführt wird.
        /// </summary>
        /// <param name="vcsConnectionString">Der Datenbank-Connectionstring zum lesen der Parameter</param>
        /// <returns>Gibt eine Liste von verfügbaren AppParametern oder eine leere Liste zurück, wenn keine verfügbar sind.</returns>
        public IEnumerable<AppParameter> GetList(string vcsConnectionString)
        {
            // Whitespace-only strings are rejected here too, not only null.
            if (string.IsNullOrWhiteSpace(vcsConnectionString)) throw new ArgumentNullException("vcsConnectionString");
            // Liste für AppParameter-Records
            var eAppParameters = new List<AppParameter>();

            // The connection is disposed when the block ends, so returned objects never hold an
            // open reader or connection.
            using (SqlConnection sqlCon = new SqlConnection(vcsConnectionString))
            {
                // öffne Datenbankverbindung
                sqlCon.Open();

                // stelle SQL-Abfrage zusammen
                const string vsSql = @"SELECT ApPaApplicationID, ApPaParameterID, ApPaTextValue, ApPaNumericValue, ApPaDateValue FROM ApplicationParameters";

                // führe SQL-Statement aus
                using (SqlDataReader sqlDataReader = new SqlCommand(vsSql, sqlCon).ExecuteReader())
                {
                    // Prüfe, ob DataReader Records enthält
                    if (sqlDataReader.HasRows)
                    {
                        // lese die DataReader-Records
                        while (sqlDataReader.Read())
                        {
                            // NULL columns become 0 for IDs and the numeric value, but stay null
                            // for text and date, so a stored zero and a missing number cannot be
                            // told apart.
                            eAppParameters.Add(new AppParameter()
                            {
                                ApplicationId = sqlDataReader[0] as int? ?? 0,
                                ParameterId = sqlDataReader[1] as int? ?? 0,
                                TextValue = sqlDataReader[2] as string,
                                NumericValue = sqlDataReader[3] as double? ?? 0,
                                DateValue = sqlDataReader[4] as DateTime?
                            });
                        }
                    }
                }
            }
            // With no rows the list is empty, never null.
            return eAppParameters;
        }

        /// <summary>
        /// Gibt den ersten Parameter zurück, der mit den übergebenen Parametern übereinstimmt, oder gibt null zurück, wenn kein Wert gefunden wird.
        /// </summary>
        public AppParameter GetFirstOrDefault(GetFirstOrDefaultParams getFirstOrDefaultParams)
        {
            // Null arguments and empty connection strings are rejected before any connection is
            // opened.
            if (getFirstOrDefaultParams == null) throw new ArgumentNullException("getFirstOrDefaultParams");
            if (string.IsNullOrWhiteSpace(getFirstOrDefaultParams.VxsConnectionString)) throw new ArgumentException("VxsConnectionString ist leer");

            AppParameter eAppParameter = null;

            // ApplicationId and ParameterId are put into the SQL text as numbers rather than as
            // command parameters.
            using (SqlConnection sqlCon = new SqlConnection(getFirstOrDefaultParams.VxsConnectionString))
            {
                // öffne Datenbankverbindung
                sqlCon.Open();

                // stelle SQL-Abfrage zusammen
                string vsSql = @"SELECT ApPaApplicationID, ApPaParameterID, ApPaTextValue, ApPaNumericValue, ApPaDateValue FROM ApplicationParameters WHERE ApPaApplicationID = " + getFirstOrDefaultParams.ApplicationId +
                               " AND ApPaParameterID = " + getFirstOrDefaultParams.ParameterId;

                // führe SQL-Statement aus
                using (SqlDataReader sqlDataReader = new SqlCommand(vsSql, sqlCon).ExecuteReader())
                {
                    // Prüfe, ob DataReader Records enthält
                    if (sqlDataReader.HasRows)
                    {
                        // lese die DataReader-Records
                        while (sqlDataReader.Read())
                        {
                            // Only the first row read is kept; when several rows share the key,
                            // which one comes first depends on the server, as the query has no
                            // ORDER BY.
                            eAppParameter = new AppParameter()
                            {
                                ApplicationId = sqlDataReader[0] as int? ?? 0,
                                ParameterId = sqlDataReader[1] as int? ?? 0,
                                TextValue = sqlDataReader[2] as string,
                                NumericValue = sqlDataReader[3] as double? ?? 0,
                                DateValue = sqlDataReader[4] as DateTime?
                            };
                            // Leaves the loop after one row, so the method returns null when there
                            // is no match.
                            break;
                        }
                    }
                }
            }
            // Null means no row matched, not that the stored values were NULL.
            return eAppParameter;
        }

        /// <summary>
        /// Gibt das erste Element aus der übergebenen Liste zurück, das mit den übergebenen Parametern übereinstimmt, oder null, falls kein Wert gefunden wird.
        /// </summary>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn getFirstOrDefaultFromListParams null ist.</exception>
        public AppParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListParams getFirstOrDefaultFromListParams)
        {
            // Searches an already loaded list in memory, so no database round trip is made; the
            // result reflects the list at the time it was read.
            if (getFirstOrDefaultFromListParams == null) throw new ArgumentNullException("getFirstOrDefaultFromListParams");
            // An empty list is allowed and gives null; only a missing list throws.
            if (getFirstOrDefaultFromListParams.AppParameters == null) throw new ArgumentException("AppParameters ist NULL");

            // gebe den ersten Parameter aus der Liste zurück, der mit den übergebenen Parametern übereinstimmt oder null, wenn es keinen gibt
            return getFirstOrDefaultFromListParams.AppParameters.FirstOrDefault(appParam =>
                appParam.ApplicationId == getFirstOrDefaultFromListParams.ApplicationId &&
                appParam.ParameterId == getFirstOrDefaultFromListParams.ParameterId);
        }

        /// <summary>
        /// Schreibt den gewünschten AppParameter in die Datenbank
        /// </summary>
        public void SaveParameter(WriteAppParameters parameters)
        {
            // Vorbedingungen prüfen
            if (parameters == null) throw new ArgumentNullException("parameters");
            // Whitespace is rejected for the connection string, but the username check below only
            // rejects null or empty.
            if (string.IsNullOrWhiteSpace(parameters.ConnectionString)) throw new ArgumentNullException("ConnectionString");
            if (string.IsNullOrEmpty(parameters.Username)) throw new ArgumentNullException("Username");

            using (SqlConnection vbConnection = new SqlConnection(parameters.ConnectionString))
            {
                // öffne Datenbankverbindung
                vbConnection.Open();

                // Tries an update first; the insert below runs only when no row matched the key.
                const string vsSql = "UPDATE ApplicationParameters set ChangeBy = @UserName, ChangeDate = GetDate(), ApPaNumericValue = @NumericValue, ApPaTextValue = @TextValue, ApPaDateValue = @DateValue " +
                                     "WHERE ApPaApplicationID = @ApplicationId AND ApPaParameterID = @ParameterId";
                SqlCommand sqlCmd = new SqlCommand(vsSql, vbConnection);

                // The username is sent as VarChar(50), so a longer name is cut to fit the
                // parameter size.
                sqlCmd.Parameters.Add("@UserName", SqlDbType.VarChar, 50).Value = parameters.Username;
                sqlCmd.Parameters.Add("@NumericValue", SqlDbType.Float).Value = parameters.NumericValue;
                // Null text and missing dates are stored as database NULL rather than as an empty
                // string or a default date.
                sqlCmd.Parameters.AddWithValue("@TextValue", parameters.TextValue == null ? DBNull.Value : (object)parameters.TextValue);
                sqlCmd.Parameters.AddWithValue("@DateValue", !parameters.DateValue.HasValue ? DBNull.Value : (object)parameters.DateValue);
                sqlCmd.Parameters.Add("@ApplicationId", SqlDbType.Int).Value = parameters.ApplicationId;
                sqlCmd.Parameters.Add("@ParameterId", SqlDbType.Int).Value = parameters.ParameterId;

                // Any affected row count other than zero counts as saved; with duplicate keys
                // every matching row is updated.
                if (sqlCmd.ExecuteNonQuery() != 0) return;

                // Record anlegen, wenn es noch nicht existiert
                int viNextRecordID = GetNextNumbers.GetNextNumber(new GetNextNumberParams(
                    parameters.ConnectionString,
                    "ApplicationParameters",
                    "RecordID",
                    null,
                    1)).Minimum;

                // The insert reuses the same command and its parameters, so @UserName and the
                // values are bound once for both statements; SQL Server parameter names ignore
                // case, so @Username binds to @UserName.
                const string insertSql = @"INSERT ApplicationParameters  (ApPaApplicationID,ApPaParameterID,ApPaNumericValue,ApPaDateValue,ApPaTextValue,CreateDate,CreateBy,ChangeDate,ChangeBy,RecordID)  values (@ApplicationId,@ParameterId,@NumericValue,@DateValue,@TextValue,GetDate(),@UserName,GetDate(),@Username,";
                // The new RecordID is formatted as an invariant-culture integer literal and
                // appended to the text, which closes the values list.
                sqlCmd.CommandText = insertSql + ConvertValue2Sql.GetConvertValue2Sql(viNextRecordID) + ")";
                sqlCmd.ExecuteNonQuery();
            }
        }
    }
}
