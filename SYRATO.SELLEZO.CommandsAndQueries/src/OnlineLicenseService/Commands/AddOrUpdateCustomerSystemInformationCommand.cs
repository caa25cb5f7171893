/*
 * Wraps a CustomerSystemInformationDto in a data-contract ICommand; the basic-information command
 * uses the same property name, CustomerSystemInfo, so only the DTO type and the command type tell
 * the two apart.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdateCustomerSystemInformationCommand : ICommand
    {
        [DataMember]
        public CustomerSystemInformationDto CustomerSystemInfo { get; }

        public AddOrUpdateCustomerSystemInformationCommand(CustomerSystemInformationDto customerSystemInfo)
        {
            CustomerSystemInfo = customerSystemInfo;
        }
    }
}
