/*
 * Wraps one OsaSellezoDto in a serializable ICommand; the constructor sets it and it is
 * getter-only, and the delete and reset registration commands share this exact shape.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class DisableRegistrationCommand : ICommand
    {
        [DataMember]
        public OsaSellezoDto OsaSellezoDto { get; }

        public DisableRegistrationCommand(OsaSellezoDto osaSellezoDto)
        {
            OsaSellezoDto = osaSellezoDto;
        }
    }
}
