/*
 * Builds the parameterized insert and update commands that AppCompanyParameters.SaveParameter runs
 * on its open connection. Both take their key and value parameters from ToSqlParameters, and the
 * insert also adds a RecordID taken from GetNextNumbers.
 */
using System.Data.SqlClient;
using SYRATO.Vb6Foundation.DataContracts.AppCompanyParameters;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using SYRATO.Vb6Foundation.DataContracts;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    internal static class RequiredExtensions
    {
        internal static SqlCommand ToInsertCommand(this WriteAppCompanyParameter writeAppCompanyParameter, SqlConnection sqlConnection)
        {
            // The RecordID is the Minimum of the range GetNextNumbers returns for
            // ApplicationParaComp.RecordID. It is requested through the connection string, and
            // only when an insert is built, that is after the update changed no row.
            int nextRecordId = GetNextNumbers.GetNextNumber(new GetNextNumberParams(writeAppCompanyParameter.ConnectionString, "ApplicationParaComp", "RecordID")).Minimum;

            SqlCommand sqlCommand = new SqlCommand(
                @"INSERT ApplicationParaComp  
                                    (APaCCompanyId,APaCAddrID,APaCParameterID,APaCApplicationID,APaCNumericValue,APaCDateValue,APaCTextValue,CreateDate,CreateBy,ChangeDate,ChangeBy,RecordID) 
                                Values
                                    (@CompanyId,@AddressId,@ParameterId,@ApplicationId,@NumericValue,@DateValue,@TextValue,getdate(),@Username,getdate(),@Username,@RecordId)"
                , sqlConnection);

            // ToSqlParameters creates new SqlParameter objects on each call. This is needed
            // because a SqlParameter can belong to only one parameter collection at a time.
            sqlCommand.Parameters.AddRange(writeAppCompanyParameter.ToSqlParameters());
            sqlCommand.Parameters.Add(new SqlParameter("RecordId", nextRecordId));

            return sqlCommand;
        }

        internal static SqlCommand ToUpdateCommand(this WriteAppCompanyParameter writeAppCompanyParameter, SqlConnection sqlConnection)
        {
            // Only the values and change metadata are rewritten, so CreateDate, CreateBy and
            // RecordID of the existing row stay as they were. The WHERE clause uses the same four
            // key columns as GetFirstOrDefault.
            SqlCommand sqlCommand = new SqlCommand(@"UPDATE ApplicationParaComp SET 
                            APaCNumericValue = @NumericValue,
                            APaCTextValue = @TextValue,
                            APaCDateValue = @DateValue,
                            ChangeBy = @Username,
                            ChangeDate = GetDate()
                        WHERE APaCCompanyId = @CompanyId AND APaCAddrID = @AddressId AND APaCParameterID = @ParameterId AND APaCApplicationID = @ApplicationId"
                , sqlConnection);

            sqlCommand.Parameters.AddRange(writeAppCompanyParameter.ToSqlParameters());

            return sqlCommand;
        }

        private static SqlParameter[] ToSqlParameters(this WriteAppCompanyParameter writeAppCompanyParameter)
        {
            // A null TextValue or DateValue is sent as DBNull. SqlClient treats a parameter whose
            // value is null as not supplied, and the command would fail.
            return new SqlParameter[]
            {
                new SqlParameter("CompanyId", writeAppCompanyParameter.CompanyId),
                new SqlParameter("AddressId", writeAppCompanyParameter.AddressId),
                new SqlParameter("ParameterId", writeAppCompanyParameter.ParameterId),
                new SqlParameter("ApplicationId", writeAppCompanyParameter.ApplicationId),
                new SqlParameter("NumericValue", writeAppCompanyParameter.NumericValue),
                new SqlParameter("TextValue", (object)writeAppCompanyParameter.TextValue ?? System.DBNull.Value),
                new SqlParameter("DateValue", (object)writeAppCompanyParameter.DateValue ?? System.DBNull.Value),
                new SqlParameter("Username", writeAppCompanyParameter.Username)
            };
        }
    }
}
