using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SmartReports.Tests
{
    public class AnalysisTests : IDisposable
    {
        public void Dispose() => TestDb.CleanUp();

        /// <summary>
        /// Expected times are UTC, so the machine's local times come one hour later: 08:10 in the
        /// log is Utc(7, 10).
        /// </summary>
        static DateTime Utc(int hour, int minute) => new DateTime(2026, 12, 1, hour, minute, 0, DateTimeKind.Utc);

        /// <summary>
        /// Three hours of a machine one hour ahead of UTC, collected through the log-server
        /// stand-in; the Smartbinder's own Analysis summarises them.
        /// </summary>
        [Fact]
        public void CollectedRecordsAreSummarisedHourByHour()
        {
            var folder = TestDb.LogFolder(new[]
            {
                "7.1.2;SB;12-01-2026;08:00:00",
                "29400.0;F;3;4",                                    // 08:10 run starts
                "29700.0;D0;d1;3327;0;2;0;J1;",                     // 08:15 delivered
                "29760.0;D0;d2;524289;16;1;0;J1;B7;B8",             // 08:16 rejected, two reprints
                "30000.0;S;s1;OK;1;1;0;0;0;100",
                "30001.0;S1;s1;100;0;0;0;0;0;50",
                "30300.0;E2;48;1",
                "30301.0;E2;48;2",
                "30302.0;E2;50;1",
                "31200.0;F;5;6",                                    // 08:40 run stops
                "34200.0;F;3;4",                                    // 09:30 run starts
                "34500.0;D0;d3;3327;0;2;0;J2;",                     // new job J2
                "34560.0;D0;d4;3327;0;2;0;J2;",
                "34620.0;D0;d5;3327;1;2;0;J3;",                     // J3, but integrity keeps J2
                "34680.0;D0;d6;3327;0;0;0;J4;",                     // no sheets: not a job's
                "36300.0;D0;d7;3327;0;2;0;J2;",                     // 10:05
                "37200.0;F;4;6",                                    // 10:20 run stops
                "37800.0;E3;0;0",
            });
            // The server is started before ConnectTo. The using block disposes it only after the
            // finally has stopped the binder.
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", "Europe/Berlin"))
            {
                server.Start();
                var binder = new Smartbinder(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
                var store = binder.DataStore;
                try
                {
                    binder.ConnectTo("127.0.0.1", string.Empty);
                    // The assertions wait until both runs have a finish and both jobs exist.
                    TestDb.Eventually(() => store.RunSummaries.All<RunSummary>().Count(r => r.Finish != null), n => n == 2);
                    TestDb.Eventually(() => store.JobSummary.All<JobSummary>().Count(), n => n == 2);
                    // Another pass over the open hour must not change anything.
                    Thread.Sleep(6000);

                    var hours = store.OutputSummary.All<OutputSummary>().OrderBy(h => h.HourFrom).ToList();
                    Assert.Equal(new[] { Utc(7, 0), Utc(8, 0), Utc(9, 0) }, hours.Select(h => h.HourFrom));
                    Assert.Equal((1, 1, 2, 1), (hours[0].BookletsDelivered, hours[0].BookletsRejected, hours[0].SheetsDelivered, hours[0].SheetsRejected));
                    // Hour 8 counts d3 to d6, which is four booklets and 2 + 2 + 2 + 0 = 6 sheets;
                    // d7 at 10:05 local falls in hour 9.
                    Assert.Equal((4, 0, 6), (hours[1].BookletsDelivered, hours[1].BookletsRejected, hours[1].SheetsDelivered));
                    // Running minutes per hour: 08:10 to 08:40 gives 30, 09:30 to 10:00 gives 30,
                    // and 10:00 to 10:20 gives 20.
                    Assert.Equal(new[] { 30.0, 30.0, 20.0 }, hours.Select(h => h.RunningMinutes.TotalMinutes));
                    Assert.Equal(new[] { (72, 2), (80, 1) }, hours[0].Errors.OrderBy(e => e.Error).Select(e => (e.Error, e.Count)));

                    var jobs = store.JobSummary.All<JobSummary>().OrderBy(j => j.Start).ToList();
                    Assert.Equal(new[] { "J1", "J2" }, jobs.Select(j => j.JobID));
                    Assert.Equal((1, 1, 2, 1, Utc(7, 15), Utc(7, 16)), (jobs[0].BookletsDelivered, jobs[0].BookletsRejected, jobs[0].SheetsDelivered, jobs[0].SheetsRejected, jobs[0].Start, jobs[0].Finish));
                    // J2 counts d3, d4, d5 and d7, which is 4 booklets of 2 sheets each, from
                    // 09:35 to 10:05 local; d6, with no sheets, is left out.
                    Assert.Equal((4, 8, Utc(8, 35), Utc(9, 5)), (jobs[1].BookletsDelivered, jobs[1].SheetsDelivered, jobs[1].Start, jobs[1].Finish));

                    var reprints = store.ReprintList.All<Reprint>().OrderBy(r => r.BookletId).ToList();
                    // Each booklet id after d2's job id becomes one reprint, carrying d2's id and
                    // its flags field, 16.
                    Assert.Equal(new[] { ("B7", "J1", "d2", 16), ("B8", "J1", "d2", 16) }, reprints.Select(r => (r.BookletId, r.JobId, r.IBISID, r.IntegrityFlags)));

                    var runs = store.RunSummaries.All<RunSummary>().OrderBy(r => r.Start).ToList();
                    Assert.Equal((Utc(7, 10), (DateTime?)Utc(7, 40), (double?)1800, 72, 1, 2), (runs[0].Start, runs[0].Finish, runs[0].Duration, runs[0].Error, runs[0].Sheets, runs[0].Books));
                    // The second run lasts from 09:30 to 10:20 local, which is 50 minutes, so 3000
                    // seconds.
                    Assert.Equal((Utc(8, 30), (DateTime?)Utc(9, 20), (double?)3000, -1, 0, 5), (runs[1].Start, runs[1].Finish, runs[1].Duration, runs[1].Error, runs[1].Sheets, runs[1].Books));
                }
                finally
                {
                    TestDb.Stop(binder);
                }
            }
        }

        static readonly DateTime Ten = Utc(10, 0);

        /// <summary>
        /// Records stored out of time order: the period moves on to the earliest later record, so
        /// only hours with no records are skipped.
        /// </summary>
        [Fact]
        public void PeriodSkipsOnlyHoursWithNoRecords()
        {
            // The store is filled directly, with no log server. Each add is waited on, so all the
            // records exist before the analysis runs.
            var store = new SmartDataStore(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
            store.Information.AddAsync(new SmartBinderInfo { CurrentAnalysisPeriodStartsAt = Ten }).Wait();
            store.ProcessedLogfiles.AddAsync(new LogFileRecord { LastRecord = Utc(14, 30) }).Wait();
            // Records go in at 10, 14 and 11 o'clock, so insertion order differs from time order;
            // hours 12 and 13 have no records.
            store.LogRecords.AddAsync(new[] { 10, 14, 11 }.Select(h => (DatabaseRecord)new DeliveryRecord { Time = Utc(h, 10), Status = 3327, Sheets = 2 }).ToList()).Wait();

            new Analysis(store).AnalyseByPeriodAsync(CancellationToken.None).Wait();
            Assert.Equal(new[] { Ten, Utc(11, 0), Utc(14, 0) }, store.OutputSummary.All<OutputSummary>().OrderBy(h => h.HourFrom).Select(h => h.HourFrom));
        }

        [Fact]
        public void RunTimeFromChangesOrFromTheStateCarriedIn()
        {
            var store = new SmartDataStore(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
            var analysis = new Analysis(store);

            var runs = new List<RunRecord>
            {
                new RunRecord { Time = Ten.AddMinutes(20), Run = 0 },
                new RunRecord { Time = Ten.AddMinutes(30), Run = 1 },
            };
            // Invoke writes out parameters back into the argument array, so args[3] receives the
            // state; it is expected to be true, matching the last record's Run = 1.
            var args = new object[] { Ten, Ten.AddHours(2), runs, null };
            var minutes = (TimeSpan)typeof(Analysis).GetMethod("RunTimeThisPeriod", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analysis, args);
            Assert.Equal((50.0, true), (minutes.TotalMinutes, (bool)args[3]));

            // No changes in the hour: running all of it, or up to the newest record.
            var noRecords = new List<DatabaseRecord>().AsQueryable();
            var runsForPeriod = typeof(Analysis).GetMethod("AnalyseRunsForPeriodAsync", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(((Task<bool>)runsForPeriod.Invoke(analysis, new object[] { noRecords, Ten, Ten.AddHours(2), true })).Result);
            Assert.False(((Task<bool>)runsForPeriod.Invoke(analysis, new object[] { noRecords, Ten.AddHours(1), Ten.AddHours(1).AddMinutes(25), true })).Result);
            Assert.False(((Task<bool>)runsForPeriod.Invoke(analysis, new object[] { noRecords, Ten.AddHours(2), Ten.AddHours(4), false })).Result);
            var hours = store.OutputSummary.All<OutputSummary>().OrderBy(h => h.HourFrom).ToList();
            // The three calls leave two hour summaries: one of 60 minutes, and one of 25 minutes
            // for the window from 11:00 to 11:25.
            Assert.Equal(new[] { 60.0, 25.0 }, hours.Select(h => h.RunningMinutes.TotalMinutes));
        }
    }
}
