/*
 * Tests collection end to end. Each test writes machine log files into a temporary folder and
 * serves them with a LogServer on a loopback address. It then points a Smartbinder at that server
 * and polls its MongoDB data store with TestDb.Eventually, because records are stored in the
 * background. Some tests go through Form1's connect button instead, and one answers the binder's
 * requests by hand on a RouterSocket. Each test uses its own serial, and Dispose runs
 * TestDb.CleanUp after every test.
 */
using MongoDB.Driver;
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SmartReports.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so the cleanup in
    /// Dispose follows every test, whether it passed or failed.
    /// </summary>
    public class CollectionTests : IDisposable
    {
        public void Dispose() => TestDb.CleanUp();

        // One hour ahead of UTC in December.
        const string Zone = "Europe/Berlin";

        /// <summary>
        /// Expected instants are in UTC. Every header here gives 08:00:00 or 09:00:00 local time,
        /// and with the Berlin zone these become hours 7 and 8.
        /// </summary>
        static DateTime Utc(int hour, int minute, int second) => new DateTime(2026, 12, 1, hour, minute, second, DateTimeKind.Utc);

        [Fact]
        public void ConnectedMachineCollectsAndStoresItsLogFiles()
        {
            // Record stamps are seconds after local midnight. For example, 28810.0 s is 08:00:10
            // Berlin time, or 07:00:10 UTC, the time asserted for the ibis1 sheet. log1 has 10
            // lines and log2 has 5, counting the header, and these are the Lines values checked
            // later.
            var folder = TestDb.LogFolder(
                new[]
                {
                    "7.1.2;SB;12-01-2026;08:00:00",
                    "25200.0;S;ibis0;OK;1;1;0;0;0;100",
                    "28810.0;S;ibis1;OK;1;2;0;0;500;210",
                    "28811.0;S1;ibis1;1200;0;0;0;0;0;300;5",
                    "28812.0;S;ibis2;OK;1;1;0;0;0;100",
                    "28813.0;S2;ibis2",
                    "28814.0;D;ibis1;3327;0;0;0;2",
                    "28815.0;E2;4A;1F",
                    "28816.0;F;3;4",
                    "28820.0;S;ibis4;OK;1;1;0;0;0;100",
                },
                new[]
                {
                    "7.1.2;SB;12-01-2026;09:00:00",
                    "32401.0;S1;ibis0;100;0;0;0;0;0;50",
                    "32402.0;S1;ibis4;100;0;0;0;0;0;50",
                    "32410.0;D0;ibis3;3327;0;4;0;JOB7;B1;B2",
                    "32420.0;FIN;5;6",
                });
            // The second file's lines end in LF alone.
            var log2 = Path.Combine(folder, "log2.txt");
            // After this rewrite, lines in log2 must also be split on a bare LF. The byte sizes
            // taken below are read after the rewrite, so they match the changed file.
            File.WriteAllText(log2, File.ReadAllText(log2).Replace("\r\n", "\n"));
            var serial = TestDb.NewSerial();
            // The finally block that stops the binder sits inside this using, so the binder stops
            // before the server is disposed.
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                var binder = new Smartbinder(TestDb.Client, serial, TestDb.Log);
                try
                {
                    binder.ConnectTo("127.0.0.1", string.Empty);
                    var store = binder.DataStore;
                    // These are the on-disk lengths of log1 and log2. The wait below ends only
                    // when each stored Bytes matches, which means both files were read to their
                    // end.
                    var sizes = new[] { 1, 2 }.Select(n => (int)new FileInfo(Path.Combine(folder, $"log{n}.txt")).Length).ToArray();
                    // Ordering by LogFile puts log1 before log2, so the lists line up with sizes
                    // and with the expected values below.
                    var files = TestDb.Eventually(() => store.ProcessedLogfiles.All<LogFileRecord>().OrderBy(f => f.LogFile).ToList(),
                        l => l.Select(f => f.Bytes).SequenceEqual(sizes));
                    Assert.Equal(new[] { 10, 5 }, files.Select(f => f.Lines));
                    // FileStarted is the header's local time converted to UTC: 08:00 becomes 07:00
                    // and 09:00 becomes 08:00.
                    Assert.Equal(new[] { Utc(7, 0, 0), Utc(8, 0, 0) }, files.Select(f => f.FileStarted));
                    Assert.Equal("2", binder.CurrentLogfile);

                    var records = store.LogRecords.All<DatabaseRecord>();
                    // Other record kinds are read only after both run records, from log1's F line
                    // and log2's FIN line, are in the store.
                    TestDb.Eventually(() => records.OfType<RunRecord>().Count(), n => n == 2);

                    // ibis0 was dropped as aged when log1 ended, ibis2 by its S2.
                    var sheets = records.OfType<SheetRecord>().OrderBy(s => s.Time).ToList();
                    Assert.Equal(new[] { "ibis1", "ibis4" }, sheets.Select(s => s.IBISId));
                    var sheet = sheets[0];
                    Assert.Equal(Utc(7, 0, 10), sheet.Time);
                    // Encoder 500 and LengthB1 210 come from ibis1's S line, along with Sheet 1
                    // and Total 2. LengthB11 300 and Flags 5 come from its S1 line. B1toB11 400
                    // appears on neither line.
                    Assert.Equal((500L, 210, 300, 400, 5, 1, 2), (sheet.Encoder, sheet.LengthB1, sheet.LengthB11, sheet.B1toB11, sheet.Flags, sheet.Sheet, sheet.Total));

                    var deliveries = records.OfType<DeliveryRecord>().OrderBy(d => d.Time).ToList();
                    Assert.Equal(new[] { "ibis1", "ibis3" }, deliveries.Select(d => d.IBISId));
                    // Status 3327 and Sheets 2 are the D line's first and last fields. Its stamp,
                    // 28814 s, gives 07:00:14 UTC.
                    Assert.Equal((3327, 2, Utc(7, 0, 14)), (deliveries[0].Status, deliveries[0].Sheets, deliveries[0].Time));
                    // In the D0 layout the job id follows the status fields, and the sheet count
                    // comes from the field after the first zero.
                    Assert.Equal(("JOB7", 4), (deliveries[1].JobID, deliveries[1].Sheets));
                    // All fields after the job id become the BookId list.
                    Assert.Equal(new[] { "B1", "B2" }, deliveries[1].BookId);

                    var error = records.OfType<ErrorRecord>().Single();
                    // The E2 fields are read as hexadecimal, so 4A gives 0x4A. The stamp, 28815 s,
                    // gives 07:00:15 UTC.
                    Assert.Equal((0x4A, 0x1F, Utc(7, 0, 15)), (error.Major, error.Minor, error.Time));

                    var runs = records.OfType<RunRecord>().OrderBy(r => r.Time).ToList();
                    // The F line stores Run 1. log2's FIN line at 32420 s (09:00:20 local) stores
                    // Run 0 at 08:00:20 UTC.
                    Assert.Equal(new[] { (1, Utc(7, 0, 16)), (0, Utc(8, 0, 20)) }, runs.Select(r => (r.Run, r.Time)));

                    // The stored time zone is the one the server was started with.
                    Assert.Equal(Zone, store.Information.All<SmartBinderInfo>().Single().TimeZone);
                }
                finally
                {
                    // Stop runs even when an assert fails, so a collecting binder never outlives
                    // the test.
                    TestDb.Stop(binder);
                }
            }
        }

        /// <summary>
        /// The program is closed, the machine's file grows and the program is started again: the
        /// new Smartbinder resumes the stored file with its date and time zone.
        /// </summary>
        [Fact]
        public void ResumedFileKeepsItsDateAndTimeZone()
        {
            // The F line is at 29400 s (08:10 local) and the D0 line at 29700 s (08:15 local).
            // With the header, that is three lines.
            var folder = TestDb.LogFolder(new[] { "7.1.2;SB;12-01-2026;08:00:00", "29400.0;F;3;4", "29700.0;D0;d1;3327;0;2;0;J1;" });
            var serial = TestDb.NewSerial();
            // The store is taken from the first binder and read again after the second starts.
            // Both use the same serial, so they share one database.
            var first = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            var store = first.DataStore;
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                first.ConnectTo("127.0.0.1", string.Empty);
                TestDb.Eventually(() => store.ProcessedLogfiles.All<LogFileRecord>().SingleOrDefault()?.Lines, n => n == 3);
                // As when the program closes, its collection ends before it starts again.
                TestDb.Stop(first);
            }

            // The appended line ends in CRLF, because an unterminated last line is not read. Its
            // 30000 s stamp is 08:20 local.
            File.AppendAllText(Path.Combine(folder, "log1.txt"), "30000.0;D0;d2;3327;0;2;0;J1;\r\n");
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                var again = new Smartbinder(TestDb.Client, serial, TestDb.Log);
                try
                {
                    again.ConnectTo("127.0.0.1", string.Empty);
                    var file = TestDb.Eventually(() => store.ProcessedLogfiles.All<LogFileRecord>().Single(), f => f.Lines == 4);
                    // 07:20 UTC shows that the resumed file still used the header's date and the
                    // Berlin zone.
                    Assert.Equal(Utc(7, 20, 0), file.LastRecord);
                    Assert.Equal(Utc(7, 20, 0), store.LogRecords.All<DatabaseRecord>().OfType<DeliveryRecord>().Single(d => d.IBISId == "d2").Time);
                    // The hour starting 07:00 UTC counts d1, stored before the restart, and d2,
                    // stored after it, so the total is 2.
                    TestDb.Eventually(() => store.OutputSummary.All<OutputSummary>().SingleOrDefault(h => h.HourFrom == Utc(7, 0, 0))?.BookletsDelivered, n => n == 2);
                }
                finally
                {
                    TestDb.Stop(again);
                }
            }
        }

        /// <summary>
        /// A line that cannot be read ends the collection; once mended, going online again
        /// collects it.
        /// </summary>
        [Fact]
        public void CollectionEndedByAFaultStartsAgainWhenOnline()
        {
            // The status field "bad" cannot be read, which ends the collection.
            var folder = TestDb.LogFolder(new[] { "7.1.2;SB;12-01-2026;08:00:00", "29700.0;D0;d1;bad;0;2;0;J1;" });
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                var binder = new Smartbinder(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
                try
                {
                    binder.ConnectTo("127.0.0.1", string.Empty);
                    // The binder's collector is used to watch Collecting fall to false once the
                    // bad line is met.
                    var collector = TestDb.Collector(binder);
                    TestDb.Eventually(() => collector.Collecting, c => !c);
                    // The mended file has a numeric status and CRLF endings, so both lines are
                    // read.
                    File.WriteAllText(Path.Combine(folder, "log1.txt"), "7.1.2;SB;12-01-2026;08:00:00\r\n29700.0;D0;d1;3327;0;2;0;J1;\r\n");
                    // Going offline and then online again starts the collection that the fault
                    // ended.
                    binder.Online = false;
                    binder.Online = true;
                    TestDb.Eventually(() => binder.DataStore.LogRecords.All<DatabaseRecord>().OfType<DeliveryRecord>().Count(), n => n == 1);
                }
                finally
                {
                    TestDb.Stop(binder);
                }
            }
        }

        [Fact]
        public void RenameKeepsTheTimeZoneStoredByCollection()
        {
            var folder = TestDb.LogFolder(new[] { "7.1.2;SB;12-01-2026;08:00:00" });
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                var binder = new Smartbinder(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
                var info = binder.DataStore.Information;
                try
                {
                    binder.ConnectTo("127.0.0.1", string.Empty);
                    // Collection stores the server's time zone in the information document. The
                    // rename waits for this so it runs after that write.
                    TestDb.Eventually(() => info.All<SmartBinderInfo>().SingleOrDefault()?.TimeZone, z => z == Zone);
                    binder.DisplayName = "Line 1";
                    var stored = TestDb.Eventually(() => info.All<SmartBinderInfo>().Single(), i => i.DisplayName == "Line 1");
                    // The rename rewrites the information document but keeps the time zone that
                    // collection stored.
                    Assert.Equal(Zone, stored.TimeZone);
                    Assert.Equal("Line 1", binder.DisplayName);
                }
                finally
                {
                    TestDb.Stop(binder);
                }
            }
        }

        [Fact]
        public void ConnectWithNoIdentityChangesNothing()
        {
            using (var form = new Form1())
            {
                form.Show();
                var listed = form.machineList.Items.Count;
                // An identity of only whitespace is treated as no identity, so the click adds
                // nothing to the list.
                form.identityBox.Text = " ";
                form.addressBox.Text = "127.0.0.1";
                form.connectButton.PerformClick();
                Assert.Equal(listed, form.machineList.Items.Count);
                form.Close();
            }
        }

        /// <summary>
        /// A listed machine that was not on the proxy is replaced by one that is.
        /// </summary>
        [Fact]
        public void ProxyIdentityForAListedMachinePutsItOnTheProxy()
        {
            var serial = TestDb.NewSerial();
            // A binder that is made and shut down still stores its information. Form1 lists
            // machines from that stored information.
            var plain = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            plain.Shutdown();
            var info = plain.DataStore.Information;
            TestDb.Eventually(() => info.All<SmartBinderInfo>().Count(), n => n == 1);

            using (var form = new Form1())
            {
                form.Show();
                var listed = form.machineList.Items.Cast<Smartbinder>().Single(b => b.SerialNumber == serial);
                var index = form.machineList.Items.IndexOf(listed);
                // The identity is the serial with its first two characters replaced by "NS". As
                // the asserts show, the form treats it as the listed machine reached through the
                // proxy.
                form.identityBox.Text = "NS" + serial.Substring(2);
                form.proxyBox.Text = "127.0.0.1";
                form.connectButton.PerformClick();

                // The proxied binder takes the listed binder's index, and the old one is left
                // offline.
                var proxied = (Smartbinder)form.machineList.Items[index];
                Assert.NotSame(listed, proxied);
                Assert.Equal(serial, proxied.SerialNumber);
                Assert.False(listed.Online);
                Assert.True(proxied.Online);
                form.Close();
                TestDb.Stop(proxied);
            }
            // UseProxy is checked after the form has closed, in the stored information of the same
            // serial.
            TestDb.Eventually(() => info.All<SmartBinderInfo>().Single().UseProxy, p => p);
        }

        [Fact]
        public void ErrorReplyWithNoCurrentFileWaitsAndFetchesANewFileList()
        {
            // No LogServer runs here: the RouterSocket binds port 50000 on loopback and answers
            // the binder's requests itself.
            var binder = new Smartbinder(TestDb.Client, TestDb.NewSerial(), TestDb.Log);
            var requests = new List<(string Command, TimeSpan At)>();
            using (var router = new RouterSocket("@tcp://127.0.0.1:50000"))
            {
                binder.ConnectTo("127.0.0.1", string.Empty);
                try
                {
                    var clock = Stopwatch.StartNew();
                    var request = new NetMQMessage();
                    // The loop stops after 8 s or four requests. That is long enough to see the
                    // waited-for third request.
                    while (clock.Elapsed < TimeSpan.FromSeconds(8) && requests.Count < 4)
                    {
                        // The 100 ms timeout returns control to the loop so the time limit is
                        // still checked when nothing arrives.
                        if (!router.TryReceiveMultipartMessage(TimeSpan.FromMilliseconds(100), ref request))
                            continue;
                        // Frame 0 is the sender's routing identity and frame 1 is the empty
                        // delimiter. The reply copies these so the router can send it back to the
                        // same peer.
                        var command = request[2].ConvertToString();
                        requests.Add((command, clock.Elapsed));
                        var reply = new NetMQMessage();
                        reply.Append(request[0]);
                        reply.AppendEmptyFrame();
                        // "f" gets a file list of one file, log1.txt, plus the zone. Any other
                        // command gets an "e" reply with file 1, offset 0 and a message.
                        reply.Append(command == "f" ? "f" : "e");
                        reply.Append(1);
                        reply.Append("log1.txt");
                        if (command == "f")
                        {
                            reply.Append(Zone);
                        }
                        else
                        {
                            reply.Append(0L);
                            reply.Append("cannot read");
                        }
                        router.SendMultipartMessage(reply);
                    }
                }
                finally
                {
                    TestDb.Stop(binder);
                }
            }
            // After the file list the binder sends "n". The error reply to that makes it ask for
            // the file list again.
            Assert.Equal(new[] { "f", "n", "f" }, requests.Take(3).Select(r => r.Command));
            // The gap of at least 4.5 s between "n" and the next "f" is the wait that follows an
            // error reply.
            Assert.True(requests[2].At - requests[1].At >= TimeSpan.FromSeconds(4.5));
        }

        [Fact]
        public void ProxyIdentityIsKeptAndConnectsThroughTheProxyAddress()
        {
            var serial = TestDb.NewSerial();
            var plain = new Smartbinder(TestDb.Client, serial, TestDb.Log);
            plain.Shutdown();
            var store = plain.DataStore;
            TestDb.Eventually(() => store.Information.All<SmartBinderInfo>().Count(), n => n == 1);

            // Creating a binder with the NS identity, even without connecting, marks the same
            // serial's stored information as using the proxy.
            new Smartbinder(TestDb.Client, "NS" + serial.Substring(2), TestDb.Log).Shutdown();
            TestDb.Eventually(() => store.Information.All<SmartBinderInfo>().Single().UseProxy, p => p);

            var folder = TestDb.LogFolder(new[] { "7.1.2;SB;12-01-2026;08:00:00", "28816.0;F;3;4" });
            using (var server = new LogServer.LogServer(folder, "127.0.0.1", Zone))
            {
                server.Start();
                var again = new Smartbinder(TestDb.Client, serial, TestDb.Log);
                try
                {
                    // With an empty address and no proxy address yet, the binder stays offline.
                    again.ConnectTo(string.Empty, string.Empty);
                    Assert.False(again.Online);
                    // Setting ProxyAddress on its own starts collection through that address.
                    again.ProxyAddress = "127.0.0.1";
                    TestDb.Eventually(() => store.ProcessedLogfiles.All<LogFileRecord>().SingleOrDefault()?.Lines, n => n == 2);

                    // A changed proxy address moves the collection there.
                    var moved = TestDb.LogFolder(new[] { "7.1.2;SB;12-01-2026;08:00:00", "28816.0;F;3;4", "28817.0;F;5;6" });
                    // The moved folder has one more line, so 3 lines in the single stored file
                    // record shows that the second server was read.
                    using (var proxy = new LogServer.LogServer(moved, "127.0.0.2", Zone))
                    {
                        proxy.Start();
                        again.ProxyAddress = "127.0.0.2";
                        TestDb.Eventually(() => store.ProcessedLogfiles.All<LogFileRecord>().Single().Lines, n => n == 3);
                    }
                }
                finally
                {
                    TestDb.Stop(again);
                }
            }
        }
    }
}
