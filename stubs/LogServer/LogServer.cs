// Stand-in for a SmartBinder's log server: the machine is a device and is not here. It serves the
// log*.txt files of a folder over a NetMQ router on tcp port 50000, answering the requests that
// DataCollector sends ("f": count files, "n": next chunk) with the frames written down there.
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace LogServer
{
    public class LogServer : IDisposable
    {
        private readonly string _folder;
        private readonly string _address;
        private readonly TimeZoneInfo _timeZone;
        private readonly Dictionary<string, Reader> _readers = new Dictionary<string, Reader>();
        private readonly Thread _thread;
        private volatile bool _stop;

        /// <summary>
        /// The files listed by the last "f" request of one machine identity, and the one being read.
        /// </summary>
        private class Reader
        {
            public List<string> Files = new List<string>();
            public int Current;
        }

        public LogServer(string folder, string address, string timeZoneId)
        {
            _folder = folder;
            _address = address;
            _timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            _thread = new Thread(Serve);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("LogServer FOLDER [ADDRESS] [TIMEZONE]");
                return;
            }
            var server = new LogServer(args[0], args.Length > 1 ? args[1] : "127.0.0.1", args.Length > 2 ? args[2] : "GMT Standard Time");
            server.Start();
            Console.WriteLine($"Serving {args[0]} on tcp://{server._address}:50000");
            server._thread.Join();
        }

        public void Start()
        {
            _thread.Start();
        }

        public void Dispose()
        {
            _stop = true;
            _thread.Join();
        }

        private void Serve()
        {
            using (var socket = new RouterSocket())
            {
                socket.Bind($"tcp://{_address}:50000");
                var request = new NetMQMessage();
                while (!_stop)
                {
                    if (socket.TryReceiveMultipartMessage(TimeSpan.FromMilliseconds(200), ref request))
                    {
                        var reply = Answer(request);
                        if (reply != null)
                        {
                            socket.SendMultipartMessage(reply);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Request frames: [0] identity, [1] empty, [2] command, then its values.
        /// </summary>
        private NetMQMessage Answer(NetMQMessage request)
        {
            var identity = request[0].ConvertToString();
            if (!_readers.TryGetValue(identity, out var reader))
            {
                reader = _readers[identity] = new Reader();
            }
            var reply = new NetMQMessage();
            reply.Append(request[0]);
            reply.AppendEmptyFrame();
            switch (request[2].ConvertToString())
            {
                case "f":
                    var from = new DateTime(request[3].ConvertToInt64());
                    reader.Files = Directory.GetFiles(_folder, "log*.txt")
                        .Select(f => new { File = f, Started = FileStarted(f) })
                        .Where(f => f.Started >= from)
                        .OrderBy(f => f.Started)
                        .Select(f => f.File)
                        .ToList();
                    reader.Current = 0;
                    reply.Append("f");
                    reply.Append(reader.Files.Count);
                    reply.Append(reader.Files.Count > 0 ? Path.GetFileName(reader.Files[0]) : string.Empty);
                    reply.Append(_timeZone.Id);
                    return reply;
                case "n":
                    var offset = request[3].ConvertToInt32();
                    var size = request[4].ConvertToInt32();
                    var remaining = reader.Files.Count - reader.Current;
                    var name = remaining > 0 ? Path.GetFileName(reader.Files[reader.Current]) : string.Empty;
                    try
                    {
                        byte[] data;
                        long fileSize;
                        using (var stream = new FileStream(reader.Files[reader.Current], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fileSize = stream.Length;
                            stream.Position = Math.Min(offset, fileSize);
                            data = new byte[Math.Min(size, fileSize - stream.Position)];
                            stream.Read(data, 0, data.Length);
                        }
                        reply.Append("n");
                        reply.Append(remaining);
                        reply.Append(name);
                        reply.Append(fileSize);
                        reply.Append(data.Length);
                        reply.Append(data);
                        // A short chunk reached the end of the file: the next request reads the next file.
                        if (data.Length < size && remaining > 1)
                        {
                            reader.Current++;
                        }
                    }
                    catch (Exception e)
                    {
                        reply.Append("e");
                        reply.Append(remaining);
                        reply.Append(name);
                        reply.Append(0L);
                        reply.Append(e.Message);
                    }
                    return reply;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The header line holds the machine's local start date in field 2 and time in field 3.
        /// Returns UTC; a file without a header counts as started at DateTime.MinValue.
        /// </summary>
        private DateTime FileStarted(string file)
        {
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var fields = (reader.ReadLine() ?? string.Empty).Split(';');
                if (fields.Length > 3 && DateTime.TryParseExact(fields[2] + " " + fields[3], "MM-dd-yyyy HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var local))
                {
                    return TimeZoneInfo.ConvertTimeToUtc(local, _timeZone);
                }
                return DateTime.MinValue;
            }
        }
    }
}
