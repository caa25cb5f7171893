/*
 * Wraps a CustomerBasicSystemInformationDto in a serializable ICommand;
 * AddOrUpdateCustomerSystemInformationCommand carries CustomerSystemInformationDto under the same
 * property name, CustomerSystemInfo.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdateBasicCustomerSystemInformationCommand : ICommand
    {
        [DataMember]
        public CustomerBasicSystemInformationDto CustomerSystemInfo { get; }

        public AddOrUpdateBasicCustomerSystemInformationCommand(CustomerBasicSystemInformationDto customerSystemInfo)
        {
            CustomerSystemInfo = customerSystemInfo;
        }
    }
}
