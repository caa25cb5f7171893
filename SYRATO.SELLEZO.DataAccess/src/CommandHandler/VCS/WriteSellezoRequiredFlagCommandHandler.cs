/*
 * Writes the "Sellezo required" flag from the command into the VCS application parameters, as 1.0
 * or 0.0, under application 1 with "SELLEZO" as the changer.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using Dapper;
using System.Data.SqlClient;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.Vb6Foundation.DatabaseFunctions_;
using SYRATO.Vb6Foundation.DataContracts.AppParameters;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.VCS
{
    internal class WriteSellezoRequiredFlagCommandHandler : ICommandHandler<WriteSellezoRequiredFlagCommand>
    {
        /// <summary>
        /// This id is passed to GetDefaultConnectionString to find the VCS server database.
        /// </summary>
        private const int VcsServerApplicationId = 9000;

        private readonly IConnectionInfoService _connectionInfoService;

        public WriteSellezoRequiredFlagCommandHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }

        public void Handle(WriteSellezoRequiredFlagCommand command)
        {
            var vcsConnectionString = _connectionInfoService.GetDefaultConnectionString(VcsServerApplicationId);
            // When no connection string is configured, the flag is silently not written.
            if (string.IsNullOrWhiteSpace(vcsConnectionString))
                return;
            
            var appParameter = new AppParameters();
            // The boolean is stored in the parameter's numeric value: true as 1.0, false as 0.0.
            // The text value is passed as null.
            var parameterValue = 0.0;
            if (command.Required) 
                parameterValue = 1.0;
            appParameter.SaveParameter(new WriteAppParameters(vcsConnectionString,
                1,
                (int)AppParameterKey.Key205SellezoRequired, "SELLEZO", null,
                parameterValue));
        }
    }
}
