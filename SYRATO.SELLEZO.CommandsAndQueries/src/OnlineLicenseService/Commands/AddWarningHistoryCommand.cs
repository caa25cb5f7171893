/*
 * Bundles a Warning, a RegistrationDto and an integer warning type into one serialized ICommand.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddWarningHistoryCommand : ICommand
    {
        [DataMember]
        public Warning Warning { get; set; }

        [DataMember]
        public RegistrationDto RegistrationDto { get; set; }

        /// <summary>
        /// Plain int with no range check here; Warning and RegistrationDto have public setters, but
        /// this value can only be set by the constructor.
        /// </summary>
        [DataMember]
        public int WarningType { get; }

        public AddWarningHistoryCommand(Warning warning, RegistrationDto registrationDto, int warningType)
        {
            Warning = warning;
            RegistrationDto = registrationDto;
            WarningType = warningType;
        }
    }
}
