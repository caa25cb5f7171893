/*
 * Holds one UpdatePermission value from the licensing contracts in a serializable ICommand; it is
 * assigned once in the constructor and is read-only afterwards.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdatePermissionForCustomerCommand : ICommand
    {
        [DataMember]
        public UpdatePermission UpdatePermission { get; }

        public AddOrUpdatePermissionForCustomerCommand(UpdatePermission updatePermission)
        {
            UpdatePermission = updatePermission;
        }
    }
}
