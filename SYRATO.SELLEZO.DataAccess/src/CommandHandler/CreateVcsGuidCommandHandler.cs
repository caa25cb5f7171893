/*
 * Writes the command's Guid, as braced text, as a new row of the ApplicationParameters table in a
 * separate database whose connection string comes from the connection info service. A RecordID is
 * reserved through GetNextNumbers before the insert. The row is written with a plain SqlConnection
 * and Dapper rather than through the entity context.
 */
using Dapper;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using SYRATO.Vb6Foundation.DatabaseFunctions_;
using System;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class CreateVcsGuidCommandHandler : ICommandHandler<CreateVcsGuidCommand>
    {
        private readonly IConnectionInfoService _connectionInfoService;

        public CreateVcsGuidCommandHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }
        public void Handle(CreateVcsGuidCommand commmand)
        {
            // The service is cast to the client interface to reach GetDefaultConnectionString; an
            // implementation without that interface makes this cast throw InvalidCastException.
            var connectionString = ((SYRATO.ConnectionInfoServiceShared.OperationContracts.IConnectionInfoServiceClient)_connectionInfoService).GetDefaultConnectionString(9000);

            // Format "B" yields the hyphenated hex digits enclosed in braces, e.g.
            // {3f2504e0-4f89-11d3-9a0c-0305e82c3301}.
            string cpGuid = commmand.Guid.ToString("B");

            // Checked before a number is reserved, so a missing connection fails without consuming
            // a RecordID.
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("Es konnte keine Verbindung zur VCS-Datenbank hergestellt werden. Bitte prüfen Sie, ob Sie eine Verbindung konfiguriert haben und ob diese funktioniert.", nameof(connectionString));
            }

            // Only the Minimum of the returned range is used as the RecordID of the new row.
            var nextId = GetNextNumbers.GetNextNumber(new SYRATO.Vb6Foundation.DataContracts.GetNextNumbers.GetNextNumberParams(connectionString, "ApplicationParameters", "RecordID", null, 1)).Minimum;

            using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
            {

                string query =
                    "Insert into ApplicationParameters(ApPaTextValue, ApPaApplicationID, ApPaParameterID, ApPaNumericValue, ApPaDateValue, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID) " +
                    "Values (@TextValue, 1,141,0,NULL,GETDATE(),'SELLEZO',GETDATE(),'SELLEZO',@RecordId);";

                // The INSERT returns no result, so ExecuteScalar's value is discarded; Dapper
                // opens the still-closed connection itself for the call.
                connection.ExecuteScalar<String>(query, new { TextValue = cpGuid, RecordId = nextId });
            }
        }
    }
}
