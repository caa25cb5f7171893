/*
 * Wraps a RegistrationDto in a data-contract ICommand; the private setter keeps reassignment
 * inside the class, and the constructor is the only place that sets it.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddRegistrationCommand : ICommand
    {
        [DataMember]
        public RegistrationDto RegistrationDto { get; private set; }

        public AddRegistrationCommand(RegistrationDto registrationDto)
        {
            RegistrationDto = registrationDto;
        }
    }
}
