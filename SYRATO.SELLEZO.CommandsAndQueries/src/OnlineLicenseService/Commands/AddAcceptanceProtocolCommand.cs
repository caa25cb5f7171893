/*
 * Wraps one AcceptanceProtocol in a data-contract object that implements ICommand.
 */
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddAcceptanceProtocolCommand : ICommand
    {
        /// <summary>
        /// Has a public setter, so the protocol can be replaced after construction; DataMember
        /// includes it when the command is serialized.
        /// </summary>
        [DataMember]
        public AcceptanceProtocol AcceptanceProtocol { get; set; }

        public AddAcceptanceProtocolCommand(AcceptanceProtocol acceptanceProtocol)
        {
            AcceptanceProtocol = acceptanceProtocol;
        }
    }
}
