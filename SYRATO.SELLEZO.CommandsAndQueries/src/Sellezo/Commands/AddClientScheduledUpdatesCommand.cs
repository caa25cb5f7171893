using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddClientScheduledUpdatesCommand : ICommand
    {
        public string MachineName { get; }

        public DateTime? ScheduledUpdateTime { get; }

        public IEnumerable<Guid> UpdateFileIds { get; }

        public AddClientScheduledUpdatesCommand(string machineName, DateTime? scheduledUpdateTime, IEnumerable<Guid> updateFileIds)
        {
            MachineName = machineName;
            ScheduledUpdateTime = scheduledUpdateTime;
            UpdateFileIds = updateFileIds;
        }
    }
}
