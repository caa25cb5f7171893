using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Client
{
    public delegate void TaskEventRecordWrittenEventHandler(object sender, TaskEventRecordWrittenEventArgs args);

    /// <summary>
    /// An event record written by a watched scheduled task, with the file the task installs.
    /// </summary>
    public class TaskEventRecordWrittenEventArgs : EventArgs
    {
        public string Taskname { get; set; }

        public FileInformationDto FileInfo { get; set; }

        public EventRecord EventRecord { get; set; }

        public Exception EventException { get; set; }
    }

    public interface ITaskScheduler
    {
        event TaskEventRecordWrittenEventHandler OnTaskEventRecordWritten;

        void SaveTasksToWatch();

        void CancelTasks();

        bool CreateScheduledTask(TaskSchedulerParams taskSchedulerParams);

        IReadOnlyList<string> GetTasksUsingSellezoAdminAccount();
    }
}
