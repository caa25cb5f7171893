/*
 * Writes one TaskEventRecord built from the DTO's Id, MachineName, TaskName, TimeStamp and Xml. It
 * always adds a new entity and never looks up an existing one. The record is saved straight away.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateTaskEventRecordCommandHandler : ICommandHandler<AddOrUpdateTaskEventRecordCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateTaskEventRecordCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateTaskEventRecordCommand commmand)
	{
		var taskEventRecordDto = commmand.TaskEventRecordDto;
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			sellezoContext.TaskEventRecords.Add(new TaskEventRecord
			{
				Id = taskEventRecordDto.Id,
				MachineName = taskEventRecordDto.MachineName,
				TaskName = taskEventRecordDto.TaskName,
				TimeStamp = taskEventRecordDto.TimeStamp,
				Xml = taskEventRecordDto.Xml
			});
			sellezoContext.SaveChanges();
		}
	}
}
