/*
 * Wraps an AvailableUpdatesInfo from the licensing contracts in a read-only, serializable
 * ICommand.
 */
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddAvailableUpdatesInfoCommand : ICommand
    {
        [DataMember]
        public AvailableUpdatesInfo AvailableUpdatesInfo { get; }

        /// <summary>
        /// The only place the value is assigned, since the property has no setter.
        /// </summary>
        public AddAvailableUpdatesInfoCommand(AvailableUpdatesInfo availableUpdatesInfo) =>
            AvailableUpdatesInfo = availableUpdatesInfo;
    }
}
