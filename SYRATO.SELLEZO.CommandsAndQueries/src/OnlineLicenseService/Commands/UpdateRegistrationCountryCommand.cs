/*
 * Wraps a RegistrationDto in a data-contract ICommand; the public setter lets callers replace the
 * DTO after the constructor has set it.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateRegistrationCountryCommand : ICommand
    {
        [DataMember]
        public RegistrationDto RegistrationDto { get; set; }

        public UpdateRegistrationCountryCommand(RegistrationDto registrationDto)
        {
            RegistrationDto = registrationDto;
        }
    }
}
