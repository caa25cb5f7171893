/*
 * Wraps one ClientWithOsa value in a serializable ICommand; the getter-only property is assigned
 * once, by the constructor.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateClientCommand : ICommand
    {
        [DataMember]
        public ClientWithOsa ClientWithOsa { get; }

        public UpdateClientCommand(ClientWithOsa clientWithOsa)
        {
            ClientWithOsa = clientWithOsa;
        }
    }
}
