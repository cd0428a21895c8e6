/*
 * Lists the machines found in MongoDB at start, each wrapped in a Smartbinder, and shows the
 * selected machine's status, five report grids, report settings and scheduled reports. Choosing a
 * machine in the list fills every panel; the designer's 2000 ms timer then refreshes its status
 * labels and calls UpdateTable on its cached reports, while the range and live buttons rebind the
 * grids. _binders and machineList hold the same binders, and connecting can swap one for another
 * in both. Scheduled reports are stored and looked up by machine serial number, and a window
 * message from another process can start a timed report run.
 */
using IBIS.Logging;
using Microsoft.Win32.TaskScheduler;
using MongoDB.Driver;
using SmartReports.Reports;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports
{
    /// <summary>
    /// Main window: the machines found in MongoDB, one Smartbinder each, and the selected
    /// machine's connection, reports, report settings and scheduled reports.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// One logger, passed to every Smartbinder the form builds.
        /// </summary>
        private readonly Logger _log = new Logger();
        private readonly IMongoClient _client;
        /// <summary>
        /// Holds the same binders as machineList.Items; connectButton_Click and WndProc look
        /// machines up here by SerialNumber.
        /// </summary>
        private readonly List<Smartbinder> _binders = new List<Smartbinder>();
        /// <summary>
        /// Filled by ReportsOf on first use, so the timer refresh and the grid rebinding work on
        /// the same report instances.
        /// </summary>
        private readonly Dictionary<Smartbinder, ISmartReport[]> _reports = new Dictionary<Smartbinder, ISmartReport[]>();

        public Form1()
        {
            InitializeComponent();
            // One client serves both the machine lookup and every binder.
            _client = new MongoClient(ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString);
            // The list shows each Smartbinder's DisplayName property as its text.
            machineList.DisplayMember = "DisplayName";
            foreach (var serial in new MachineDb(_client).KnownMachines())
            {
                AddMachine(new Smartbinder(_client, serial, _log));
            }
        }

        /// <summary>
        /// Null when no machine is selected.
        /// </summary>
        private Smartbinder Selected => machineList.SelectedItem as Smartbinder;

        private void AddMachine(Smartbinder binder)
        {
            _binders.Add(binder);
            machineList.Items.Add(binder);
        }

        /// <summary>
        /// An NSnnn identity is machine SBnnn reached through the proxy. A listed machine that is
        /// not on the proxy yet is shut down and replaced by one built from the NS identity.
        /// </summary>
        private void connectButton_Click(object sender, EventArgs e)
        {
            var identity = identityBox.Text.Trim();
            if (identity == string.Empty)
            {
                return;
            }
            // For example, "NS012" is looked up as "SB012", while "SB012" is used as typed; a new
            // binder is still built from the identity as typed.
            var serial = identity.StartsWith("NS") ? "SB" + identity.Substring(2) : identity;
            var binder = _binders.FirstOrDefault(b => b.SerialNumber == serial);
            // Replacement happens only when an NS identity matches a listed binder whose
            // Information.UseProxy is false, for example typing NS012 while SB012 is listed
            // without the proxy; in any other case a matching binder is reused as it is.
            var replaced = binder != null && identity != serial && !binder.Information.UseProxy ? binder : null;
            if (replaced != null)
            {
                // Same order as on form closing: set offline, then shut down.
                replaced.Online = false;
                replaced.Shutdown();
                binder = null;
            }
            if (binder == null)
            {
                binder = new Smartbinder(_client, identity, _log);
                if (replaced == null)
                {
                    AddMachine(binder);
                }
                else
                {
                    // Swapped in place, so the machine keeps its list position.
                    _binders[_binders.IndexOf(replaced)] = binder;
                    machineList.Items[machineList.Items.IndexOf(replaced)] = binder;
                }
                // Only a newly built binder takes the proxy text here; others change only through
                // Set proxy.
                if (proxyBox.Text.Trim() != string.Empty)
                {
                    binder.ProxyAddress = proxyBox.Text.Trim();
                }
            }
            // New and reused binders alike connect to the typed address; setting SelectedItem then
            // fills the panels through machineList_SelectedIndexChanged.
            binder.ConnectTo(addressBox.Text.Trim(), string.Empty);
            machineList.SelectedItem = binder;
        }

        private void proxyButton_Click(object sender, EventArgs e)
        {
            foreach (var binder in _binders)
            {
                binder.ProxyAddress = proxyBox.Text.Trim();
            }
        }

        private void renameButton_Click(object sender, EventArgs e)
        {
            var binder = Selected;
            if (binder != null)
            {
                binder.DisplayName = nameBox.Text;
                // Writing the item back makes the ListBox redraw its text with the new
                // DisplayName.
                machineList.Items[machineList.SelectedIndex] = binder;
            }
        }

        private void machineList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var binder = Selected;
            if (binder == null)
            {
                return;
            }
            nameBox.Text = binder.DisplayName;
            RefreshMachine();
            // A newly selected machine starts on the live tables.
            ShowTables(report => report.GetTable);
            jobReportsCheck.Checked = binder.ReportSettings.JobReportsEnabled;
            jobLocationBox.Text = binder.ReportSettings.JobReportsLocation;
            timedLocationBox.Text = binder.ReportSettings.TimedReportsLocation;
            ShowScheduledReports();
        }

        private void saveSettingsButton_Click(object sender, EventArgs e)
        {
            Selected?.UpdateReportSettings(jobLocationBox.Text, jobReportsCheck.Checked, timedLocationBox.Text);
        }

        private void ShowScheduledReports()
        {
            scheduleList.Items.Clear();
            // Rebuilt from the scheduler after every add, change and delete, so the list shows
            // what ReportScheduler holds.
            foreach (var report in ReportScheduler.GetCurrentReports(Selected.SerialNumber))
            {
                scheduleList.Items.Add(report);
            }
        }

        private void scheduleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (scheduleList.SelectedItem is Report report)
            {
                reportNameBox.Text = report.Name;
                reportTimePicker.Value = DateTime.Today + report.Time;
                hoursUpDown.Value = report.Hours;
                for (int day = 0; day < daysList.Items.Count; day++)
                {
                    // List index n is flag bit 1 << n: index 0, Sunday, is 1, and index 3,
                    // Wednesday, is 8.
                    daysList.SetItemChecked(day, report.Days.HasFlag((DaysOfTheWeek)(1 << day)));
                }
                reportEnabledCheck.Checked = report.Enabled;
            }
        }

        /// <summary>
        /// The report in the fields; the days are listed from Sunday, the lowest flag.
        /// </summary>
        private Report ReportInFields() => new Report
        {
            Name = reportNameBox.Text,
            Enabled = reportEnabledCheck.Checked,
            Time = new TimeSpan(reportTimePicker.Value.Hour, reportTimePicker.Value.Minute, 0),
            Days = (DaysOfTheWeek)daysList.CheckedIndices.Cast<int>().Sum(day => 1 << day),
            Hours = (int)hoursUpDown.Value,
        };

        private void addReportButton_Click(object sender, EventArgs e)
        {
            var report = ReportInFields();
            ReportScheduler.AddReport(report, Selected.SerialNumber);
            // SetEnabled is called only when the report from the fields has Enabled false.
            if (!report.Enabled)
            {
                ReportScheduler.SetEnabled(report, Selected.SerialNumber);
            }
            ShowScheduledReports();
        }

        private void changeReportButton_Click(object sender, EventArgs e)
        {
            var report = ReportInFields();
            // Both calls get the report rebuilt from the fields, not the selected list item, so
            // edited fields are what get applied.
            ReportScheduler.UpdateTrigger(report, Selected.SerialNumber);
            ReportScheduler.SetEnabled(report, Selected.SerialNumber);
            ShowScheduledReports();
        }

        private void deleteReportButton_Click(object sender, EventArgs e)
        {
            // The report to delete is likewise built from the fields, not taken from the selected
            // list item.
            ReportScheduler.DeleteReport(ReportInFields(), Selected.SerialNumber);
            ShowScheduledReports();
        }

        /// <summary>
        /// Messages from a second start of the program (see Program.Main).
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                Show();
                WindowState = FormWindowState.Normal;
                BringToFront();
            }
            else if (m.Msg == NativeMethods.WM_CREATEREPORT)
            {
                // WParam holds the end time's ticks, LParam the machine number in its high 32 bits
                // and the hours in its low 32 bits.
                var time = new TimeSpan(m.WParam.ToInt64());
                var machineAndHours = m.LParam.ToInt64();
                // For example, LParam 0x0000000C00000008 gives machine 12, serial "SB012", and 8
                // hours; the "000" format pads to three digits.
                var serial = "SB" + (machineAndHours >> 32).ToString("000");
                var binder = _binders.FirstOrDefault(b => b.SerialNumber == serial);
                // A serial with no listed binder leaves the message without effect.
                if (binder != null)
                {
                    ReportRunner.TimeReportRunner(binder, time, (int)(machineAndHours & 0xFFFFFFFF));
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private void rangeButton_Click(object sender, EventArgs e)
        {
            // Whole local days: From 3 Jan and To 5 Jan give local midnight of 3 Jan to local
            // midnight of 6 Jan, converted to UTC, so the To day is included.
            var fromUtc = fromPicker.Value.Date.ToUniversalTime();
            var toUtc = toPicker.Value.Date.AddDays(1).ToUniversalTime();
            ShowTables(report => report.GetData(fromUtc, toUtc));
        }

        private void liveButton_Click(object sender, EventArgs e)
        {
            ShowTables(report => report.GetTable);
        }

        /// <summary>
        /// One instance of each report per machine, in the order of the tabs.
        /// </summary>
        private ISmartReport[] ReportsOf(Smartbinder binder)
        {
            if (!_reports.TryGetValue(binder, out var reports))
            {
                var store = binder.DataStore;
                // The order must match the grids array in ShowTables, which pairs report i with
                // grid i.
                reports = new ISmartReport[] { new OutputReport(store), new JobReport(store), new ErrorReport(store), new RunReport(store), new ReprintReport(store) };
                _reports[binder] = reports;
            }
            return reports;
        }

        /// <summary>
        /// Shows a table of each of the selected machine's reports.
        /// </summary>
        private void ShowTables(Func<ISmartReport, DataTable> table)
        {
            var binder = Selected;
            if (binder == null)
            {
                return;
            }
            var grids = new[] { outputGrid, jobsGrid, errorsGrid, runTimesGrid, reprintsGrid };
            var reports = ReportsOf(binder);
            for (int i = 0; i < reports.Length; i++)
            {
                // Tag is set before DataSource because binding raises DataBindingComplete, whose
                // handler reads the report from Tag.
                grids[i].Tag = reports[i];
                grids[i].DataSource = table(reports[i]);
            }
        }

        /// <summary>
        /// Gives the columns, each time they are made, the format and sizing that the report
        /// defines.
        /// </summary>
        private void reportGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            var grid = (DataGridView)sender;
            foreach (var definition in ((ISmartReport)grid.Tag).ColumnDefinitions)
            {
                // Each definition's DisplayName has to match a column name of the bound table, or
                // the indexer yields no column.
                var column = grid.Columns[definition.DisplayName];
                column.DefaultCellStyle.Format = definition.FormatDefinition;
                column.AutoSizeMode = definition.ColumnAutoSizeMode;
            }
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            RefreshMachine();
        }

        private void RefreshMachine()
        {
            var binder = Selected;
            if (binder != null)
            {
                // Runs on each timer tick and on each selection change, for the selected machine
                // only.
                onlineLabel.Text = binder.Online ? "Online" : "Offline";
                currentLogfileLabel.Text = "Log file: " + binder.CurrentLogfile;
                lastDataLabel.Text = "Last data: " + binder.TimeofLastData;
                foreach (var report in ReportsOf(binder))
                {
                    report.UpdateTable();
                }
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every binder is set offline and shut down before the window closes.
            foreach (var binder in _binders)
            {
                binder.Online = false;
                binder.Shutdown();
            }
        }
    }
}
