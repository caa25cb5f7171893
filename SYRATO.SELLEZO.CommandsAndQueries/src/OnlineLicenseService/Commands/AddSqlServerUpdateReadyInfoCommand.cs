/*
 * Wraps a SqlUpdateReadyDto in a data-contract ICommand.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddSqlServerUpdateReadyInfoCommand : ICommand
    {
        /// <summary>
        /// Has a public setter, so the DTO set by the constructor can be replaced later.
        /// </summary>
        [DataMember] public SqlUpdateReadyDto SqlUpdateReadyDto { get; set; }


        public AddSqlServerUpdateReadyInfoCommand(SqlUpdateReadyDto sqlUpdateReadyDto)
        {
            SqlUpdateReadyDto = sqlUpdateReadyDto;
        }
    }
}
