/*
 * Pairs a fragment Guid with a read-only list of integer customer numbers in one serializable
 * ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddCustomersToFragmentCommand : ICommand
    {

        [DataMember]
        public System.Guid FragmentId { get; }

        /// <summary>
        /// Exposed as IReadOnlyList, so the command gives no way to add or remove numbers; the list
        /// passed in is kept as it is.
        /// </summary>
        [DataMember]
        public IReadOnlyList<int> CustomerNumbers { get; }

        public AddCustomersToFragmentCommand(System.Guid fragmentId, IReadOnlyList<int> customerNumbers)
        {
            FragmentId = fragmentId;
            CustomerNumbers = customerNumbers;
        }
    }
}
