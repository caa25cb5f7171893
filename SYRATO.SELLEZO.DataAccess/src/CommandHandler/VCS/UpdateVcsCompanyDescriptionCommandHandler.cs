/*
 * Writes a company description into the VCS database named by the command's connection string, in
 * a fixed order. First an embedded SQL script runs with the four address values. Then the OSA id
 * parameter is inserted if it is still missing. Finally three company fields are overwritten, each
 * only while it still holds the "Mustermann" placeholder. Each step opens its own connection and
 * no transaction spans them, so a failure part-way leaves the earlier steps applied. All the
 * placeholder checks and updates address the first row of the Company–Adress–Ansprechpartner join
 * filtered on AnspContactID = -10 and AnspDied = 0.
 */
using System.Data;
using System.Data.SqlClient;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.Vb6Foundation.DatabaseFunctions_;
using System;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.VCS
{
    public class UpdateVcsCompanyDescriptionCommandHandler : ICommandHandler<UpdateVcsCompanyDescriptionCommand>
    {
        public void Handle(UpdateVcsCompanyDescriptionCommand command)
        {
            var vcsConnectionString = command.Connectionstring;
            // A null or empty connection string throws before any database work is done.
            if (string.IsNullOrEmpty(vcsConnectionString))
                throw new Exception("Verbindung zur VCS Datenbank konnte nicht hergestellt werden.");

            using (var conn = new SqlConnection(vcsConnectionString))
            {
                conn.Open();

                using (var cmd = conn.CreateCommand())
                {
                    // The SQL text is loaded by name from the embedded resources and receives the
                    // four values below as parameters.
                    var query = ResourceAccess.GetEmbeddedResource("UpdateVcsCompanyDescriptionScript.sql");
                    cmd.CommandText = query;
                    cmd.CommandType = CommandType.Text;
                    var companyDescription = command.VcsCompanyDescription.CompanyDescription;
                    var city = command.VcsCompanyDescription.City;
                    var postalCode = command.VcsCompanyDescription.PostalCode;
                    var street = command.VcsCompanyDescription.Street;
                    // Null address values are sent as empty strings rather than as NULL.
                    cmd.Parameters.AddWithValue("companyDescription", companyDescription ?? string.Empty);
                    cmd.Parameters.AddWithValue("city", city ?? string.Empty);
                    cmd.Parameters.AddWithValue("postalCode", postalCode ?? string.Empty);
                    cmd.Parameters.AddWithValue("street", street ?? string.Empty);
                    cmd.ExecuteNonQuery();
                }
            }

            // The OSA id is written only when the application 1, parameter 141 entry is absent or
            // empty. An existing value is never replaced.
            if (this.OsaIdEntryIsEmpty(vcsConnectionString))
            {
                // The new RecordID comes from GetNextNumber on ApplicationParameters.RecordID, and
                // its Minimum is used as the single id.
                var recordId = GetNextNumbers.GetNextNumber(new GetNextNumberParams(vcsConnectionString, "ApplicationParameters", "RecordID")).Minimum;
                // The "B" format gives the hyphenated Guid wrapped in braces, like
                // {00000000-0000-0000-0000-000000000000} in shape.
                var osaId = command.VcsCompanyDescription.OsaId.ToString("B");
                string sql = "Insert into ApplicationParameters(ApPaTextValue, ApPaApplicationID, ApPaParameterID, ApPaNumericValue, ApPaDateValue, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID) " +
                             "Values (@osaId, 1,141,0,NULL,GETDATE(),'SELLEZO',GETDATE(),'SELLEZO',@recordId);";
                using (var conn = new SqlConnection(vcsConnectionString))
                    conn.ExecuteScalar<string>(sql, new { osaId, recordId });
            }

            // A null description becomes an empty string for the next two updates.
            var description = command.VcsCompanyDescription.CompanyDescription ?? string.Empty;

            // Each field is checked separately, so a field the user has already changed keeps its
            // value even when the others are still placeholders.
            if (this.CompanyAddressNameIsDefault(vcsConnectionString))
            {
                using (var conn = new SqlConnection(vcsConnectionString))
                {
                    // The line breaks and tabs inside the string only lay out the statement. The
                    // join and filter match the ones used in CompanyAddressNameIsDefault.
                    string sql = "update top(1)  Ansprechpartner set AnspName = @companyDescription\r\n" +
                                 "\t\t\t\t\t\t\t\t\t\t\t\t\t FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                                 "Adress.AdreAddrId = Ansprechpartner.AnspAddrId \r\n              " +
                                 "                    WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0)";

                    conn.ExecuteScalar<string>(sql, new { companyDescription = description });
                }
            }

            if (this.SearchFieldIsDefault(vcsConnectionString))
            {
                using (var conn = new SqlConnection(vcsConnectionString))
                {
                    string sql = "update top(1)  Adress set AdreSearchField = @companyDescription\r\n" +
                                 "\t\t\t\t\t\t\t\t\t\t\t\t\t FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                                 "Adress.AdreAddrId = Ansprechpartner.AnspAddrId \r\n              " +
                                 "                    WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0)";

                    conn.ExecuteScalar<string>(sql, new { companyDescription = description });
                }
            }

            if (this.CompanyPostageAddressIsDefault(vcsConnectionString))
            {
                using (var conn = new SqlConnection(vcsConnectionString))
                {
                    // The postage line joins the parts as "description * street * postal code
                    // city", for example "Acme * Main St 1 * 12345 Berlin". String concatenation
                    // turns null parts into empty text.
                    var content = command.VcsCompanyDescription.CompanyDescription + " * " + command.VcsCompanyDescription.Street + " * " +
                                  command.VcsCompanyDescription.PostalCode + " " + command.VcsCompanyDescription.City;
                    string sql = "update top(1)  Company set CompPostageAdress = @content\r\n" +
                                 "\t\t\t\t\t\t\t\t\t\t\t\t\t FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                                 "Adress.AdreAddrId = Ansprechpartner.AnspAddrId \r\n              " +
                                 "                    WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0)";

                    conn.ExecuteScalar<string>(sql, new { content });
                }
            }

        }

        /// <summary>
        /// Returns true when the query finds no row (ExecuteScalar gives null) or finds an empty
        /// text value.
        /// </summary>
        private bool OsaIdEntryIsEmpty(string vcsConnectionString)
        {
            string sql = "SELECT Appatextvalue as OsaId FROM ApplicationParameters WHERE ApPaApplicationID = 1 AND ApPaParameterID = 141";
            using (var conn = new SqlConnection(vcsConnectionString))
            {
                string osaId = conn.ExecuteScalar<string>(sql);
                return string.IsNullOrEmpty(osaId);
            }
        }

        /// <summary>
        /// No matching row, or a null field, counts as not the placeholder.
        /// </summary>
        private bool CompanyAddressNameIsDefault(string vcsConnectionString)
        {
            string sql = "select top(1) AnspName FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                         "Adress.AdreAddrId = Ansprechpartner.AnspAddrId WHERE(Ansprechpartner.AnspContactID = -10) AND(Ansprechpartner.AnspDied = 0)";
            using (var conn = new SqlConnection(vcsConnectionString))
            {
                string osaId = conn.ExecuteScalar<string>(sql);
                // The string Contains check here is ordinal and case-sensitive, so "mustermann" in
                // lower case does not count as the placeholder.
                return osaId?.Contains("Mustermann") == true;
            }
        }

        /// <summary>
        /// Applies the same placeholder rule as the name check to AdreSearchField of the same
        /// joined row.
        /// </summary>
        private bool SearchFieldIsDefault(string vcsConnectionString)
        {
            string sql = "select top(1) AdreSearchField FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                         "Adress.AdreAddrId = Ansprechpartner.AnspAddrId WHERE(Ansprechpartner.AnspContactID = -10) AND(Ansprechpartner.AnspDied = 0)";
            using (var conn = new SqlConnection(vcsConnectionString))
            {
                string osaId = conn.ExecuteScalar<string>(sql);
                return osaId?.Contains("Mustermann") == true;
            }
        }
        /// <summary>
        /// Applies the same placeholder rule to CompPostageAdress. No row or a null value returns
        /// false, so the postage update is skipped.
        /// </summary>
        private bool CompanyPostageAddressIsDefault(string vcsConnectionString)
        {
            string sql = "select top(1) CompPostageAdress FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON " +
                         "Adress.AdreAddrId = Ansprechpartner.AnspAddrId WHERE(Ansprechpartner.AnspContactID = -10) AND(Ansprechpartner.AnspDied = 0)";
            using (var conn = new SqlConnection(vcsConnectionString))
            {
                string osaId = conn.ExecuteScalar<string>(sql);
                return osaId?.Contains("Mustermann") == true;
            }
        }
    }

}
