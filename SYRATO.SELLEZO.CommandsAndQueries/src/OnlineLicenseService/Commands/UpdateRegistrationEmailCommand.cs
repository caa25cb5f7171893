/*
 * Carries a sequence of RegistrationDto items as the single serialized member of an ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateRegistrationEmailCommand : ICommand
    {
        /// <summary>
        /// Typed as IEnumerable rather than a list, so a lazily evaluated sequence that is passed
        /// in is stored without being evaluated.
        /// </summary>
        [DataMember]
        public IEnumerable<RegistrationDto> RegistrationDtos { get; }

        public UpdateRegistrationEmailCommand(IEnumerable<RegistrationDto> registrationDtos)
        {
            RegistrationDtos = registrationDtos;
        }
    }
}
