/*
 * Wraps a RegistrationDto in a serializable ICommand; with a private setter, only this class can
 * reassign it, and only the constructor does.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateRegistrationCustomerNumberCommand : ICommand
    {
        [DataMember]
        public RegistrationDto RegistrationDto { get; private set; }

        public UpdateRegistrationCustomerNumberCommand(RegistrationDto registrationDto)
        {
            RegistrationDto = registrationDto;
        }
    }
}
