using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    /// <summary>
    /// Carries a set of differing SELLEZO ids to its handler. The value is stored unchecked.
    /// </summary>
    [DataContract]
    public class AddDifferingSellezoIdsCommand : ICommand
    {
        [DataMember]
        public DifferingSellezoIds DifferingSellezoIds { get; }

        public AddDifferingSellezoIdsCommand(DifferingSellezoIds differingSellezoIds)
        {
            DifferingSellezoIds = differingSellezoIds;
        }
    }
}
