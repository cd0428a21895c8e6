/*
 * Checks that a Smartbinder writes one report-settings record and one information record for a new
 * serial, and that a second Smartbinder with that serial reads them back instead of adding more.
 * Also checks that MachineDb lists only databases containing "SB", and that the main window lists
 * a machine by its serial. Each test takes a fresh serial from TestDb, and Dispose drops what it
 * created.
 */
using MongoDB.Bson;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SmartReports.Tests
{
    public class StartTests : IDisposable
    {
        public void Dispose() => TestDb.CleanUp();

        [Fact]
        public void SmartbinderStoresItsRecordsAndASecondOneReadsThemBack()
        {
            var serial = TestDb.NewSerial();
            var first = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            var store = first.DataStore;
            // The records may be written after construction returns, so the test polls for them
            // before shutting down.
            TestDb.Eventually(() => store.ReportSettings.All<ReportInfo>().Count(), n => n == 1);
            TestDb.Eventually(() => store.Information.All<SmartBinderInfo>().Count(), n => n == 1);
            first.Shutdown();

            var second = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            second.Shutdown();
            Assert.Equal(first.Information.Id, second.Information.Id);
            Assert.Equal(serial, second.Information.DisplayName);
            Assert.Equal(first.ReportSettings.Id, second.ReportSettings.Id);
            Assert.False(second.ReportSettings.JobReportsEnabled);
            Assert.EndsWith(@"\Reports\" + serial + @"\Timed", second.ReportSettings.TimedReportsLocation);
            // The count is read through the first store after the second binder ran, which shows
            // the second binder added no duplicates.
            Assert.Equal(1, store.Information.All<SmartBinderInfo>().Count());
            Assert.Equal(1, store.ReportSettings.All<ReportInfo>().Count());
        }

        [Fact]
        public void KnownMachinesListsOnlyTheMachineDatabases()
        {
            var serial = TestDb.NewSerial();
            // Serials are "SB" plus hex digits, so "SB12ab…" becomes "Other12ab…", which holds no
            // "SB".
            var other = "Other" + serial.Substring(2);
            TestDb.Databases.Add(other);
            // MongoDB only creates a database on its first write, so each database needs a marker
            // document to be listed.
            TestDb.Client.GetDatabase(serial).GetCollection<BsonDocument>("Marker").InsertOne(new BsonDocument("a", 1));
            TestDb.Client.GetDatabase(other).GetCollection<BsonDocument>("Marker").InsertOne(new BsonDocument("a", 1));

            var machines = new MachineDb(TestDb.Client).KnownMachines();

            Assert.Contains(serial, machines);
            Assert.DoesNotContain(other, machines);
            Assert.All(machines, m => Assert.Contains("SB", m));
        }

        [Fact]
        public void MainWindowListsTheMachinesFound()
        {
            var serial = TestDb.NewSerial();
            var seeded = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            seeded.Shutdown();
            TestDb.Eventually(() => seeded.DataStore.Information.All<SmartBinderInfo>().Count(), n => n == 1);

            using (var form = new Form1())
            {
                form.Show();
                // DoEvents lets the form's pending load work run so machineList is filled before
                // it is read.
                Application.DoEvents();
                var listed = form.machineList.Items.Cast<Smartbinder>().Single(b => b.SerialNumber == serial);
                Assert.Equal(serial, form.machineList.GetItemText(listed));
                form.Close();
            }
        }
    }
}
