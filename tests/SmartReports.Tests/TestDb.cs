using IBIS.Logging;
using MongoDB.Driver;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartReports.Tests
{
    /// <summary>
    /// The MongoDB server the program is configured for, and a fresh machine name for each test.
    /// </summary>
    static class TestDb
    {
        public static readonly IMongoClient Client =
            new MongoClient(ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString);

        public static readonly Logger Log = new Logger();

        /// <summary>
        /// A new folder holding log1.txt, log2.txt, ... with the given lines, each ended by CRLF.
        /// </summary>
        public static string LogFolder(params string[][] files)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i++)
            {
                File.WriteAllText(Path.Combine(folder, $"log{i + 1}.txt"), string.Join("", files[i].Select(l => l + "\r\n")));
            }
            return folder;
        }

        public static string NewSerial() => "SB" + Guid.NewGuid().ToString("N").Substring(0, 10);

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
