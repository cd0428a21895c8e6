// Stand-in for the package TaskScheduler (Windows' Task Scheduler through COM), compiled in its
// place when the build is not on Windows. It keeps each registered task in a file under the
// user's local application data, so tasks outlive a restart. It runs no task.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        AllDays = 127,
    }

    public enum TaskLogonType
    {
        InteractiveToken,
    }

    public class WeeklyTrigger
    {
        public DateTime StartBoundary { get; set; }
        public DaysOfTheWeek DaysOfWeek { get; set; }
        public short WeeksInterval { get; set; }
    }

    public class ExecAction
    {
        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; }
        public string Arguments { get; }
        public string WorkingDirectory { get; }
    }

    public class RegistrationInfo
    {
        public string Description { get; set; }
    }

    public class Principal
    {
        public TaskLogonType LogonType { get; set; }
    }

    public class TaskSettings
    {
        public bool Enabled { get; set; } = true;
    }

    public class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public Principal Principal { get; } = new Principal();
        public TaskSettings Settings { get; } = new TaskSettings();
        public List<WeeklyTrigger> Triggers { get; } = new List<WeeklyTrigger>();
        public List<ExecAction> Actions { get; } = new List<ExecAction>();
    }

    public class TaskService
    {
        public static TaskService Instance { get; } = new TaskService();

        /// <summary>
        /// The root's Path is empty here, and Find builds subfolder paths with no leading
        /// backslash, whereas the library's root folder path is a single backslash.
        /// </summary>
        public TaskFolder RootFolder { get; } = new TaskFolder(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler"), "");

        public TaskDefinition NewTask() => new TaskDefinition();
    }

    public class TaskFolder
    {
        internal readonly string Directory;

        internal TaskFolder(string directory, string path)
        {
            Directory = directory;
            Path = path;
        }

        public string Path { get; }

        public TaskFolderCollection SubFolders => new TaskFolderCollection(this);

        public TaskCollection Tasks => new TaskCollection(this);

        public TaskFolder CreateFolder(string subFolderName)
        {
            var folder = SubFolders.Find(subFolderName);
            System.IO.Directory.CreateDirectory(folder.Directory);
            return folder;
        }

        /// <summary>
        /// As on Windows, a folder that still holds tasks is not deleted.
        /// </summary>
        public void DeleteFolder(string subFolderName)
        {
            System.IO.Directory.Delete(SubFolders[subFolderName].Directory);
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            var task = new Task(this, path, definition);
            task.RegisterChanges();
            return task;
        }

        /// <summary>
        /// A name with no task file is ignored here, because File.Delete does not fail on a missing
        /// file; the library's DeleteTask throws by default.
        /// </summary>
        public void DeleteTask(string name)
        {
            File.Delete(Tasks.FileOf(name));
        }
    }

    public class TaskFolderCollection
    {
        private readonly TaskFolder _parent;

        internal TaskFolderCollection(TaskFolder parent)
        {
            _parent = parent;
        }

        internal TaskFolder Find(string path)
        {
            var parts = path.Split('\\');
            return new TaskFolder(System.IO.Path.Combine(new[] { _parent.Directory }.Concat(parts).ToArray()),
                string.Join("\\", new[] { _parent.Path }.Concat(parts).Where(p => p != "")));
        }

        public bool Exists(string path) => System.IO.Directory.Exists(Find(path).Directory);

        public TaskFolder this[string name]
        {
            get
            {
                var folder = Find(name);
                if (!Exists(name))
                {
                    throw new DirectoryNotFoundException(folder.Path);
                }
                return folder;
            }
        }
    }

    public class TaskCollection : IEnumerable<Task>
    {
        private readonly TaskFolder _folder;

        internal TaskCollection(TaskFolder folder)
        {
            _folder = folder;
        }

        internal string FileOf(string name) => Path.Combine(_folder.Directory, name + ".task");

        public Task this[string name] => Task.Load(_folder, name, FileOf(name));

        public IEnumerator<Task> GetEnumerator() => System.IO.Directory
            .GetFiles(_folder.Directory, "*.task")
            .Select(f => this[Path.GetFileNameWithoutExtension(f)])
            .GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A registered task. Its file holds one "key=value" line for each part of its definition.
    /// </summary>
    public class Task
    {
        private readonly TaskFolder _folder;

        internal Task(TaskFolder folder, string name, TaskDefinition definition)
        {
            _folder = folder;
            Name = name;
            Definition = definition;
        }

        public string Name { get; }

        public TaskDefinition Definition { get; }

        /// <summary>
        /// Read-only here and taken from the definition, whereas the library's Task.Enabled can
        /// also be set to enable or disable a registered task.
        /// </summary>
        public bool Enabled => Definition.Settings.Enabled;

        public void RegisterChanges()
        {
            // Only one trigger and one action can be stored: Single throws when there are none or
            // several, whereas the library registers a task with several triggers or actions.
            var trigger = Definition.Triggers.Single();
            var action = Definition.Actions.Single();
            File.WriteAllLines(_folder.Tasks.FileOf(Name), new[]
            {
                "Folder=" + _folder.Path,
                "Name=" + Name,
                "Description=" + Definition.RegistrationInfo.Description,
                "LogonType=" + Definition.Principal.LogonType,
                "StartBoundary=" + trigger.StartBoundary.ToString("o"),
                "DaysOfWeek=" + (int)trigger.DaysOfWeek,
                "WeeksInterval=" + trigger.WeeksInterval,
                "Path=" + action.Path,
                "Arguments=" + action.Arguments,
                "WorkingDirectory=" + action.WorkingDirectory,
                "Enabled=" + Definition.Settings.Enabled,
            });
        }

        internal static Task Load(TaskFolder folder, string name, string file)
        {
            var values = File.ReadAllLines(file)
                .Select(line => line.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => pair[1]);
            var definition = new TaskDefinition();
            definition.RegistrationInfo.Description = values["Description"];
            definition.Principal.LogonType = (TaskLogonType)Enum.Parse(typeof(TaskLogonType), values["LogonType"]);
            definition.Triggers.Add(new WeeklyTrigger
            {
                StartBoundary = DateTime.Parse(values["StartBoundary"], null, System.Globalization.DateTimeStyles.RoundtripKind),
                DaysOfWeek = (DaysOfTheWeek)short.Parse(values["DaysOfWeek"]),
                WeeksInterval = short.Parse(values["WeeksInterval"]),
            });
            definition.Actions.Add(new ExecAction(values["Path"], values["Arguments"], values["WorkingDirectory"]));
            definition.Settings.Enabled = bool.Parse(values["Enabled"]);
            return new Task(folder, name, definition);
        }
    }
}
