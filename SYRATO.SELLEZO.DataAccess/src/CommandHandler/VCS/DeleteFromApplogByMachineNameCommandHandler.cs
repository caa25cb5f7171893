/*
 * Deletes every AppLog row whose ApLComputerName equals the machine name in the command. The
 * target database is resolved through the connection info service for the fixed application id.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using System.Data.SqlClient;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.VCS
{
    internal class DeleteFromApplogByMachineNameCommandHandler : ICommandHandler<DeleteFromApplogByMachineNameCommand>
    {
        /// <summary>
        /// This id is passed to GetDefaultConnectionString to pick the VCS server database.
        /// </summary>
        private const int VcsServerApplicationId = 9000;

        private readonly IConnectionInfoService _connectionInfoService;

        public DeleteFromApplogByMachineNameCommandHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }

        public void Handle(DeleteFromApplogByMachineNameCommand command)
        {
            using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(VcsServerApplicationId)))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM [dbo].[AppLog] WHERE [ApLComputerName] = @machineName";
                    // A null machine name becomes an empty string, so only rows with an empty name
                    // are deleted. SQL "=" never matches NULL, so rows with a NULL name are kept.
                    cmd.Parameters.AddWithValue("@machineName", command.MachineName ?? string.Empty);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
