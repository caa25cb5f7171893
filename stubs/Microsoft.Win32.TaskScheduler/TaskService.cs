// Stand-in for Microsoft.Win32.TaskScheduler (TaskScheduler package; the Windows Task Scheduler), written from the
// SELLEZO ClientService's calls. A registered task is a JSON file (<store>/Tasks/<name>.json, store as in
// EventLogStore). A task with a RegistrationTrigger starts half a second after it is registered: its ExecAction runs as a process
// (under this service's account; the logon account is only recorded) and the events of the log
// "Microsoft-Windows-TaskScheduler/Operational" are written as Windows writes them: 106 registered, 100 task started,
// 200 action started, 201 action completed (ResultCode = exit code) or 203 action failed to start, 102 task
// completed; Stop writes 111 (task terminated) and kills the process (then 201 with its exit code and 102). An expired task (EndBoundary past, plus
// DeleteExpiredTaskAfter) is deleted when the tasks are next read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader.Files;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskRunLevel { LUA, Highest }

    public enum TaskCompatibility { AT, V1, V2, V2_1, V2_2, V2_3, V2_4 }

    public enum TaskCreation { Create = 2, Update = 4, Disable = 8, DontAddPrincipalAce = 16, IgnoreRegistrationTriggers = 32, CreateOrUpdate = 6 }

    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }

    public enum TaskState { Unknown, Disabled, Queued, Ready, Running }

    public class TaskPrincipal
    {
        public TaskRunLevel RunLevel { get; set; }
        public string Account { get; set; }
        public TaskLogonType LogonType { get; set; }
    }

    public class TaskSettings
    {
        public TaskCompatibility Compatibility { get; set; } = TaskCompatibility.V2;
        public TimeSpan DeleteExpiredTaskAfter { get; set; }
    }

    public abstract class Trigger
    {
        public DateTime EndBoundary { get; set; } = DateTime.MaxValue;
    }

    public class RegistrationTrigger : Trigger
    {
    }

    public abstract class Action
    {
    }

    public class ExecAction : Action
    {
        public ExecAction()
        {
        }

        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public class TriggerCollection : List<Trigger>
    {
    }

    public class ActionCollection : List<ExecAction>
    {
        public void Add(Action action) => base.Add((ExecAction)action);
    }

    public class TaskDefinition
    {
        public string Data { get; set; }
        public TaskPrincipal Principal { get; set; } = new TaskPrincipal();
        public TaskSettings Settings { get; set; } = new TaskSettings();
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public TriggerCollection Triggers { get; set; } = new TriggerCollection();
        public ActionCollection Actions { get; set; } = new ActionCollection();
    }

    public class Task
    {
        internal Task(string name, TaskDefinition definition)
        {
            Name = name;
            Definition = definition;
        }

        public string Name { get; }
        public string Path => "\\" + Name;
        public TaskDefinition Definition { get; }
        public TaskState State => TaskService.Running.ContainsKey(Name) ? TaskState.Running : TaskState.Ready;

        public void Stop()
        {
            if (TaskService.Running.TryGetValue(Name, out var process))
            {
                TaskService.WriteEvent(111, ("TaskName", Path));
                process.Kill();
            }
        }
    }

    public class TaskFolder
    {
        internal TaskFolder()
        {
        }

        public string Path => "\\";

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId,
            string password = null, TaskLogonType logonType = TaskLogonType.S4U)
        {
            var name = path.TrimStart('\\');
            if (createType == TaskCreation.Create && TaskService.Exists(name))
            {
                throw new IOException($"Der Task {path} existiert bereits.");
            }

            definition.Principal.Account = userId;
            definition.Principal.LogonType = logonType;
            Directory.CreateDirectory(TaskService.TaskDirectory);
            File.WriteAllText(TaskService.TaskFile(name), JsonConvert.SerializeObject(definition, TaskService.JsonSettings));
            var task = new Task(name, definition);
            TaskService.WriteEvent(106, ("TaskName", task.Path), ("UserContext", userId ?? string.Empty));

            if ((createType & TaskCreation.IgnoreRegistrationTriggers) == 0
                && definition.Triggers.OfType<RegistrationTrigger>().Any(x => x.EndBoundary > DateTime.Now))
            {
                // The scheduler service starts it shortly after the registration, as Windows does.
                System.Threading.Tasks.Task.Delay(TaskService.StartDelay).ContinueWith(_ => TaskService.Run(task));
            }

            return task;
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            name = name.TrimStart('\\');
            if (!TaskService.Exists(name))
            {
                if (exceptionOnNotExists)
                {
                    throw new FileNotFoundException($"Der Task {name} existiert nicht.");
                }

                return;
            }

            File.Delete(TaskService.TaskFile(name));
        }
    }

    public class TaskService : IDisposable
    {
        internal const string LogName = "Microsoft-Windows-TaskScheduler/Operational";
        internal static readonly ConcurrentDictionary<string, Process> Running = new ConcurrentDictionary<string, Process>();
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private static TaskService _instance;

        internal static readonly TimeSpan StartDelay = TimeSpan.FromMilliseconds(500);

        public static TaskService Instance => _instance ??= new TaskService();

        internal static string TaskDirectory => System.IO.Path.Combine(System.IO.Path.GetDirectoryName(EventLogStore.Root)!, "Tasks");

        internal static string TaskFile(string name) => System.IO.Path.Combine(TaskDirectory, Uri.EscapeDataString(name) + ".json");

        internal static bool Exists(string name) => File.Exists(TaskFile(name));

        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask() => new TaskDefinition();

        public Task GetTask(string taskPath)
        {
            var name = taskPath.TrimStart('\\');
            return AllTasks.FirstOrDefault(x => x.Name == name);
        }

        public IEnumerable<Task> AllTasks
        {
            get
            {
                if (!Directory.Exists(TaskDirectory))
                {
                    return Enumerable.Empty<Task>();
                }

                var tasks = Directory.GetFiles(TaskDirectory, "*.json")
                    .Select(x => new Task(Uri.UnescapeDataString(System.IO.Path.GetFileNameWithoutExtension(x)),
                        JsonConvert.DeserializeObject<TaskDefinition>(File.ReadAllText(x), JsonSettings)))
                    .ToList();
                foreach (var expired in tasks.Where(IsExpired).ToList())
                {
                    File.Delete(TaskFile(expired.Name));
                    tasks.Remove(expired);
                }

                return tasks;
            }
        }

        private static bool IsExpired(Task task)
        {
            var end = task.Definition.Triggers.Select(x => x.EndBoundary).DefaultIfEmpty(DateTime.MaxValue).Max();
            return task.Definition.Settings.DeleteExpiredTaskAfter > TimeSpan.Zero && end < DateTime.MaxValue
                && end + task.Definition.Settings.DeleteExpiredTaskAfter < DateTime.Now && !Running.ContainsKey(task.Name);
        }

        internal static void WriteEvent(int eventId, params (string, string)[] data)
        {
            EventLogStore.Write(LogName, "Microsoft-Windows-TaskScheduler", eventId, data);
        }

        internal static void Run(Task task)
        {
            var action = task.Definition.Actions.First();
            var instanceId = Guid.NewGuid().ToString("B");
            WriteEvent(100, ("TaskName", task.Path), ("UserContext", task.Definition.Principal.Account ?? string.Empty), ("InstanceId", instanceId));
            Process process;
            // Exited waits until the start events are written, so the events keep their order.
            var started = new System.Threading.ManualResetEventSlim();
            try
            {
                process = new Process
                {
                    StartInfo = new ProcessStartInfo(action.Path, action.Arguments ?? string.Empty)
                    {
                        UseShellExecute = false,
                        WorkingDirectory = action.WorkingDirectory ?? System.IO.Path.GetDirectoryName(action.Path) ?? string.Empty
                    },
                    EnableRaisingEvents = true
                };
                process.Exited += (s, e) =>
                {
                    started.Wait();
                    Running.TryRemove(task.Name, out _);
                    WriteEvent(201, ("TaskName", task.Path), ("TaskInstanceId", instanceId), ("ActionName", action.Path), ("ResultCode", process.ExitCode.ToString()));
                    WriteEvent(102, ("TaskName", task.Path), ("UserContext", task.Definition.Principal.Account ?? string.Empty), ("InstanceId", instanceId));
                };
                process.Start();
                Running[task.Name] = process;
            }
            catch (Exception ex)
            {
                WriteEvent(203, ("TaskName", task.Path), ("ActionName", action.Path), ("ResultCode", (ex as System.ComponentModel.Win32Exception)?.NativeErrorCode.ToString() ?? "1"));
                return;
            }

            WriteEvent(200, ("TaskName", task.Path), ("ActionName", action.Path), ("TaskInstanceId", instanceId));
            started.Set();
        }

        public void Dispose()
        {
        }
    }
}
