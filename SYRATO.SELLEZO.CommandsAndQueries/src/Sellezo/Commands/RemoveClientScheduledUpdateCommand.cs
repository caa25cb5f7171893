using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveClientScheduledUpdateCommand : ICommand
    {
        public string MachineName { get; }

        public Guid UpdateFileId { get; }

        public RemoveClientScheduledUpdateCommand(string machineName, Guid updateFileId)
        {
            MachineName = machineName;
            UpdateFileId = updateFileId;
        }
    }
}
