using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SYRATO.Vb6Foundation.DataContracts;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;
using SYRATO.Vb6Foundation.DataContracts.AppUserParameters;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    /// Reads and writes user settings in UserSpecParameters, keyed by company, user, application
    /// and parameter ID.
    /// </summary>
    public class AppUserParameters : IAppUserParameters
    {
        /// <summary>
        /// Gibt alle UserAppParameter aus der Datenbank zurück, in denen die entsprechende ApplicationID und UserID übereinstimmt.
        /// </summary>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn getUserListParams null ist.</exception>
        public IEnumerable<AppUserParameter> GetList(GetUserListParams getUserListParams)
        {
            // Null arguments and empty connection strings are rejected before any database access.
            if (getUserListParams == null) throw new ArgumentNullException("getUserListParams");
            if (string.IsNullOrWhiteSpace(getUserListParams.VxsConnectionString)) throw new ArgumentException("VxsConnectionString ist leer");

            // Liste für AppParameter-Records
            var eAppUserParameters = new List<AppUserParameter>();

            // Connection and reader are disposed at the end of the block, also when reading
            // throws.
            using (SqlConnection vbConnection = new SqlConnection(getUserListParams.VxsConnectionString))
            {
                // öffne Datenbankverbindung
                vbConnection.Open();

                // stelle SQL-Abfrage zusammen
                string vsSql = @"Select UsPaApplicationID, UsPaParameterID, UsPaTextValue, UsPaNumericValue, UsPaDateValue  " +
                               "FROM UserSpecParameters WHERE UsPaCompanyID="+getUserListParams.CompanyId +
                               " AND UsPaUserID="+getUserListParams.UserId;

                // führe SQL-Statement aus
                using (SqlDataReader sqlDataReader = new SqlCommand(vsSql, vbConnection).ExecuteReader())
                {
                    // Prüfe, ob DataReader Records enthält
                    if (sqlDataReader.HasRows)
                    {
                        // lese die DataReader-Records
                        while (sqlDataReader.Read())
                        {
                            // NULL IDs and numbers become 0; NULL text and dates stay null.
                            eAppUserParameters.Add(new AppUserParameter()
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
            // Returns an empty list when the user has no settings for the company.
            return eAppUserParameters;
        }

        /// <summary>
        /// Liefert das erste Element aus der Datenbank, das mit den übergebenen Parametern übereinstimmt.
        /// </summary>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn getFirstOrDefaultUserParams null ist.</exception>
        /// <exception cref="ArgumentException">Verwirft Ausnahme, wenn getFirstOrDefaultUserParams.VxsConnectionString leer ist.</exception>
        public AppUserParameter GetFirstOrDefault(GetFirstOrDefaultUserParams getFirstOrDefaultUserParams)
        {
            // The argument object and its connection string are checked before any query is built.
            if (getFirstOrDefaultUserParams == null) throw new ArgumentNullException("getFirstOrDefaultUserParams");
            if (string.IsNullOrWhiteSpace(getFirstOrDefaultUserParams.VxsConnectionString)) throw new ArgumentException("VxsConnectionString ist leer");

            AppUserParameter eAppUserParameter = null;

            // All four key values are written into the SQL text as numbers.
            using (SqlConnection sqlCon = new SqlConnection(getFirstOrDefaultUserParams.VxsConnectionString))
            {
                // öffne Datenbankverbindung
                sqlCon.Open();

                // stelle SQL-Abfrage zusammen
                string vsSql = @"Select UsPaApplicationID, UsPaParameterID, UsPaTextValue, UsPaNumericValue, UsPaDateValue  " +
                                     "FROM UserSpecParameters WHERE UsPaCompanyID=" + getFirstOrDefaultUserParams.CompanyId +
                                     " AND UsPaUserID=" + getFirstOrDefaultUserParams.UserId + 
                                     " AND UsPaApplicationID = " + getFirstOrDefaultUserParams.ApplicationId +
                                     " AND UsPaParameterID = " + getFirstOrDefaultUserParams.ParameterId;

                // führe SQL-Statement aus
                using (SqlDataReader sqlDataReader = new SqlCommand(vsSql, sqlCon).ExecuteReader())
                {
                    // Prüfe, ob DataReader Records enthält
                    if (sqlDataReader.HasRows)
                    {
                        // lese die DataReader-Records
                        while (sqlDataReader.Read())
                        {
                            // Only the first row is taken; the query has no ORDER BY, so with
                            // duplicate keys the one chosen is up to the server.
                            eAppUserParameter = new AppUserParameter()
                            {
                                ApplicationId = sqlDataReader[0] as int? ?? 0,
                                ParameterId = sqlDataReader[1] as int? ?? 0,
                                TextValue = sqlDataReader[2] as string,
                                NumericValue = sqlDataReader[3] as double? ?? 0,
                                DateValue = sqlDataReader[4] as DateTime?
                            };
                            // Stops after one row; null is returned when nothing matched.
                            break;
                        }
                    }
                }
            }
            // Null means no matching row.
            return eAppUserParameter;
        }

        /// <summary>
        /// Gibt das erste Element aus der übergebenen Liste zurück, das mit den übergebenen Parametern übereinstimmt, oder null, falls kein Wert gefunden wird.
        /// </summary>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn getFirstOrDefaultFromListUserParams null ist.</exception>
        /// <exception cref="ArgumentException">Wirft Ausnahme, wenn getFirstOrDefaultFromListUserParams.AppUserParameters null ist.</exception>
        public AppUserParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListUserParams getFirstOrDefaultFromListUserParams)
        {
            // Only the loaded list is searched; company and user are not compared here, so the
            // list is expected to hold one user's settings already.
            if (getFirstOrDefaultFromListUserParams == null) throw new ArgumentNullException("getFirstOrDefaultFromListUserParams");
            // An empty list gives null; a missing list throws.
            if (getFirstOrDefaultFromListUserParams.AppUserParameters == null) throw new ArgumentException("AppUserParameters ist NULL");

            // gebe den ersten Parameter aus der Liste zurück, der mit den übergebenen Parametern übereinstimmt oder null, wenn es keinen gibt
            return getFirstOrDefaultFromListUserParams.AppUserParameters.FirstOrDefault(param =>
                param.ApplicationId == getFirstOrDefaultFromListUserParams.ApplicationId &&
                param.ParameterId == getFirstOrDefaultFromListUserParams.ParameterId);
        }

        /// <summary>
        /// Schreibt den gewünschten AppParameter in die Datenbank
        /// </summary>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn parameter null ist.</exception>
        /// <exception cref="ArgumentNullException">Wirft Ausnahme, wenn parameter.ConnectionString null ist.</exception>
        public void SaveParameter(WriteAppUserParameter parameter)
        {
            // Unlike the application-wide save, a whitespace-only username is rejected here too.
            if (parameter == null) throw new ArgumentNullException("parameter");
            if (string.IsNullOrWhiteSpace(parameter.ConnectionString)) throw new ArgumentNullException("ConnectionString");
            if (string.IsNullOrWhiteSpace(parameter.Username)) throw new ArgumentNullException("Username");

            // Update and insert share this connection but are not wrapped in a transaction.
            using (SqlConnection vbConnection = new SqlConnection(parameter.ConnectionString))
            {
                // öffne Datenbankverbindung
                vbConnection.Open();

                // stelle SQL-Abfrage zusammen
                const string vsSql = @"UPDATE UserSpecParameters SET UsPaNumericValue = @NumericValue, ChangeDate = GetDate(), " +
                                     "ChangeBy = @UserName, UsPaTextValue = @TextValue, " +
                                     "UsPaDateValue = @DateValue  WHERE UsPaApplicationID = @ApplicationId AND UsPaCompanyID = @CompanyId " +
                                     "AND UsPaUserID = @UserId AND UsPaParameterID = @ParameterId";

                // The same command is used for the update and then the insert, so parameters are
                // added only once.
                SqlCommand sqlCmd = new SqlCommand(vsSql, vbConnection);

                // The numeric value is always written, also when only text or a date matters.
                sqlCmd.Parameters.Add("@NumericValue", SqlDbType.Float).Value = parameter.NumericValue;
                sqlCmd.Parameters.Add("@UserName", SqlDbType.VarChar, 50).Value = parameter.Username;
                // Null text and missing dates become database NULL.
                sqlCmd.Parameters.AddWithValue("@TextValue", parameter.TextValue == null ? DBNull.Value : (object)parameter.TextValue);
                sqlCmd.Parameters.AddWithValue("@DateValue", !parameter.DateValue.HasValue ? DBNull.Value : (object)parameter.DateValue);
                sqlCmd.Parameters.Add("@ApplicationId", SqlDbType.Int).Value = parameter.ApplicationId;
                // Company and user form part of the key, so the same setting can exist once for
                // each user of each company.
                sqlCmd.Parameters.Add("@CompanyId", SqlDbType.Int).Value = parameter.CompanyId;
                sqlCmd.Parameters.Add("@UserId", SqlDbType.Int).Value = parameter.UserId;
                sqlCmd.Parameters.Add("@ParameterId", SqlDbType.Int).Value = parameter.ParameterId;

                // wenn bestehender Record aktualisiert wurde, dann keinen neuen Record anlegen
                if (sqlCmd.ExecuteNonQuery() != 0) return;

                // Record anlegen, wenn es noch nicht existiert
                int viNextRecordID = GetNextNumbers.GetNextNumber(new GetNextNumberParams(
                    parameter.ConnectionString,
                    "UserSpecParameters",
                    "RecordID",
                    null,
                    1)).Minimum;

                // The new row gets UsPaConGroupID 0 and the RecordID from GetNextNumbers,
                // formatted as an integer literal.
                string vsInsertSql = @"INSERT UserSpecParameters (UsPaApplicationID,UsPaCompanyID,UsPaUserID,UsPaParameterID,UsPaNumericValue,UsPaDateValue,UsPaTextValue,CreateBy,CreateDate,ChangeBy,ChangeDate,RecordID,UsPaConGroupID) " +
                                 "values (@ApplicationId,@CompanyId,@UserId,@ParameterId,@NumericValue,@DateValue, @TextValue,@UserName,GetDate(), @UserName,GetDate()," + ConvertValue2Sql.GetConvertValue2Sql(viNextRecordID) +",0)";

                // Swaps the command text but keeps the bound parameters.
                sqlCmd.CommandText = vsInsertSql;
                sqlCmd.ExecuteNonQuery();
            }
        }
    }
}
