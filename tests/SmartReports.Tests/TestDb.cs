using IBIS.Logging;
using Microsoft.Win32.TaskScheduler;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartReports.Tests
{
    /// <summary>
    /// The MongoDB server the program is configured for, a fresh machine name for each test, and
    /// the removal of what a test created.
    /// </summary>
    static class TestDb
    {
        public static readonly IMongoClient Client =
            new MongoClient(ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString);

        public static readonly Logger Log = new Logger();

        /// <summary>
        /// The databases and folders of the running test.
        /// </summary>
        public static readonly List<string> Databases = new List<string>();
        static readonly List<string> Folders = new List<string>();

        /// <summary>
        /// Drops the running test's databases and deletes its folders and scheduled-task folders.
        /// </summary>
        public static void CleanUp()
        {
            var reports = TaskService.Instance.RootFolder;
            foreach (var serial in Databases)
            {
                Client.DropDatabase(serial);
                // A write the program does not wait for, such as the one of going offline, may
                // still arrive and make the database again.
                Thread.Sleep(300);
                Client.DropDatabase(serial);
                if (reports.SubFolders.Exists("IBIS\\" + serial))
                {
                    reports.SubFolders["IBIS"].DeleteFolder(serial);
                }
            }
            foreach (var folder in Folders.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
            Databases.Clear();
            Folders.Clear();
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Folders.Add(folder);
            return folder;
        }

        /// <summary>
        /// A new folder holding log1.txt, log2.txt, ... with the given lines, each ended by CRLF.
        /// </summary>
        public static string LogFolder(params string[][] files)
        {
            var folder = NewFolder();
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i++)
            {
                File.WriteAllText(Path.Combine(folder, $"log{i + 1}.txt"), string.Join("", files[i].Select(l => l + "\r\n")));
            }
            return folder;
        }

        public static string NewSerial()
        {
            var serial = "SB" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Databases.Add(serial);
            return serial;
        }

        /// <summary>
        /// Sets the machine offline and shuts it down, as the main window does on closing, and
        /// waits until its collection has ended.
        /// </summary>
        public static void Stop(Smartbinder binder)
        {
            binder.Online = false;
            binder.Shutdown();
            var collector = Collector(binder);
            Eventually(() => collector == null || !collector.Collecting, stopped => stopped);
        }

        /// <summary>
        /// The machine's DataCollector, null before it first connects.
        /// </summary>
        public static DataCollector Collector(Smartbinder binder) =>
            (DataCollector)typeof(Smartbinder).GetField("_collector", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(binder);

        /// <summary>
        /// Polls until the value passes the check, for up to 30 seconds.
        /// </summary>
        public static T Eventually<T>(Func<T> read, Func<T, bool> ok)
        {
            var until = DateTime.Now.AddSeconds(30);
            T value = read();
            while (!ok(value) && DateTime.Now < until)
            {
                Thread.Sleep(200);
                value = read();
            }
            Assert.True(ok(value), "Timed out waiting, last value: " + value);
            return value;
        }
    }
}
