/*
 * Wraps a ClientWithSyratoSoftwareDifferencesDto in a data-contract ICommand that has no other
 * members.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateCustomerClientSoftwareCommand : ICommand
    {
        /// <summary>
        /// Named after its type, so the default serialized member name is
        /// ClientWithSyratoSoftwareDifferencesDto; only the constructor assigns it.
        /// </summary>
        [DataMember]
        public ClientWithSyratoSoftwareDifferencesDto ClientWithSyratoSoftwareDifferencesDto { get; }
        
        public UpdateCustomerClientSoftwareCommand(ClientWithSyratoSoftwareDifferencesDto clientWithSyratoSoftwareDifferencesDto)
        {
            ClientWithSyratoSoftwareDifferencesDto = clientWithSyratoSoftwareDifferencesDto;
        }
    }
}
