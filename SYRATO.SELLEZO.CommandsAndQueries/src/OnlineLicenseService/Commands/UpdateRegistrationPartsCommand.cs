/*
 * Wraps one RegistrationPartsDto in a data-contract ICommand; the property is getter-only, so the
 * constructor is its only assignment.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateRegistrationPartsCommand : ICommand
    {
        [DataMember]
        public RegistrationPartsDto RegistrationPartsDto { get; }

        public UpdateRegistrationPartsCommand(RegistrationPartsDto registrationPartsDto)
        {
            RegistrationPartsDto = registrationPartsDto;
        }
    }
}
