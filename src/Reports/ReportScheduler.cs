/*
 * Keeps report schedules as Windows Task Scheduler tasks in the folder IBIS\<sbid>, one task per
 * report named after it. Each task fires weekly on the report's days five minutes after its time
 * and runs this process's first command-line argument with the time in ticks, the hour span and
 * sbid. GetCurrentReports rebuilds Report objects by reading those settings back, and creates the
 * folder when missing, which the other methods need because they index it directly.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;

namespace SmartReports.Reports
{
    class ReportScheduler
    {
        private static WeeklyTrigger NewTrigger(TimeSpan time, DaysOfTheWeek days) => new WeeklyTrigger()
        {
            WeeksInterval = 1,
            StartBoundary = DateTime.Today + time + TimeSpan.FromMinutes(5),
            DaysOfWeek = days
        };

        public static void AddReport(Report report, string sbid)
        {
            var definition = TaskService.Instance.NewTask();

            definition.RegistrationInfo.Description = "Contoso SDA automatic report for " + sbid;
            definition.Principal.LogonType = TaskLogonType.InteractiveToken;
            var timer = NewTrigger(report.Time, report.Days);
            definition.Triggers.Add(timer);

            definition.Actions.Add(NewAction(report, sbid));

            var folder = TaskService.Instance.RootFolder.SubFolders["IBIS"].SubFolders[sbid];
            folder.RegisterTaskDefinition(report.Name, definition);
        }

        public static void DeleteReport(Report report, string sbid)
        {
            TaskService.Instance.RootFolder.SubFolders["IBIS"].SubFolders[sbid].DeleteTask(report.Name);
        }

        public static void UpdateTrigger(Report report, string sbid)
        {
            var task = TaskService.Instance.RootFolder.SubFolders["IBIS"].SubFolders[sbid].Tasks[report.Name];

            // Only the first trigger is replaced, the one GetCurrentReports reads; the action is
            // rebuilt too so its time and hours arguments follow the report. Nothing is saved
            // until RegisterChanges.
            task.Definition.Triggers.RemoveAt(0);
            var timer = NewTrigger(report.Time, report.Days);
            task.Definition.Triggers.Add(timer);

            task.Definition.Actions.Clear();
            task.Definition.Actions.Add(NewAction(report, sbid));
            task.RegisterChanges();
        }

        /// <summary>
        /// Arguments are space-separated Time.Ticks, Hours and sbid; example: 06:00 and 8 hours
        /// give "216000000000 8 &lt;sbid&gt;".
        /// </summary>
        private static ExecAction NewAction(Report report, string sbid) => new ExecAction(Environment.GetCommandLineArgs()[0], $"{report.Time.Ticks} {report.Hours} {sbid}", Environment.CurrentDirectory);

        public static void SetEnabled(Report report, string sbid)
        {
            var task = TaskService.Instance.RootFolder.SubFolders["IBIS"].SubFolders[sbid].Tasks[report.Name];
            task.Definition.Settings.Enabled = report.Enabled;
            task.RegisterChanges();
        }

        public static List<Report> GetCurrentReports(string sbid)
        {
            var currentReports = new List<Report>();

            if (!TaskService.Instance.RootFolder.SubFolders.Exists("IBIS\\" + sbid))
            {
                TaskService.Instance.RootFolder.CreateFolder("IBIS\\" + sbid);
                return currentReports;
            }

            foreach (var task in TaskService.Instance.RootFolder.SubFolders["IBIS"].SubFolders[sbid].Tasks)
            {
                // Tasks whose first trigger is not weekly are left out.
                if (task.Definition.Triggers[0] is WeeklyTrigger timer)
                {
                    string hours = "1";

                    if (task.Definition.Actions[0] is ExecAction exec)
                    {
                        var args = exec.Arguments.Split(' ');

                        // Hours is read from an action with exactly three arguments; any other
                        // action keeps the default of 1.
                        if (args.Length == 3)
                            hours = args[1];
                    }

                    currentReports.Add(new Report()
                    {
                        Name = task.Name,
                        Enabled = task.Enabled,
                        // The trigger starts 5 minutes after the window's end.
                        Time = (task.Definition.Triggers[0].StartBoundary - TimeSpan.FromMinutes(5)).TimeOfDay,
                        Days = timer.DaysOfWeek,
                        Hours = int.Parse(hours)
                    });
                }
            }

            return currentReports;
        }
    }
}
