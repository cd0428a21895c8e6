/*
 * Pulls log lines from a remote machine over a NetMQ dealer socket on a background thread and
 * turns them into database records. SetOnline starts the thread, which waits for stored binder
 * information, resumes from the newest processed log file, asks for a file list, then repeatedly
 * requests 25000-byte chunks at the current file's byte offset. The lines in each chunk are split
 * on semicolons: header rows open a new LogFileRecord, and other rows become sheet, delivery,
 * error or run records. Sheets are held in a dictionary until their completing row arrives.
 * _currentFile carries the offset, line count and previous record between calls, and the loops and
 * their waits end once _online turns false.
 */
using MongoDB.Bson;
using NetMQ;
using NetMQ.Sockets;
using SmartReports.Repository;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace SmartReports
{
    /// <summary>
    /// The collection thread and callers of SetOnline share _online and Collecting; _currentFile
    /// and the sheet dictionary are used only from the collection thread.
    /// </summary>
    internal class DataCollector
    {
        /// <summary>
        /// Checked by every wait and receive loop; clearing it ends collection once the current
        /// sleep or 2-second receive finishes.
        /// </summary>
        private bool _online;
        /// <summary>
        /// The log file being read: its Bytes is the offset for the next chunk request, and null
        /// means offset 0 and a file list requested from the fixed early start.
        /// </summary>
        private LogFileRecord _currentFile;
        private SmartDataStore _dataStore;

        private SmartBinderInfo _smartBinderInfo;

        /// <summary>
        /// Sheet records from "S" rows, keyed by IBISId, waiting for a matching "S1" or "S2" row;
        /// it lives across chunks and files, so a sheet can complete in a later chunk.
        /// </summary>
        private Dictionary<string, SheetRecord> _sheetDictionary = new Dictionary<string, SheetRecord>();
        /// <summary>
        /// Counts of file-list requests sent and replies received, used only in the debug log line.
        /// </summary>
        int numberSent, numberReceived;

        /// <summary>
        /// Set from the time-zone id in each file-list reply and passed to each new LogFileRecord.
        /// </summary>
        public TimeZoneInfo MachineTimeZone { get; private set; }

        public string SocketAddress { get; }

        /// <summary>
        /// True from just before the thread starts until its finally block runs.
        /// </summary>
        public bool Collecting { get; private set; }

        public DataCollector(string socketaddress, SmartDataStore smartDataStore)
        {
            SocketAddress = socketaddress;
            _dataStore = smartDataStore;
        }

        /// <summary>
        /// SetOnline calls this only when no collection is running, after setting _online and
        /// Collecting.
        /// </summary>
        public void StartCollecting()
        {
            new Thread(() => { CollectFrom(SocketAddress); }).Start();
        }

        private void CollectFrom(string socketaddress)
        {
            Collecting = true;
            // Polls once a second until a SmartBinderInfo exists, because its serial number is the
            // socket identity and appears in every log message.
            _smartBinderInfo = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
            while (_smartBinderInfo == null)
            {
                Thread.Sleep(1000);
                _smartBinderInfo = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
            }
            // Resumes from the log file with the latest FileStarted; its stored Bytes becomes the
            // first chunk offset.
            _currentFile = _dataStore.ProcessedLogfiles.All<LogFileRecord>().OrderByDescending(f => f.FileStarted).FirstOrDefault();
            if (_currentFile == null)
            {
                _dataStore.Log.Info($"Starting collection for {_smartBinderInfo.SerialNumber}, no files");
            }
            else
            {
                _dataStore.Log.Info($"Starting collection for {_smartBinderInfo.SerialNumber} in log{_currentFile.LogFile} line {_currentFile.Lines}");
                _currentFile.ProcessingStarted = DateTime.Now;
            }
            try
            {
                using (var collectionSocket = new DealerSocket())
                {
                    // The serial number, as ASCII bytes, is the socket identity the remote end
                    // sees.
                    collectionSocket.Options.Identity = Encoding.ASCII.GetBytes(_smartBinderInfo.SerialNumber);
                    // At most 10 outgoing messages are queued before a send waits or a TrySend
                    // fails.
                    collectionSocket.Options.SendHighWatermark = 10;
                    collectionSocket.Connect($"tcp://{socketaddress}:50000");
                    int sleepPeriod = 0;
                    // Returns once the remote end reports at least one file, or when collection
                    // goes offline.
                    RemoteFiles files = FetchFileList(collectionSocket);

                    //process the current unprocessed logfile
                    if (_currentFile != null)
                    {
                        // A mismatch with the stored file number clears _currentFile, so the first
                        // chunk request uses offset 0 instead of the stored offset.
                        int fileNumber = LogFileRecord.GetLogFileNumber(files.HeadFileName);
                        if (_currentFile.LogFile != fileNumber) //the current file is yesterday's
                        {
                            _currentFile = null; //this resets the file request to be all logs
                        }
                    }

                    while (_online)
                    {
                        // Each pass requests one chunk, then chooses a wait from its size and the
                        // remaining file count.
                        ChunkResponse chunk = CollectNextChunk(collectionSocket);
                        if (!chunk.Error)
                        {
                            files.Count = chunk.RemainingFiles;

                            // mostly at the current time there will be no new  updates.
                            // as _currentFile.Bytes gets to the end it returns zeros - then after maybe 15s it detects an update
                            // to save hitting the database so hard check it
                            // there might some more effecient about request a file count after a certain number of no updates, rather than a time. 
                            if (chunk.BytesReceived == 0 && files.Count == 1)
                            {
                                // Back-off while nothing new arrives on the last file: successive
                                // empty replies wait 2, 3, 4, 5 and then 6 seconds, staying at 6;
                                // any data resets it.
                                if (sleepPeriod < 5)
                                    sleepPeriod++;
                                Thread.Sleep(1000 * (1 + sleepPeriod));
                            }
                            else if (chunk.BytesReceived < 25000 && files.Count == 1) //we're not quite at the end, try again in a bit
                            {
                                // For example, 9000 bytes with one file left waits 1 second, while
                                // 25000 bytes, or any bytes with more files left, requests the
                                // next chunk at once.
                                Thread.Sleep(1000);
                                sleepPeriod = 0;
                            }
                            else //we've read one, request another
                            {
                                sleepPeriod = 0;
                            }
                        }
                        else
                        {
                            // An error reply waits 5 seconds, then refreshes the file list, whose
                            // start time comes from whatever _currentFile now holds.
                            Thread.Sleep(5000);
                            files = FetchFileList(collectionSocket);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the thread after being logged; the finally block still clears
                // Collecting and saves progress.
                _dataStore.Log.Error($"Collection thread for {_smartBinderInfo.SerialNumber} terminated", e);
            }
            finally
            {
                // Clearing Collecting lets a later SetOnline(true) start a new thread.
                Collecting = false;
                if (_currentFile == null)
                {
                    _dataStore.Log.Info($"Stopping collection for {_smartBinderInfo.SerialNumber}, no files");
                }
                else
                {
                    // Saves the final Bytes and Lines so the next run resumes from them.
                    UpdateLogFileRecord(_currentFile);
                    _dataStore.Log.Info($"Stopping collection for {_smartBinderInfo.SerialNumber} in log{_currentFile.LogFile} line {_currentFile.Lines}");
                }
            }
        }

        /// <summary>
        /// Retries every 5 seconds until a reply reports files or _online clears; when offline it
        /// can return a list with Count 0.
        /// </summary>
        private RemoteFiles FetchFileList(DealerSocket collectionSocket)
        {
            RemoteFiles files = new RemoteFiles();
            while (files.Count == 0 && _online)
            {
                files = GenerateRemoteFileList(collectionSocket);
                if (files.Count == 0)
                {
                    Thread.Sleep(5000);
                }
            }

            return files;
        }

        /// <summary>
        /// Sends one file-list request starting from the current file's start time, or from a fixed
        /// early time when there is none, then waits in up to ten 2-second receives, about 20
        /// seconds. It stops at the first reply of any type; a reply not of type "f" leaves Count
        /// at 0.
        /// </summary>
        private RemoteFiles GenerateRemoteFileList(DealerSocket socket)
        {
            DateTimeOffset startTime;
            if (_currentFile == null)
            {
                startTime = new DateTime(2010, 01, 01); // there's no record of any files arriving before this date
            }
            else
            {
                startTime = _currentFile.FileStarted;
            }

            NetMQMessage message = RequestFileCount(startTime);

            // When the send fails, an empty list with Count 0 is returned and FetchFileList
            // retries.
            bool sent = socket.TrySendMultipartMessage(message);
            RemoteFiles files = new RemoteFiles();
            if (sent)
            {
                numberSent++;
                NetMQMessage messageFromServer;
                bool received;
                int timeoutCount = 0;
                do
                {
                    messageFromServer = new NetMQMessage(4);
                    // Frames read: [1] reply type, [2] file count, [3] head file name, [4] machine
                    // time-zone id.
                    received = socket.TryReceiveMultipartMessage(TimeSpan.FromMilliseconds(2000), ref messageFromServer, 4);
                    if (received)
                    {
                        numberReceived++;
                        if (messageFromServer[1].ConvertToString() == "f")
                        { // This frame is for me
                            files.Count = messageFromServer[2].ConvertToInt32();
                            files.HeadFileName = messageFromServer[3].ConvertToString();
                            string machineTimezone = messageFromServer[4].ConvertToString();
                            // An id this system does not know makes FindSystemTimeZoneById throw,
                            // which ends the thread through CollectFrom's catch.
                            MachineTimeZone = TimeZoneInfo.FindSystemTimeZoneById(machineTimezone);
                            // The time zone is stored on the binder record only when none is
                            // stored yet; later replies update MachineTimeZone but not the stored
                            // value.
                            if (_smartBinderInfo.TimeZone == null)
                            {
                                _smartBinderInfo.TimeZone = machineTimezone;
                                _dataStore.Information.FindOneAndReplaceAsync<SmartBinderInfo>(doc => doc.Id == _smartBinderInfo.Id, _smartBinderInfo);
                                _dataStore.Log.Info($"{_smartBinderInfo.SerialNumber} TimeZone set to: {MachineTimeZone.Id}");
                            }
                        }
                        else
                        {
                            _dataStore.Log.Debug($"Unrecognised Frame in response to f {messageFromServer[1].ConvertToString()}");
                        }
                    }
                    else
                    {
                        timeoutCount++;
                    }
                } while (!received && _online && timeoutCount < 10);
                _dataStore.Log.Debug($"Requested {_smartBinderInfo.SerialNumber}, tried {timeoutCount}, {files.Count} files, first {files.HeadFileName}, total sent {numberSent}, total back {numberReceived}");
            }
            return files;
        }

        /// <summary>
        /// Frames: an empty frame, "f", then the start time as ticks; DateTimeOffset.Ticks holds
        /// only the clock time, so the offset is not sent.
        /// </summary>
        private static NetMQMessage RequestFileCount(DateTimeOffset startFrom)
        {
            var message = new NetMQMessage(4);
            message.AppendEmptyFrame();
            message.Append("f");
            message.Append(startFrom.Ticks);
            return message;
        }

        /// <summary>
        /// Asks for up to 25000 bytes from the current file's Bytes offset, or 0 with no file, and
        /// keeps receiving in 2-second waits until a usable reply arrives or _online clears.
        /// </summary>
        private ChunkResponse CollectNextChunk(DealerSocket socket)
        {
            int offset = _currentFile == null ? 0 : _currentFile.Bytes;
            NetMQMessage message = RequestChunk(25000, offset);
            socket.SendMultipartMessage(message);
            NetMQMessage messageFromServer = new NetMQMessage(4);
            bool received;
            ChunkResponse chunkSummary = new ChunkResponse();
            do
            {
                // Replies with two or fewer frames, or of an unknown type, are dropped by
                // resetting received, so the loop waits for another.
                received = socket.TryReceiveMultipartMessage(TimeSpan.FromMilliseconds(2000), ref messageFromServer, 4);
                if (received)
                {
                    if (messageFromServer.Count() > 2)
                    {
                        if (messageFromServer[1].ConvertToString() == "n") //This is for me
                        {
                            chunkSummary = ProcessChunk(messageFromServer);
                            _dataStore.Log.Debug($"Smartbinder responded with {chunkSummary.BytesReceived} bytes at offset {offset}, remaining {chunkSummary.RemainingFiles}");
                        }
                        else if (messageFromServer[1].ConvertToString() == "e")
                        {
                            // For an "e" reply, frame [5] carries the error text and [2] the
                            // remaining file count. Only the file record needs a current file.
                            if(_currentFile != null)
                            {
                                _currentFile.FileError = messageFromServer[5].ConvertToString();
                                UpdateLogFileRecord(_currentFile);
                            }
                            chunkSummary.RemainingFiles = messageFromServer[2].ConvertToInt32();
                            chunkSummary.Error = true;

                            _dataStore.Log.Warn($"Error reading from log{_currentFile?.LogFile}.txt: {messageFromServer[5].ConvertToString()}");
                        }
                        else
                        {
                            _dataStore.Log.Debug($"Unrecognised Frame in response to n {messageFromServer[1].ConvertToString()}");
                            received = false;
                        }
                    }
                    else
                    {
                        _dataStore.Log.Debug($"Empty Frame in response to {messageFromServer.Last.ToString()}");
                        received = false;
                    }
                }
            } while (!received && _online);
            return chunkSummary;
        }

        /// <summary>
        /// Frames: an empty frame, "n", the offset, then the chunk size; the offset goes before the
        /// size although the parameters are in the other order.
        /// </summary>
        private static NetMQMessage RequestChunk(int chunkSize, int offset)
        {
            var message = new NetMQMessage(4);
            message.AppendEmptyFrame();
            message.Append("n");
            message.Append(offset);
            message.Append(chunkSize);
            return message;
        }

        /// <summary>
        /// Frames read: [2] remaining files, [3] source file name, [4] file size, [5] byte count,
        /// [6] the bytes themselves.
        /// </summary>
        private ChunkResponse ProcessChunk(NetMQMessage messageFromServer)
        {

            ChunkResponse chunk = new ChunkResponse()
            {
                RemainingFiles = messageFromServer[2].ConvertToInt32(),
                BytesReceived = messageFromServer[5].ConvertToInt32(),
            };
            if (chunk.BytesReceived > 0)
            {
                IEnumerable<string> newLines;
                LineReader reader;
                using (reader = new LineReader())
                {
                    newLines = reader.GetAllLines(messageFromServer[6].ToByteArray(false));
                }
                // The reader is passed along so ProcessLines can add its LineBreakLength to the
                // byte offset.
                ProcessLines(newLines, messageFromServer[3].ConvertToString(), reader); //it checks to see if it's a new logfile here
                // Set after the lines are processed, so it lands on whichever record a header in
                // this chunk may have just created.
                _currentFile.FileSize = messageFromServer[4].ConvertToInt64(); // also set by process last file in collection
                UpdateLogFileRecord(_currentFile);
            }

            // A short chunk while more files remain marks this file as finished. Aged sheets are
            // dropped, and _currentFile is cleared so the next request uses offset 0. For example,
            // 12000 bytes with 3 files remaining ends the file, but 12000 bytes with 1 remaining
            // does not.
            if (_currentFile != null && chunk.BytesReceived < 25000 && chunk.RemainingFiles > 1)
            {
                RemoveAgedSheets(_currentFile, _sheetDictionary);
                _currentFile = null;
            }

            return chunk;
        }

        private void ProcessLines(IEnumerable<string> lines, string sourceFile, LineReader reader)
        {
            //collect new records while reading file, once end reached, put them into a repository in one go.

            //Records is a  collection of new IBIS records created during this presessing
            List<DatabaseRecord> newRecords = new List<DatabaseRecord>();

            foreach (string row in lines)
            {
                // Rows are semicolon-separated; element 0 decides what kind of row it is.
                string[] elements = row.Split(new char[] { ';' });
                // Rows failing TryParse are logged but still added to Lines and Bytes, so the
                // offset keeps pace with the bytes received.
                if (TryParse(elements))
                {
                    if (IsHeader(elements))
                    {
                        // Replacing _currentFile here means this header row's line and byte counts
                        // go to the new record.
                        _currentFile = new LogFileRecord(elements, sourceFile, MachineTimeZone);
                        // Waited for, so the updates by Id that follow find the record.
                        _dataStore.ProcessedLogfiles.AddAsync<LogFileRecord>(_currentFile).Wait();
                        _dataStore.Log.Debug($"New Header ={row}, {sourceFile}, unprocessed sheets {_sheetDictionary.Count()}");
                    }
                    else
                    {
                        ProcessRecord(elements, _sheetDictionary, newRecords);
                    }
                }
                else
                {
                    _dataStore.Log.Info("Cannot Parse " + row + ", " + sourceFile);
                }
                _currentFile.Lines++;
                // The offset counts one byte per character plus the row's line break. For example, a
                // 40-character row ended by CRLF advances Bytes by 42.
                _currentFile.Bytes += row.Length + reader.LineBreakLength;
            }
            _dataStore.LogRecords.AddAsync<DatabaseRecord>(newRecords); // pass the external list
        }

        /// <summary>
        /// Replaces the stored record with the same Id by the whole in-memory record.
        /// </summary>
        private void UpdateLogFileRecord(LogFileRecord logFileRecord)
        {
            _dataStore.ProcessedLogfiles.FindOneAndReplaceAsync<LogFileRecord>(doc => doc.Id == logFileRecord.Id, logFileRecord);
        }

        /// <summary>
        /// Routes one parsed row by its identifier; only completed sheets and delivery, error and
        /// run rows reach newRecords, and every row reaching the switch, unknown types included,
        /// becomes PreviousRecord.
        /// </summary>
        private void ProcessRecord(string[] elements, Dictionary<string, SheetRecord> SheetDictionary, List<DatabaseRecord> newRecords)
        {

            if (elements.Length < 2)//we did get blank lines at the end of  one
            {
                return;
            }

            IBISLogRecord record = new IBISLogRecord(elements, _currentFile);
            switch (record.Identifier)
            {
                case "S":
                    SheetRecord newSheet = record.ConvertToSheetRecord();
                    // add to temp

                    try
                    {
                        // A duplicate IBISId makes Dictionary.Add throw ArgumentException; the
                        // catch keeps the newer pending sheet.
                        SheetDictionary.Add(newSheet.IBISId, newSheet);
                    }
                    catch (ArgumentException e)
                    {// mostly because a log going across midnight its not reparsed, there might be other ways you could end up with a duplicate, but
                     //delete the original and add the new
                        SheetDictionary.Remove(newSheet.IBISId);
                        SheetDictionary.Add(newSheet.IBISId, newSheet);
                        _dataStore.Log.Error("Replaced " + newSheet.IBISId, e);
                    }
                    break;

                case "S1":
                    // SplitRecord[2] is matched against pending IBISId keys; an "S1" with no
                    // pending sheet is ignored.
                    if (SheetDictionary.ContainsKey(record.SplitRecord[2])) // some times a smart binder gets a restart
                    {
                        SheetRecord matchingSheet = SheetDictionary[record.SplitRecord[2]];
                        matchingSheet.AddS1(record);
                        // add matching sheet to the output collection
                        newRecords.Add(matchingSheet);
                        // remove all from temp storage
                        SheetDictionary.Remove(record.SplitRecord[2]);
                    }
                    break;

                case "S2":
                    // "S2" discards the pending sheet without outputting it.
                    if (SheetDictionary.ContainsKey(record.SplitRecord[2])) // probably won't if there was ever an issue with a binder restarting
                    {
                        SheetDictionary.Remove(record.SplitRecord[2]);
                    }
                    break;

                case "D":
                    DeliveryRecord delivery = record.ConvertToDeliveryRecord();
                    // add to output collection
                    newRecords.Add(delivery);
                    break;

                case "D0":
                    DeliveryRecord delivery_0 = record.ConvertToDeliveryRecord_0();
                    // add to output collection
                    newRecords.Add(delivery_0);
                    break;

                case "E2":
                case "E3":
                    if (record.SplitRecord.Count() > 3) // there can be a two char ribbon length with no value
                    {
                        ErrorRecord error = record.ConvertToErrorRecord();
                        // add to output collection
                        newRecords.Add(error);
                    } // else ignore
                    break;

                case "FIN":
                case "F":
                    RunRecord runRecord = record.ConvertToRunRecord();
                    // A null run record is skipped.
                    if (runRecord != null)
                    {
                        newRecords.Add(runRecord);
                    }
                    break;

                default:
                    break;
            }

            _currentFile.PreviousRecord = record;
        }

        /// <summary>
        /// A row is a header when element 0 does not parse as an invariant-culture number, or
        /// parses as zero. Since TryParse already demands a ".", "0.000" is a header and "12.5" is
        /// not.
        /// </summary>
        private bool IsHeader(string[] elements)
        {
            return !(Double.TryParse(elements[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double count)) || count == 0;
        }

        /// <summary>
        /// Checks shape only: element 0 must contain a "." and there must be at least two elements.
        /// </summary>
        private bool TryParse(string[] elements)
        {
            return elements[0].Contains(".") && elements.Length > 1;
        }

        /// <summary>
        /// Drops pending sheets whose Time is more than 30 minutes before the file's FileStarted.
        /// For example, with FileStarted 06:00 the cut-off is 05:30, so a sheet at 05:10 goes and
        /// one at 05:45 stays.
        /// </summary>
        private void RemoveAgedSheets(LogFileRecord currentFile, Dictionary<string, SheetRecord> sheetDictionary)
        {

            DateTime cullPoint = currentFile.FileStarted - new TimeSpan(0, 30, 0);
            // Keys are copied to a list first because removing dictionary entries while
            // enumerating it would throw.
            List<string> oldSheets = sheetDictionary.Where(doc => doc.Value.Time < cullPoint).Select(doc => doc.Key).ToList();
            foreach (string key in oldSheets)
            {
                _dataStore.Log.Debug($"Removed {key} which entered {sheetDictionary[key].Time} after record {cullPoint}");
                sheetDictionary.Remove(key);
            }

        }

        /// <summary>
        /// True starts a thread when none is running, setting Collecting first so a repeat call
        /// does not start a second one; false only clears _online, and the running thread stops at
        /// its next check.
        /// </summary>
        internal void SetOnline(bool value)
        {
            _online = value;
            if (value)
            {
                if (!Collecting)
                {
                    Collecting = true;
                    StartCollecting();
                }
            }
        }
    }

    /// <summary>
    /// Result of a file-list request; FetchFileList retries while Count is 0.
    /// </summary>
    internal class RemoteFiles
    {
        public int Count = 0;
        public string HeadFileName = string.Empty;

        public RemoteFiles()
        {

        }

    }

    /// <summary>
    /// Defaults of no error, 0 bytes and 0 files are what CollectNextChunk returns if _online
    /// clears before a reply.
    /// </summary>
    internal class ChunkResponse
    {
        public int RemainingFiles { get; set; }
        public int BytesReceived { get; set; }
        public bool Error { get; set; }

        public ChunkResponse()
        {

        }
    }
}
