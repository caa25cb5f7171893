/*
 * Wraps a CustomerSystemConfigurationDto in a data-contract ICommand; the property has only a
 * getter, so the constructor is its sole assignment.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddCustomerSystemConfigurationCommand : ICommand
    {

        /// <summary>
        /// Named after its type, so by default serialized data uses the member name
        /// CustomerSystemConfigurationDto.
        /// </summary>
        [DataMember]
        public CustomerSystemConfigurationDto CustomerSystemConfigurationDto { get; }

        public AddCustomerSystemConfigurationCommand(CustomerSystemConfigurationDto customerSystemConfigurationDto)
        {
            CustomerSystemConfigurationDto = customerSystemConfigurationDto;
        }
    }
}
