/*
 * Tests the report files and schedules. A Smartbinder's job task writes a job's report once a
 * later job replaces it. ReportScheduler adds, lists, changes, disables and deletes scheduled
 * reports for a serial. Form1 writes timed output and error reports when it receives
 * WM_CREATEREPORT. Binder and Seed prepare stored settings and data, with times relative to today
 * so they fall in the window that the message asks for.
 */
using Microsoft.Win32.TaskScheduler;
using MongoDB.Driver;
using SmartReports.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SmartReports.Tests
{
    public class ReportFileTests : IDisposable
    {
        public void Dispose() => TestDb.CleanUp();

        /// <summary>
        /// A Smartbinder whose report settings are stored, with the given report folders.
        /// </summary>
        static Smartbinder Binder(string serial, string jobs, bool jobsEnabled, string timed)
        {
            // The binder's default report settings document is awaited before it is updated. The
            // second wait ends once the update is stored.
            var binder = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            TestDb.Eventually(() => binder.DataStore.ReportSettings.All<ReportInfo>().Count(), n => n == 1);
            binder.UpdateReportSettings(jobs, jobsEnabled, timed);
            TestDb.Eventually(() => binder.DataStore.ReportSettings.All<ReportInfo>().Single().TimedReportsLocation, l => l == timed);
            return binder;
        }

        /// <summary>
        /// The hours are local to this machine and converted to UTC. For example, Hour(-2) is 22:00
        /// yesterday.
        /// </summary>
        static DateTime Hour(int hoursFromToday) => DateTime.Today.AddHours(hoursFromToday).ToUniversalTime();

        /// <summary>
        /// Hours 22:00 yesterday to 05:00 today, and jobs and errors in them.
        /// </summary>
        static void Seed(SmartDataStore store)
        {
            // Hours -3 (21:00) and 6 (06:00), each with 99 booklets, lie outside the 22:00 to
            // 06:00 window that the message requests. Their absence from the files shows that both
            // window ends are applied.
            store.OutputSummary.AddAsync(new List<OutputSummary>
            {
                new OutputSummary { HourFrom = Hour(-3), BookletsDelivered = 99 },
                new OutputSummary { HourFrom = Hour(-2), BookletsDelivered = 10, BookletsRejected = 1, SheetsDelivered = 20, SheetsRejected = 2, RunningMinutes = TimeSpan.FromMinutes(30),
                    Errors = new List<OutputSummary.ErrorInstance> { new OutputSummary.ErrorInstance { Error = 72, Count = 2 }, new OutputSummary.ErrorInstance { Error = 227, Count = 1 } } },
                new OutputSummary { HourFrom = Hour(5), BookletsDelivered = 5 },
                new OutputSummary { HourFrom = Hour(6), BookletsDelivered = 99 },
            }).Wait();
            store.JobSummary.AddAsync(new List<JobSummary>
            {
                new JobSummary { JobID = "J1", Start = Hour(-2), Finish = Hour(-2).AddMinutes(20) },
                new JobSummary { JobID = "J2", Start = Hour(-2).AddMinutes(25), Finish = Hour(-2).AddMinutes(40) },
                new JobSummary { JobID = "J3", Start = Hour(6), Finish = Hour(6).AddMinutes(5) },
            }).Wait();
            // The two code-72 errors fall inside J1's 20 minutes and the 227 error inside J2's
            // span, so each job gets its own error counts.
            store.LogRecords.AddAsync(new List<DatabaseRecord>
            {
                new ErrorRecord { Time = Hour(-2).AddMinutes(5), Major = 72 },
                new ErrorRecord { Time = Hour(-2).AddMinutes(6), Major = 72 },
                new ErrorRecord { Time = Hour(-2).AddMinutes(30), Major = 227 },
            }).Wait();
        }

        [Fact]
        public void SupersededJobGetsItsReportWithTheStoredFigures()
        {
            var jobs = TestDb.NewFolder();
            var binder = Binder(TestDb.NewSerial(), jobs, true, TestDb.NewFolder());
            try
            {
                var store = binder.DataStore;
                // jobTask is private, so it is read by reflection to check later whether the task
                // still runs or has faulted.
                var task = (System.Threading.Tasks.Task)typeof(Smartbinder).GetField("jobTask", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(binder);
                var first = new JobSummary { JobID = "J1", Start = Hour(1), Finish = Hour(1).AddMinutes(10), BookletsDelivered = 1 };
                store.JobSummary.AddAsync(first).Wait();
                // The wait lets the job task see J1 before J1 is changed. The report must still
                // carry the stored figures at the time J2 replaces it, 7 and 14, not the first 1.
                Thread.Sleep(2500);
                first.BookletsDelivered = 7;
                first.SheetsDelivered = 14;
                store.JobSummary.FindOneAndReplaceAsync<JobSummary>(j => j.Id == first.Id, first).Wait();
                store.JobSummary.AddAsync(new JobSummary { JobID = "J2", Start = Hour(2), Finish = Hour(2).AddMinutes(10) }).Wait();

                var file = Path.Combine(jobs, "Job_J1.csv");
                TestDb.Eventually(() => File.Exists(file), e => e);
                // Once the file exists, this short pause lets its writing finish before it is
                // read.
                Thread.Sleep(200);
                // Row 1 is the first line after the header: start, finish, booklets delivered and
                // rejected, then sheets delivered and rejected.
                Assert.Equal($"{first.Start}, {first.Finish}, 7, 0, 14, 0", File.ReadAllLines(file)[1]);
                // J2 gets no report, because no later job has replaced it.
                Assert.False(File.Exists(Path.Combine(jobs, "Job_J2.csv")));
                Assert.False(task.IsCompleted);

                // A report that cannot be written ends the job task, not the program.
                Directory.CreateDirectory(Path.Combine(jobs, "Job_J2.csv"));
                store.JobSummary.AddAsync(new JobSummary { JobID = "J3", Start = Hour(3), Finish = Hour(3).AddMinutes(10) }).Wait();
                TestDb.Eventually(() => task.IsFaulted, f => f);
            }
            finally
            {
                binder.StopJobTask();
                binder.Shutdown();
                // The job task ends after its next poll, a second later.
                Thread.Sleep(2000);
            }
        }

        [Fact]
        public void ScheduledReportIsAddedListedChangedSwitchedOffAndDeleted()
        {
            var serial = TestDb.NewSerial();
            // A fresh serial has no scheduled reports, so Empty here shows that listing is
            // filtered by serial.
            Assert.Empty(ReportScheduler.GetCurrentReports(serial));
            var report = new Report { Name = "Morning", Enabled = true, Time = new TimeSpan(6, 0, 0), Days = DaysOfTheWeek.Monday | DaysOfTheWeek.Friday, Hours = 8 };

            ReportScheduler.AddReport(report, serial);
            var listed = ReportScheduler.GetCurrentReports(serial).Single();
            Assert.Equal(("Morning", true, report.Time, report.Days, 8), (listed.Name, listed.Enabled, listed.Time, listed.Days, listed.Hours));

            report.Time = new TimeSpan(23, 58, 0);
            report.Days = DaysOfTheWeek.Sunday;
            report.Hours = 12;
            ReportScheduler.UpdateTrigger(report, serial);
            listed = ReportScheduler.GetCurrentReports(serial).Single();
            Assert.Equal((report.Time, DaysOfTheWeek.Sunday, 12), (listed.Time, listed.Days, listed.Hours));

            report.Enabled = false;
            ReportScheduler.SetEnabled(report, serial);
            Assert.False(ReportScheduler.GetCurrentReports(serial).Single().Enabled);

            ReportScheduler.DeleteReport(report, serial);
            Assert.Empty(ReportScheduler.GetCurrentReports(serial));
        }

        class MainWindow : Form1
        {
            /// <summary>
            /// Exposes the form's protected WndProc so the test can deliver a message without a
            /// window handle.
            /// </summary>
            public void Send(Message m) => WndProc(ref m);
        }

        [Fact]
        public void MainWindowWritesTheReportsAMessageAsksFor()
        {
            var existing = TestDb.Client.ListDatabaseNames().ToList();
            // The message carries the machine number as an integer, so the serial must be "SB"
            // followed by a number. The first of 100 to 199 not yet used as a database name is
            // chosen.
            var number = Enumerable.Range(100, 100).First(n => !existing.Contains("SB" + n));
            var serial = "SB" + number;
            TestDb.Databases.Add(serial);
            var timed = TestDb.NewFolder();
            // Job reports are disabled, so only the timed folder gets files.
            var binder = Binder(serial, TestDb.NewFolder(), false, timed);
            // The binder is shut down before seeding, so only the seeded data is reported.
            binder.Shutdown();
            Seed(binder.DataStore);

            // File names carry the window's end, 06:00 today, to the minute.
            var end = DateTime.Today.AddHours(6).ToString("yyyyMMddHHmm");
            using (var form = new MainWindow())
            {
                // wParam is the report's end time of day in ticks (6 h). lParam packs the machine
                // number into the high 32 bits and the report's length in hours, 8, into the low
                // bits. For example, number 100 gives (100 << 32) | 8.
                form.Send(Message.Create(IntPtr.Zero, NativeMethods.WM_CREATEREPORT, new IntPtr(TimeSpan.FromHours(6).Ticks), new IntPtr(((long)number << 32) | 8)));
                TestDb.Eventually(() => Directory.Exists(timed) ? Directory.GetFiles(timed).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0],
                    files => files.SequenceEqual(new[] { $"Errors_{end}.csv", $"Output_{end}.csv" }));
            }
            var output = File.ReadAllLines(Path.Combine(timed, $"Output_{end}.csv"));
            // Jobs in an hour are joined with '|'. Errors show their code in hex with a name and
            // count, so 72 shows as 48 and 227 as E3. Hour 5 has neither.
            Assert.Equal(new[]
            {
                "Hour, Running Minutes, Booklets Delivered, Booklets Rejected, Sheets Delivered, Sheets Rejected, Jobs, Errors",
                $"{Hour(-2)}, {30:N2}, 10, 1, 20, 2,J1|J2, 48 Vacuum Pump Overload (2)|E3 Cannot Read Pack Numbers (1)",
                $"{Hour(5)}, {0:N2}, 5, 0, 0, 0,, ",
            }, output);

            // The errors file has a header row and one row per job. Splitting on ',' keeps the
            // space after each comma in the header names.
            var errors = TestDb.Eventually(() => File.ReadAllLines(Path.Combine(timed, $"Errors_{end}.csv")), l => l.Length == 3).Select(l => l.Split(',')).ToList();
            Assert.Equal(new[] { "Job", " 48 Vacuum Pump Overload" }, errors[0].Take(2));
            Assert.Equal(" E3 Cannot Read Pack Numbers", errors[0].Last());
            Assert.Equal(new[] { "J1", "2" }, errors[1].Take(2));
            Assert.Equal(new[] { "J2", "" }, errors[2].Take(2));
            Assert.Equal("1", errors[2].Last());
            // J1 has a count only in its code-72 column, and J2 only in the last column, which is
            // its code-227 column.
            Assert.Equal(1, errors[1].Skip(1).Count(c => c != ""));
        }
    }
}
