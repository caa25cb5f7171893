/*
 * Wraps a single Warning in a data-contract ICommand; the property is getter-only, unlike the
 * Warning in AddWarningHistoryCommand, which has a public setter.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class MarkWarningAsRunnedCommand : ICommand
    {
        [DataMember] public Warning Warning { get; }

        public MarkWarningAsRunnedCommand(Warning warning)
        {
            Warning = warning;
        }
    }
}
