/*
 * Reads and writes per-company application parameters stored in the ApplicationParaComp table,
 * keyed by company, address, application and parameter ID. GetList loads every row for one company
 * and address. GetFirstOrDefaultFromList then picks single entries from that list in memory
 * without another query, while GetFirstOrDefault queries one entry directly. SaveParameter writes
 * one entry by trying an update first and inserting only when no row changed, using the command
 * builders in RequiredExtensions on one open connection. Each database method opens and disposes
 * its own connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters;
using SYRATO.Vb6Foundation.OperationContracts;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    /// <summary>
    /// CRUD-Operationen auf die Tabelle ApplicationParaComp
    /// </summary>
    public class AppCompanyParameters : IAppCompanyParameters //C-R-U-D
    {
        /// <summary>
        /// Read-Operation: Getter Methode ruft einen Datenblock an Parametern ab.
        /// </summary>
        public IEnumerable<AppCompanyParameter> GetList(DataContracts.GetListParams getListParams)
        {
            if (getListParams == null)
            {
                throw new ArgumentNullException(nameof(getListParams));
            }

            // Only blank text is caught here. An unreachable server or wrong credentials surface
            // as exceptions from Open below.
            if (string.IsNullOrWhiteSpace(getListParams.VxsConnectionString))
            {
                throw new ArgumentException("VxsConnectionString ist leer");
            }
            
            var appCompanyParameters = new List<AppCompanyParameter>();

            using (var sqlConnection = new SqlConnection(getListParams.VxsConnectionString))
            {
                // Only company and address filter the rows, so the list holds the parameters of
                // every application for that company and address.
                string cmdText = "SELECT APaCApplicationID, APaCParameterID, APaCTextValue, APaCNumericValue, APaCDateValue FROM ApplicationParaComp WHERE APaCCompanyId = @CompanyId AND APaCAddrID = @AddressId";

                sqlConnection.Open();

                var sqlCommand = new SqlCommand(cmdText, sqlConnection);
                sqlCommand.Parameters.Add(new SqlParameter("CompanyId", getListParams.CompanyId));
                sqlCommand.Parameters.Add(new SqlParameter("AddressId", getListParams.AddressId));

                using (var sqlReader = sqlCommand.ExecuteReader())
                {
                    if (sqlReader.HasRows)
                    {
                        while (sqlReader.Read())
                        {
                            // Column positions follow the SELECT order. A DBNull, or a value not
                            // boxed as exactly the target type, makes the "as" cast yield null.
                            // IDs and NumericValue then fall back to 0, while TextValue and
                            // DateValue stay null, so a stored 0 and a missing value look the same
                            // to the caller.
                            appCompanyParameters.Add(new AppCompanyParameter()
                            {
                                ApplicationId = sqlReader[0] as int? ?? default,
                                ParameterId = sqlReader[1] as int? ?? default,
                                TextValue = sqlReader[2] as string,
                                NumericValue = sqlReader[3] as double? ?? default,
                                DateValue = sqlReader[4] as DateTime?
                            });
                        }
                    }
                }
            }

            // When no rows match, the result is an empty list, never null.
            return appCompanyParameters;
        }

        /// <summary>
        /// Read-Operation: Getter Methode ruft den ersten Parameter vom Datenblock ab.
        /// </summary>
        public AppCompanyParameter GetFirstOrDefault(GetFirstOrDefaultParams getFirstOrDefaultParams)
        {
            if (getFirstOrDefaultParams == null)
            {
                throw new ArgumentNullException(nameof(getFirstOrDefaultParams));
            }

            if (string.IsNullOrWhiteSpace(getFirstOrDefaultParams.VxsConnectionString))
            {
                throw new ArgumentException("VxsConnectionString ist leer");
            }

            AppCompanyParameter appCompanyParameter = null;

            using (var sqlConnection = new SqlConnection(getFirstOrDefaultParams.VxsConnectionString))
            {
                // All four key columns are filtered. If more than one row still matched, the first
                // one the server returns is taken, and there is no ORDER BY to fix which one that
                // is.
                string cmdText =
                    "SELECT APaCApplicationID, APaCParameterID, APaCTextValue, APaCNumericValue, APaCDateValue FROM ApplicationParaComp WHERE APaCCompanyId = @CompanyId AND APaCAddrID = @AddressId AND APaCApplicationID = @ApplicationId AND APaCParameterID = @ParameterId";

                sqlConnection.Open();

                var sqlCommand = new SqlCommand(cmdText, sqlConnection);
                sqlCommand.Parameters.Add(new SqlParameter("CompanyId", getFirstOrDefaultParams.CompanyId));
                sqlCommand.Parameters.Add(new SqlParameter("AddressId", getFirstOrDefaultParams.AddressId));
                sqlCommand.Parameters.Add(new SqlParameter("ApplicationId", getFirstOrDefaultParams.ApplicationId));
                sqlCommand.Parameters.Add(new SqlParameter("ParameterId", getFirstOrDefaultParams.ParameterId));

                using (var sqlReader = sqlCommand.ExecuteReader())
                {
                    if (sqlReader.HasRows)
                    {
                        while (sqlReader.Read())
                        {
                            appCompanyParameter = new AppCompanyParameter()
                            {
                                ApplicationId = sqlReader[0] as int? ?? default,
                                ParameterId = sqlReader[1] as int? ?? default,
                                TextValue = sqlReader[2] as string,
                                NumericValue = sqlReader[3] as double? ?? default,
                                DateValue = sqlReader[4] as DateTime?
                            };

                            // Only the first row is mapped before the loop exits. When no row
                            // matches, null is returned.
                            break;
                        }
                    }
                }
            }

            return appCompanyParameter;
        }

        /// <summary>
        /// Read-Operation: Getter Methode, die anhand von Anwendungs- und Parameter-ID einen Parameter aus einem vorher gelesenen Datenblock liest.
        /// </summary>
        public AppCompanyParameter GetFirstOrDefaultFromList(GetFirstOrDefaultFromListParams getFirstOrDefaultFromListParams)
        {
            if (getFirstOrDefaultFromListParams == null)
            {
                throw new ArgumentNullException(nameof(getFirstOrDefaultFromListParams));
            }

            // An empty list is allowed and simply yields null.
            if (getFirstOrDefaultFromListParams.AppCompanyParameters == null)
            {
                throw new ArgumentException("AppCompanyParameters ist NULL");
            }

            // Matches on application and parameter ID only; company and address are not compared.
            // The list should therefore hold the rows of a single company and address, as GetList
            // returns them. The first match wins, and null is returned when none matches.
            return getFirstOrDefaultFromListParams.AppCompanyParameters.
                FirstOrDefault(appParam => 
                appParam.ApplicationId == getFirstOrDefaultFromListParams.ApplicationId && 
                appParam.ParameterId == getFirstOrDefaultFromListParams.ParameterId);
        }

        /// <summary>
        /// Create/Update-Operation: Speichert einen Firmenparameter wenn er schon in der DB existiert wird er geupdated, wenn nicht neu angelegt
        /// </summary>
        public void SaveParameter(WriteAppCompanyParameter writeAppCompanyParameter)
        {
            if (writeAppCompanyParameter == null)
            {
                throw new ArgumentNullException(nameof(writeAppCompanyParameter));
            }

            if (string.IsNullOrWhiteSpace(writeAppCompanyParameter.ConnectionString))
            {
                throw new ArgumentException(nameof(writeAppCompanyParameter.ConnectionString));
            }

            // The user name is required because it is written to ChangeBy, and on insert also to
            // CreateBy.
            if (string.IsNullOrWhiteSpace(writeAppCompanyParameter.Username))
            {
                throw new ArgumentException(nameof(writeAppCompanyParameter.Username));
            }

            using (var sqlConnection = new SqlConnection(writeAppCompanyParameter.ConnectionString))
            {
                sqlConnection.Open();

                // ExecuteNonQuery returns the number of affected rows. A 0 means no row with this
                // company, address, application and parameter ID exists yet, so an insert with a
                // new RecordID follows.
                if (writeAppCompanyParameter.ToUpdateCommand(sqlConnection).ExecuteNonQuery() == 0)
                {
                    writeAppCompanyParameter.ToInsertCommand(sqlConnection).ExecuteNonQuery();
                }
            }
        }
    }
}
