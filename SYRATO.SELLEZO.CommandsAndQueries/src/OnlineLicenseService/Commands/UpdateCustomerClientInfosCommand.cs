/*
 * Holds an UpdateCustomerInfoDto as the single read-only serialized member of an ICommand; the
 * constructor stores it as passed and does nothing else.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateCustomerClientInfosCommand : ICommand
    {
        [DataMember]
        public UpdateCustomerInfoDto UpdateCustomerInfoDto { get; }

        public UpdateCustomerClientInfosCommand(UpdateCustomerInfoDto updateCustomerInfoDto)
        {
            UpdateCustomerInfoDto = updateCustomerInfoDto;
        }
    }
}
