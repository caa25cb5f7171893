/*
 * Carries a read-only list of CustomerWithAdressGroup items as the single serialized member of an
 * ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateCustomerReleaseLevelsCommand : ICommand
    {
        [DataMember]
        public IReadOnlyList<CustomerWithAdressGroup> CustomerWithAdressGroups { get; }

        /// <summary>
        /// The list is kept as given; an empty or null list is not rejected here.
        /// </summary>
        public UpdateCustomerReleaseLevelsCommand(IReadOnlyList<CustomerWithAdressGroup> customerWithAdressGroups)
        {
            CustomerWithAdressGroups = customerWithAdressGroups;
        }
    }
}
