/*
 * Represents one machine. It works out its serial number from an identity string, loads or creates
 * its stored info and report settings, starts a background analysis loop and, if enabled, a job
 * report task. ConnectTo chooses the subscriber or proxy address, replaces the DataCollector when
 * that address changes and marks the machine online. The Online setter stamps LastOnline in the
 * store and passes the state on to the collector. The DisplayName and report settings setters
 * write their changes back through FindOneAndReplaceAsync, keyed by document Id.
 */
namespace SmartReports
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using IBIS.Logging;
    using MongoDB.Driver;
    using System.Collections.Concurrent;
    using SmartReports.Reports;

    public class TabChangedEventArgs
    {
        public string From;

        public string To;
    }

    public class Smartbinder
    {
        public SmartBinderInfo Information { get; }
        private bool online;
        private SmartDataStore _dataStore;
        private DataCollector _collector;
        private Analysis _analyser;
        public string SerialNumber { get { return Information.SerialNumber; } }
        /// <summary>
        /// True when the identity starts with "NS" or the stored info already has UseProxy set.
        /// Once true, ConnectTo uses _proxyAddress instead of the subscriber address.
        /// </summary>
        private readonly bool _useProxy;
        private string _proxyAddress = string.Empty;

        /// <summary>
        /// AnalysisCancellationTokenSource lasts as long as the object and is cancelled by
        /// Shutdown. tokenSource is replaced on each StartJobTask and cancelled by StopJobTask.
        /// </summary>
        private CancellationTokenSource AnalysisCancellationTokenSource;
        private CancellationTokenSource tokenSource;
        private Task jobTask;
        private IMongoClient client;

        public ReportInfo ReportSettings;

        public Smartbinder(IMongoClient connection, string identity, Logger log)
        {
            client = connection;
            string serial;
            // Identity "NS1234" gives serial "SB1234" with _useProxy true. "SB1234" stays "SB1234"
            // with _useProxy false.
            if (identity.StartsWith("NS"))
            {
                _useProxy = true;
                serial = "SB" + identity.Substring(2);
            }
            else
            {
                serial = identity;
            }

            _dataStore = new SmartDataStore(connection, serial, log);

            // Only the first stored SmartBinderInfo is used. A new record gets FirstOnline as
            // local now and is added without waiting for the write.
            Information = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
            if (Information == null)
            {
                Information = new SmartBinderInfo
                {
                    SerialNumber = serial,
                    DisplayName = serial,
                    FirstOnline = DateTime.Now,
                    UseProxy = _useProxy,
                };
                _dataStore.Information.AddAsync(Information);
            }
            // Proxy use sticks: an NS identity marks the stored record, and a stored true turns
            // proxy use on even for a non-NS identity.
            if (!Information.UseProxy && _useProxy)
            {
                // An existing record needs updating:
                Information.UseProxy = true;
                _dataStore.Information.FindOneAndReplaceAsync<SmartBinderInfo>(doc => doc.Id == Information.Id, Information);
            }
            else if (Information.UseProxy && !_useProxy)
            {
                _useProxy = true;
            }

            // When none is stored, the default report folders are
            // Desktop\Reports\<DisplayName>\Jobs and \Timed, with job reports off.
            ReportSettings = _dataStore.ReportSettings.All<ReportInfo>().FirstOrDefault();
            if (ReportSettings == null)
            {
                ReportSettings = new ReportInfo
                {
                    JobReportsEnabled = false,
                    JobReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                                        + @"\Reports\" + Information.DisplayName + @"\Jobs",
                    TimedReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                                        + @"\Reports\" + Information.DisplayName + @"\Timed",
                };
                _dataStore.ReportSettings.AddAsync(ReportSettings);
            }

            _analyser = new Analysis(_dataStore);
            AnalysisCancellationTokenSource = new CancellationTokenSource();
            // Analysis runs on the thread pool and its task is not kept; it stops only through the
            // token that Shutdown cancels.
            Task.Run(() => _analyser.Analyse(AnalysisCancellationTokenSource.Token));

            if (ReportSettings.JobReportsEnabled)
            {
                StartJobTask();
            }
        }

        internal bool Online
        {
            get
            {
                return online;
            }

            set
            {
                online = value;
                // LastOnline is set on a freshly read copy of the stored record whether value is
                // true or false. It therefore marks the last state change, not only the last time
                // the machine came online.
                var info = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
                if (info != null)
                {
                    info.LastOnline = DateTime.Now;
                    _dataStore.Information.FindOneAndReplaceAsync<SmartBinderInfo>(doc => doc.Id == info.Id, info);
                }
                if (_collector != null)
                {
                    _collector.SetOnline(value);
                }

                var state = Online ? "Online" : "Offline";
                _dataStore.Log.Info(SerialNumber + ":" + state);
            }
        }

        public string CurrentLogfile
        {
            get
            {
                // Newest processed logfile by FileStarted, or "None" when no logfile has been
                // processed. TimeofLastData reads LastRecord from the same record.
                var lastRecord = _dataStore.ProcessedLogfiles.All<LogFileRecord>().OrderByDescending(f => f.FileStarted).FirstOrDefault();
                if (lastRecord == null)
                {
                    return "None";
                }
                return lastRecord.LogFile.ToString();
            }
        }

        public string TimeofLastData
        {
            get
            {
                var lastRecord = _dataStore.ProcessedLogfiles.All<LogFileRecord>().OrderByDescending(f => f.FileStarted).FirstOrDefault();
                if (lastRecord == null)
                {
                    return "None";
                }
                return lastRecord.LastRecord.ToString();
            }
        }

        public string ProxyAddress
        {
            get
            {
                return _proxyAddress;
            }

            set
            {
                _proxyAddress = value;
                // With proxy use on, the empty subscriber details give way to the new proxy
                // address, which gets a new collector. Without proxy use, the address is empty and
                // nothing happens.
                ConnectTo(string.Empty, string.Empty);
            }
        }

        public string DisplayName
        {
            get
            {
                return Information.DisplayName;
            }

            set
            {
                var oldName = Information.DisplayName;

                Information.DisplayName = value;
                // Both the in-memory Information and a freshly read copy are changed, and the copy
                // is what gets written back.
                var info = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
                if (info != null)
                {
                    info.DisplayName = value;
                    _dataStore.Information.FindOneAndReplaceAsync<SmartBinderInfo>(doc => doc.Id == info.Id, info);
                }

                _dataStore.Log.Info("Name changed from '" + oldName + "' to '" + Information.DisplayName + "' for " + Information.SerialNumber);
            }
        }

        public SmartDataStore DataStore
        {
            get
            {
                return _dataStore;
            }
        }

        internal void ConnectTo(string subscriberAddress, string subscriberPort)
        {
            var address = _useProxy ? _proxyAddress : subscriberAddress;

            // An empty address, such as a call without proxy use and with no subscriber, leaves
            // the collector and online state untouched.
            if (address != string.Empty)
            {
                // A new address, such as a changed proxy, takes a new collector.
                if (_collector?.SocketAddress != address)
                {
                    // With no collector yet, the null-conditional comparison gives null against a
                    // non-empty address, so a first collector is always made. An existing
                    // collector is set offline before it is replaced.
                    _collector?.SetOnline(false);
                    _dataStore.Log.Debug("Connect " + SerialNumber + " to: " + address + ", using proxy " + _proxyAddress);
                    _collector = new DataCollector(address, _dataStore);
                }
                // Online is set on every non-empty call, even when the address is unchanged, which
                // also refreshes LastOnline.
                Online = true;
            }
        }

        internal void Shutdown()
        {
            // Cancels only the analysis loop; a job task has its own token and stops through
            // StopJobTask.
            AnalysisCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// True from StartJobTask until StopJobTask, whether or not the task itself has finished or
        /// faulted.
        /// </summary>
        public bool JobTaskRunning { get { return jobTask != null; } }

        public void StopJobTask()
        {
            if (JobTaskRunning)
            {
                tokenSource.Cancel();

                _dataStore.Log.Info("Stopped Job task");
                // The reference is cleared right after the cancel request, without waiting for the
                // task to end.
                jobTask = null;
            }
        }

        public void StartJobTask()
        {
            if (!JobTaskRunning)
            {
                tokenSource = new CancellationTokenSource();
                var DB = client.GetDatabase(SerialNumber);
                // JobReportRunner gets the machine's database, named by its serial number, along
                // with this object and the current job reports folder. The returned task is
                // started explicitly below, and the continuation logs only faults.
                jobTask = ReportRunner.JobReportRunner(DB, this, ReportSettings.JobReportsLocation, tokenSource.Token);
                jobTask.ContinueWith(t => _dataStore.Log.Error("Job task failed", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                jobTask.Start();

                _dataStore.Log.Info("Started Job task");
            }
        }

        public void UpdateReportSettings(string jobLocation, bool jobEnable, string timedLocation)
        {
            // Set first, as a job task started below writes to it.
            ReportSettings.JobReportsLocation = jobLocation;
            // The job task is started or stopped only when the enabled flag changes. Changing only
            // the folder leaves a running task as it is.
            if (ReportSettings.JobReportsEnabled != jobEnable)
            {
                if (jobEnable)
                {
                    StartJobTask();
                }
                else
                {
                    StopJobTask();
                }
            }

            ReportSettings.JobReportsEnabled = jobEnable;
            ReportSettings.TimedReportsLocation = timedLocation;

            // All three settings are written back as a replacement of the stored document with the
            // same Id.
            _dataStore.ReportSettings.FindOneAndReplaceAsync<ReportInfo>(doc => doc.Id == ReportSettings.Id, ReportSettings);
        }
    }
}
