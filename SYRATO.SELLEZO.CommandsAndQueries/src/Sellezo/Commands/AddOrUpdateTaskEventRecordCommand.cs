using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateTaskEventRecordCommand : ICommand
    {
        public TaskEventRecordDto TaskEventRecordDto { get; }

        public AddOrUpdateTaskEventRecordCommand(TaskEventRecordDto taskEventRecordDto)
        {
            TaskEventRecordDto = taskEventRecordDto;
        }
    }
}
