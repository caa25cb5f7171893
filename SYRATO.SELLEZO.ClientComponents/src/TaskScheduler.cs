/*
 * Creates Windows scheduled tasks that run an installer or update executable under given
 * credentials, and watches the Task Scheduler operational event log for each of them. The names of
 * the watched tasks are kept in TasksToWatch, which is restored from the file repository on a
 * background task at construction and written back by SaveTasksToWatch. Each watcher forwards its
 * task's event records through OnTaskEventRecordWritten, adding the file information stored as
 * JSON in the task's Data field. On certain event ids the watcher drops the name, disposes itself
 * and deletes the task. CancelTasks only stops tasks and leaves that cleanup to the watchers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Logging;
using Cassia;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Shared;
using SYRATO.SELLEZO.SharedContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.Extensions;
using SYRATO.SELLEZO.SharedContracts_.Extensions;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;

namespace SYRATO.SELLEZO.ClientComponents_
{
    public class TaskScheduler : ITaskScheduler
    {
        private readonly IFileRepository _fileRepository;
        private readonly ISoftwareBuilder _softwareBuilder;
        private readonly ILog _log;

        public event TaskEventRecordWrittenEventHandler OnTaskEventRecordWritten;
        /// <summary>
        /// Shared by the background load, task creation, CancelTasks and the watcher handlers;
        /// LoadTasksToWatch replaces the whole list with the loaded one.
        /// </summary>
        internal List<string> TasksToWatch = new List<string>();

        public TaskScheduler(IFileRepository fileRepository, ISoftwareBuilder softwareBuilder)
        {
            _fileRepository = fileRepository;
            _softwareBuilder = softwareBuilder;
            _log = LogManager.GetLogger<TaskScheduler>();

            // Runs on the thread pool, so the constructor returns before the saved names are
            // restored and their watchers attached.
            Task.Run(LoadTasksToWatch);
        }

       
        private void LoadTasksToWatch()
        {
            try
            {
                _log.Trace(m => m("Zu überwachende Tasks werden geladen."));
                var sellezoData = _fileRepository.Load<SellezoClientData>();
                TasksToWatch = sellezoData.TasksToWatch;
                _log.Trace(m => m("{0} Tasküberwachungen wiederhergestellt.", TasksToWatch.Count));

                // Iterates a copy because names of vanished tasks are removed from the list inside
                // the loop.
                var tasks = TasksToWatch.ToArray();

                foreach (var task in tasks)
                {

                    // A stale name is dropped only in memory; the repository keeps it until
                    // SaveTasksToWatch runs.
                    if (!TaskExists(task))
                    {
                        TasksToWatch.Remove(task);
                        continue;
                    }

                    // Re-attaches a watcher so events and cleanup for a restored task still happen
                    // after a restart.
                    CreateEventLogWatcher(task);
                }
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Persists the current list as the only value set on a new SellezoClientData; failures are
        /// logged and not passed to the caller.
        /// </summary>
        public void SaveTasksToWatch()
        {
            try
            {
                _log.Trace(m => m("SMCdata wird gespeichert."));
                var sellezoData = new SellezoClientData
                {
                    TasksToWatch = TasksToWatch
                };
                _fileRepository.Save(sellezoData);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Beendet alle registrierten, laufenden Installationstasks.
        /// </summary>
        public void CancelTasks()
        {
            try
            {
                if(!TasksToWatch.Any()) return;

                // The event handler may remove names from TasksToWatch while stopping, so the
                // loop runs over a copy. Cleanup happens through the event handler.
                foreach (var taskname in TasksToWatch.ToArray())
                {
                    var task = TaskService.Instance.GetTask(taskname);
                    if (task == null)
                    {
                        _log.Trace(m=>m("Taskinstanz '{0}' konnte nicht abgerufen werden.", taskname));
                        continue;
                    }

                    _log.Trace(m => m("Task '{0}' wird gestoppt...", taskname));
                    task.Stop();
                    _log.Trace(m => m("Task '{0}' erfolgreich gestoppt.", taskname));

             
                }
               
            }
            catch (Exception e)
            {
                _log.Error(m=>m(e.Message), e);
                // Unlike the other methods this rethrows, so one failing stop also skips the
                // remaining tasks.
                throw;
            }


        }
        /// <summary>
        /// Erstellt für jeden Installationstask einen Scheduled Task. Anschließend wird das EventLog überwacht.
        /// </summary>
        public bool CreateScheduledTask(TaskSchedulerParams taskSchedulerParams)
        {
           
            string taskName;
            try
            {
                // For example, if FileInfo names product "X" and GetSyratoSoftware returns an item
                // named "X", the prefix is "SYRATO_Update_"; with no match it is
                // "SYRATO_Install_".
                var prefix = CheckIfUpdate(taskSchedulerParams.FileInfo) ? "SYRATO_Update_" : "SYRATO_Install_";

                // The appended GUID makes each name unique, so installing the same file twice
                // registers two separate tasks.
                taskName = prefix+taskSchedulerParams.FileInfo.FileName + " " + Guid.NewGuid();


                using TaskService ts = new TaskService();
                TaskDefinition td = ts.NewTask();
                // The serialized FileInfo is read back in ForwardEventRecord, so subscribers
                // receive it even for tasks restored after a restart.
                td.Data = JsonConvert.SerializeObject(taskSchedulerParams.FileInfo);


                td.Principal.RunLevel = TaskRunLevel.Highest;
                td.Settings.Compatibility = TaskCompatibility.V2_3;
                // Together with the trigger's end boundary two days ahead, an expired task is
                // deleted by Task Scheduler itself five days later if the watcher never removes
                // it.
                td.Settings.DeleteExpiredTaskAfter = TimeSpan.FromDays(5);
                // A registration trigger fires when the task is registered, so registering the
                // definition also starts the installer.
                RegistrationTrigger trigger2 = new RegistrationTrigger { EndBoundary = DateTime.Today.AddDays(2) };
                td.Triggers.Add(trigger2);

                ExecAction action = new ExecAction(taskSchedulerParams.FilePath, taskSchedulerParams.FileInfo.Parameters);
                td.Actions.Add(action);

                // Register the task in the root folder
                ts.RootFolder.RegisterTaskDefinition(taskName, td, TaskCreation.CreateOrUpdate,
                    taskSchedulerParams.User, taskSchedulerParams.Password, TaskLogonType.Password);

                // Added only after registration succeeded; the list is not saved here.
                TasksToWatch.Add(taskName);

                _log.Trace(m => m("Installationstask {0} gestartet. Parameter: {1}, {2}, {3}", taskName,
                    taskSchedulerParams.FileInfo.FileName, taskSchedulerParams.FilePath,
                    taskSchedulerParams.FileInfo.Parameters));

                CreateEventLogWatcher(taskName);
            }
            catch (Exception e)
            {
                _log.Error(m=>m(e.Message), e);
                return false;
            }

            return true;
        }

        internal bool CheckIfUpdate(FileInformationDto fileInfo)
        {
            // A file counts as an update when any product it names matches the name of an item
            // from GetSyratoSoftware.
            return _softwareBuilder.GetSyratoSoftware().Any(x => fileInfo.SyratoProducts.Contains(x.Name));
        }

        private void CreateEventLogWatcher(string taskName)
        {
            try
            {
                _log.Trace(m => m("EventLogWatcher für {0} wird gestartet.", taskName));

                // Enabling the operational log and saving it is repeated for every watcher;
                // without it no records are written for the query to match.
                EventLogConfiguration cfg = new EventLogConfiguration("Microsoft-Windows-TaskScheduler/Operational")
                {
                    IsEnabled = true
                };

                cfg.SaveChanges();

                _log.Trace(m => m("EventLog wurde für den TaskScheduler erfolgreich aktiviert."));

                // Tasks are registered in the root folder, so the TaskName data carries a leading
                // backslash; a task named "A" matches '\A'.
                string xmlQuery = "*[EventData[Data[@Name='TaskName']='\\" + taskName + "']]";


                var watcher = new EventLogWatcher(
                    new EventLogQuery("Microsoft-Windows-TaskScheduler/Operational",
                        PathType.LogName, xmlQuery));

                watcher.Enabled = true;

                // The handler captures taskName; CleanupTask reaches the watcher only through the
                // sender argument.
                watcher.EventRecordWritten += (sender, e) =>
                {
                    // Forwarding comes before cleanup so the task and its Data still exist when
                    // ForwardEventRecord reads them.
                    ForwardEventRecord(taskName, e);

                    // Records with any other id are only forwarded and keep the watcher running.
                    if (new[] {102, 201, 202, 203}.Contains(e.EventRecord.Id))
                        CleanupTask(taskName, sender);
                };
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        private bool TaskExists(string taskName)
        {
            _log.Trace(m => m("Taskinstanz '{0}' wird abgerufen.", taskName));
            var task = TaskService.Instance.GetTask(taskName);
            if (task != null) return true;

            _log.Trace(m => m("Taskinstanz '{0}' konnte nicht abgerufen werden.", taskName));
            return false;
           
        }

        private void ForwardEventRecord(string taskName, EventRecordWrittenEventArgs e)
        {
            try
            {
                _log.Trace(m => m("{0}-Task Event wird weitergeleitet.", taskName));
                // If the task is already gone, reading its Definition throws, the error is logged
                // and no event is raised.
                var task = TaskService.Instance.GetTask(taskName);

                var eventArgs = new TaskEventRecordWrittenEventArgs
                {
                    Taskname = taskName,
                    FileInfo = JsonConvert.DeserializeObject<FileInformationDto>(task.Definition.Data),
                    EventRecord = e.EventRecord,
                    EventException = e.EventException
                };

                // Raised on the watcher's callback thread, not on the thread that created the
                // task.
                OnTaskEventRecordWritten?.Invoke(this, eventArgs);
            }
            catch (Exception exception)
            {
                _log.Error(m=>m(exception.Message), exception);
            }
        }

        private void CleanupTask(string taskName, object sender)
        {
            try
            {
                _log.Trace(m=>m("{0}-Task wird gelöscht.", taskName));

                // The name is removed from memory only; the saved list changes at the next
                // SaveTasksToWatch.
                TasksToWatch.Remove(taskName);
                ((EventLogWatcher) sender).Dispose();
                TaskService.Instance.RootFolder.DeleteTask(taskName, true);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IReadOnlyList<string> GetTasksUsingSellezoAdminAccount()
        {
            // Returns the names of all tasks whose principal account contains "KSRSMC" in any
            // case, excluding the install and update tasks created here; a null account yields
            // null, which fails the == true test.
            return TaskService.Instance.AllTasks.Where(x => x.Definition.Principal.Account?.Contains("KSRSMC", StringComparison.CurrentCultureIgnoreCase) == true && !x.Name.StartsWith("SYRATO_Update_") && !x.Name.StartsWith("SYRATO_Install_")).Select(x =>
            {
                // Each matching name is logged once while the array is built.
                _log.Trace(m=>m("Aufgabe: {0} ist auf den KSRSMC User eingerichtet.", x.Name));
                return x.Name;
            }).ToArray();
        }
    }
}
