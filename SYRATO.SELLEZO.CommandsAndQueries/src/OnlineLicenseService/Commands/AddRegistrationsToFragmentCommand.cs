/*
 * Pairs a fragment Guid with a read-only list of RegistrationForReleaseManagement entries in one
 * serializable ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddRegistrationsToFragmentCommand : ICommand
    {

        [DataMember]
        public System.Guid FragmentId { get; }

        /// <summary>
        /// Named Customers, although its items are RegistrationForReleaseManagement objects;
        /// AddCustomersToFragmentCommand is the variant that takes plain integer customer numbers
        /// instead.
        /// </summary>
        [DataMember]
        public IReadOnlyList<RegistrationForReleaseManagement> Customers { get; }

        public AddRegistrationsToFragmentCommand(System.Guid fragmentId, IReadOnlyList<RegistrationForReleaseManagement> customers)
        {
            FragmentId = fragmentId;
            Customers = customers;
        }
    }
}
