/*
 * Wraps one OsaSellezoDto in a data-contract ICommand; the disable and reset registration commands
 * carry the same single property, so only the command type differs.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class DeleteRegistrationCommand : ICommand
    {
        [DataMember]
        public OsaSellezoDto OsaSellezoDto { get; }

        public DeleteRegistrationCommand(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
