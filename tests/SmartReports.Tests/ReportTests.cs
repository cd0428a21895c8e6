/*
 * Tests the five report classes on a store whose information gives Europe/Berlin, which is UTC+1
 * at these times. GetData returns a table for a UTC range with the end left out. UpdateTable fills
 * the live table in GetTable with the 30 days up to the newest entry and rewrites its rows when
 * that window moves. Times are shown in the machine's local zone. The last tests cover a machine
 * with no stored information and Form1's grids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SmartReports.Tests
{
    /// <summary>
    /// The reports of a machine one hour ahead of UTC.
    /// </summary>
    public class ReportTests : IDisposable
    {
        public void Dispose() => TestDb.CleanUp();

        static DateTime Utc(int day, int hour) => new DateTime(2026, 12, day, hour, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The expected local times carry no kind. Each is one hour after the Utc value with the
        /// same arguments.
        /// </summary>
        static DateTime Local(int day, int hour) => new DateTime(2026, 12, day, hour, 0, 0);

        static SmartDataStore Store(out string serial)
        {
            serial = TestDb.NewSerial();
            var store = new SmartDataStore(TestDb.Client, serial, TestDb.Log);
            // The TimeZone stored here is what the reports read to convert times to local time.
            store.Information.AddAsync(new SmartBinderInfo { SerialNumber = serial, DisplayName = serial, TimeZone = "Europe/Berlin" }).Wait();
            return store;
        }

        static SmartDataStore Store() => Store(out _);

        static object[] Row(DataTable table, int row) => table.Rows[row].ItemArray;

        [Fact]
        public void OutputRowsHaveLocalTimesAndEfficiency()
        {
            var store = Store();
            store.OutputSummary.AddAsync(new List<OutputSummary>
            {
                new OutputSummary { HourFrom = Utc(1, 10), BookletsDelivered = 5, SheetsDelivered = 199, SheetsRejected = 1, RunningMinutes = TimeSpan.FromMinutes(45) },
                new OutputSummary { HourFrom = Utc(1, 11) },
                new OutputSummary { HourFrom = Utc(1, 12), SheetsDelivered = 10 },
            }).Wait();
            var report = new OutputReport(store);

            var range = report.GetData(Utc(1, 10), Utc(1, 12));
            // The 11:00 local time appears twice, followed by running minutes 45, booklets 5 and
            // 0, and sheets 199 and 1. The efficiency is 99 for 199 good sheets out of 200.
            Assert.Equal(new object[] { Local(1, 11), Local(1, 11), 45, 5, 0, 199, 1, 99 }, Row(range, 0));
            // An hour with no sheets has DBNull as its efficiency. The 12:00 UTC hour is the
            // range's end, so it is left out.
            Assert.Equal(DBNull.Value, Row(range, 1)[7]);
            Assert.Equal(2, range.Rows.Count);

            report.UpdateTable();
            Assert.Equal(new object[] { Local(1, 13), 100 }, new[] { Row(report.GetTable, 2)[0], Row(report.GetTable, 2)[7] });
            Assert.Equal(3, report.GetTable.Rows.Count);

            // A newer hour moves the 30-day window past the first; each row is written afresh.
            store.OutputSummary.AddAsync(new OutputSummary { HourFrom = Utc(31, 11) }).Wait();
            report.UpdateTable();
            // Row 0 now holds the 11:00 UTC hour, shown as 12:00 local, with DBNull efficiency.
            // Row 1 has 100 for 10 sheets with none rejected, and row 2 is the new empty hour.
            Assert.Equal(new object[] { Local(1, 12), DBNull.Value, 100, DBNull.Value }, new[] { Row(report.GetTable, 0)[0], Row(report.GetTable, 0)[7], Row(report.GetTable, 1)[7], Row(report.GetTable, 2)[7] });
        }

        [Fact]
        public void JobRowsInRangeWithEfficiency()
        {
            var store = Store();
            store.JobSummary.AddAsync(new List<JobSummary>
            {
                new JobSummary { JobID = "J1", Start = Utc(1, 10), Finish = Utc(1, 11), BookletsDelivered = 9, SheetsDelivered = 97, SheetsRejected = 3 },
                new JobSummary { JobID = "J2", Start = Utc(2, 10), Finish = Utc(2, 10) },
            }).Wait();
            var report = new JobReport(store);

            var range = report.GetData(Utc(1, 0), Utc(2, 0));
            // J2 starts on the range's end day after its midnight end, so only J1 is listed. Its
            // efficiency is 97 for 97 good sheets out of 100.
            Assert.Equal(new object[] { "J1", Local(1, 11), Local(1, 12), 9, 0, 97, 3, 97 }, Row(range, 0));
            Assert.Equal(1, range.Rows.Count);

            report.UpdateTable();
            Assert.Equal(new object[] { "J2", DBNull.Value }, new[] { Row(report.GetTable, 1)[0], Row(report.GetTable, 1)[7] });

            // The window moves past both jobs: their rows go.
            store.JobSummary.AddAsync(new JobSummary { JobID = "J3", Start = Utc(31, 10).AddDays(2) }).Wait();
            report.UpdateTable();
            Assert.Equal(new object[] { "J3" }, report.GetTable.Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void ErrorCountsGoToTheColumnOfTheirCode()
        {
            var store = Store();
            store.OutputSummary.AddAsync(new List<OutputSummary>
            {
                new OutputSummary { HourFrom = Utc(1, 10), Errors = new List<OutputSummary.ErrorInstance> { new OutputSummary.ErrorInstance { Error = 72, Count = 3 }, new OutputSummary.ErrorInstance { Error = 999, Count = 1 } } },
                new OutputSummary { HourFrom = Utc(1, 11) },
            }).Wait();
            var report = new ErrorReport(store);

            var range = report.GetData(Utc(1, 10), Utc(1, 11));
            Assert.Equal(Local(1, 11), range.Rows[0][0]);
            // The column for code 72 is named by its hex form, 48, and its header ends with a
            // space.
            Assert.Equal(3, range.Rows[0]["48 Vacuum Pump Overload "]);
            // Only one value besides the first two columns is set, so code 999 has no column and
            // its count is not shown.
            Assert.Equal(1, Row(range, 0).Count(v => v != DBNull.Value) - 2);

            report.UpdateTable();
            Assert.Equal(2, report.GetTable.Rows.Count);

            store.OutputSummary.AddAsync(new OutputSummary { HourFrom = Utc(31, 11) }).Wait();
            report.UpdateTable();
            Assert.Equal(new object[] { Local(1, 12), DBNull.Value }, new[] { report.GetTable.Rows[0][0], report.GetTable.Rows[0]["48 Vacuum Pump Overload "] });
        }

        [Fact]
        public void RunTimesPutEachHourInItsOwnLocalDay()
        {
            var store = Store();
            store.OutputSummary.AddAsync(new List<OutputSummary>
            {
                new OutputSummary { HourFrom = Utc(1, 0).AddHours(-1), RunningMinutes = TimeSpan.FromMinutes(10) },
                new OutputSummary { HourFrom = Utc(1, 22), RunningMinutes = TimeSpan.FromMinutes(20) },
                new OutputSummary { HourFrom = Utc(1, 23), RunningMinutes = TimeSpan.FromMinutes(30) },
            }).Wait();
            var report = new RunReport(store);

            // GetTable is read before UpdateTable runs and is still checked afterwards, so the
            // live table is the same instance, filled in place.
            foreach (var table in new[] { report.GetData(Utc(1, 0).AddDays(-1), Utc(2, 0)), report.GetTable })
            {
                report.UpdateTable();
                Assert.Equal(2, table.Rows.Count);
                // 23:00 UTC before the first day is 00:00 local on day 1, and 22:00 UTC is 23:00
                // local. So both fill day 1's row, while 23:00 UTC falls on local day 2.
                Assert.Equal((Local(1, 0), 10, 20), (table.Rows[0][0], table.Rows[0]["00:00"], table.Rows[0]["23:00"]));
                Assert.Equal((Local(2, 0), 30), (table.Rows[1][0], table.Rows[1]["00:00"]));
            }

            // The window moves past the first day: the reused row gets the next day's date and hours.
            store.OutputSummary.AddAsync(new OutputSummary { HourFrom = Utc(31, 23) }).Wait();
            // The newest hour is 00:00 local on the day after, so day 1 leaves the window. Its row
            // is reused for day 2, whose 23:00 column had no value.
            report.UpdateTable();
            Assert.Equal((Local(2, 0), 30, DBNull.Value), (report.GetTable.Rows[0][0], report.GetTable.Rows[0]["00:00"], report.GetTable.Rows[0]["23:00"]));
        }

        [Fact]
        public void ReprintsWithinTheRangeLeaveOutItsEnd()
        {
            var store = Store();
            store.ReprintList.AddAsync(new[] { 10, 11, 12 }.Select(h => new Reprint { Time = Utc(1, h), JobId = "J1", BookletId = "B" + h, IntegrityFlags = 16 }).ToList()).Wait();
            var report = new ReprintReport(store);

            var range = report.GetData(Utc(1, 10), Utc(1, 12));
            Assert.Equal(new object[] { Local(1, 11), "J1", "B10", 16 }, Row(range, 0));
            // B12, stamped at the range's end, is left out.
            Assert.Equal(new[] { "B10", "B11" }, range.Rows.Cast<DataRow>().Select(r => r[2]));

            report.UpdateTable();
            Assert.Equal(3, report.GetTable.Rows.Count);

            // The newest reprint is 30 days after B12, so the window starts at B12 and drops B10
            // and B11.
            store.ReprintList.AddAsync(new Reprint { Time = Utc(31, 12), BookletId = "B31" }).Wait();
            report.UpdateTable();
            Assert.Equal(new[] { "B12", "B31" }, report.GetTable.Rows.Cast<DataRow>().Select(r => r[2]));
        }

        [Fact]
        public void ReportsOfAMachineWithNoInformationShowGreenwichTime()
        {
            // No information document is stored, so every report must still build. The output
            // report shows 10:00 UTC as 10:00.
            var store = new SmartDataStore(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
            store.OutputSummary.AddAsync(new OutputSummary { HourFrom = Utc(1, 10) }).Wait();
            var reports = new ISmartReport[] { new OutputReport(store), new JobReport(store), new ErrorReport(store), new RunReport(store), new ReprintReport(store) };
            var tables = reports.Select(r => { r.UpdateTable(); return r.GetData(Utc(1, 0), Utc(2, 0)); }).ToList();
            Assert.Equal(Local(1, 10), tables[0].Rows[0][0]);
        }

        [Fact]
        public void MainWindowShowsTheSelectedMachinesReports()
        {
            var store = Store(out var serial);
            store.OutputSummary.AddAsync(new OutputSummary { HourFrom = Utc(1, 10), SheetsDelivered = 10 }).Wait();
            new Smartbinder(TestDb.Client, serial, TestDb.Log).Shutdown();

            using (var form = new Form1())
            {
                form.Show();
                form.machineList.SelectedItem = form.machineList.Items.Cast<Smartbinder>().Single(b => b.SerialNumber == serial);
                // DoEvents processes the selection change so the grids are bound before they are
                // read.
                Application.DoEvents();
                var grids = new[] { form.outputGrid, form.jobsGrid, form.errorsGrid, form.runTimesGrid, form.reprintsGrid };
                // The output, errors and run-times grids each get a row from the one stored hour.
                // Jobs and reprints have no data.
                Assert.Equal(new[] { 1, 0, 1, 1, 0 }, grids.Select(g => ((DataTable)g.DataSource).Rows.Count));
                Assert.Equal("HH:mm", form.outputGrid.Columns["Time"].DefaultCellStyle.Format);
                Assert.Equal(DataGridViewAutoSizeColumnMode.ColumnHeader, form.errorsGrid.Columns["Time"].AutoSizeMode);

                // A range on a day before the data leaves every grid empty. The live button then
                // binds the live tables again.
                form.fromPicker.Value = form.toPicker.Value = new DateTime(2026, 11, 1);
                form.rangeButton.PerformClick();
                Assert.All(grids, g => Assert.Empty(((DataTable)g.DataSource).Rows));
                form.liveButton.PerformClick();
                Assert.Single(((DataTable)form.outputGrid.DataSource).Rows);
                form.Close();
            }
        }
    }
}
