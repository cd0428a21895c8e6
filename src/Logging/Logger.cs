/*
 * Writes levelled, timestamped lines to one log file opened for appending, and to the console when
 * asked. The writer, the console flag and the lock are static, so every Logger instance shares one
 * file. Start opens the file and ShutDown closes it. Before Start or after ShutDown, lines reach
 * only the console.
 */
using System;
using System.IO;

namespace IBIS.Logging
{
    /// <summary>
    /// Writes timestamped lines to the file given to Start, and to the console when LogToConsole
    /// is set.
    /// </summary>
    public class Logger
    {
        private static readonly object _lock = new object();
        private static StreamWriter _writer;

        public static bool LogToConsole { get; set; }

        public static void Start(FileInfo logFile)
        {
            lock (_lock)
            {
                _writer = new StreamWriter(logFile.FullName, true) { AutoFlush = true };
            }
        }

        public static void ShutDown()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        public void Debug(string message) => Write("DEBUG", message);

        public void Info(string message) => Write("INFO", message);

        public void Warn(string message) => Write("WARN", message);

        public void Warn(string message, Exception e) => Write("WARN", message + ": " + e);

        public void Error(string message, Exception e) => Write("ERROR", message + ": " + e);

        private static void Write(string level, string message)
        {
            // The local timestamp is taken before the lock, so lines from threads waiting on the
            // lock can be written slightly out of time order.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";
            lock (_lock)
            {
                _writer?.WriteLine(line);
                if (LogToConsole)
                {
                    Console.WriteLine(line);
                }
            }
        }
    }
}
