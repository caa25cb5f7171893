/*
 * Holds one OsaSellezoDto as a read-only serialized member of an ICommand, matching the delete and
 * disable registration commands in shape.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class ResetRegistrationCommand : ICommand
    {
        [DataMember]
        public OsaSellezoDto OsaSellezoDto { get; }

        public ResetRegistrationCommand(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
