namespace SmartReports
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.machineList = new System.Windows.Forms.ListBox();
            this.machinePanel = new System.Windows.Forms.Panel();
            this.identityLabel = new System.Windows.Forms.Label();
            this.identityBox = new System.Windows.Forms.TextBox();
            this.addressLabel = new System.Windows.Forms.Label();
            this.addressBox = new System.Windows.Forms.TextBox();
            this.connectButton = new System.Windows.Forms.Button();
            this.proxyLabel = new System.Windows.Forms.Label();
            this.proxyBox = new System.Windows.Forms.TextBox();
            this.proxyButton = new System.Windows.Forms.Button();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameBox = new System.Windows.Forms.TextBox();
            this.renameButton = new System.Windows.Forms.Button();
            this.onlineLabel = new System.Windows.Forms.Label();
            this.currentLogfileLabel = new System.Windows.Forms.Label();
            this.lastDataLabel = new System.Windows.Forms.Label();
            this.fromLabel = new System.Windows.Forms.Label();
            this.fromPicker = new System.Windows.Forms.DateTimePicker();
            this.toLabel = new System.Windows.Forms.Label();
            this.toPicker = new System.Windows.Forms.DateTimePicker();
            this.rangeButton = new System.Windows.Forms.Button();
            this.liveButton = new System.Windows.Forms.Button();
            this.reportTabs = new System.Windows.Forms.TabControl();
            this.outputPage = new System.Windows.Forms.TabPage();
            this.jobsPage = new System.Windows.Forms.TabPage();
            this.errorsPage = new System.Windows.Forms.TabPage();
            this.runTimesPage = new System.Windows.Forms.TabPage();
            this.reprintsPage = new System.Windows.Forms.TabPage();
            this.settingsPage = new System.Windows.Forms.TabPage();
            this.schedulePage = new System.Windows.Forms.TabPage();
            this.outputGrid = new System.Windows.Forms.DataGridView();
            this.jobsGrid = new System.Windows.Forms.DataGridView();
            this.errorsGrid = new System.Windows.Forms.DataGridView();
            this.runTimesGrid = new System.Windows.Forms.DataGridView();
            this.reprintsGrid = new System.Windows.Forms.DataGridView();
            this.jobReportsCheck = new System.Windows.Forms.CheckBox();
            this.jobLocationLabel = new System.Windows.Forms.Label();
            this.jobLocationBox = new System.Windows.Forms.TextBox();
            this.timedLocationLabel = new System.Windows.Forms.Label();
            this.timedLocationBox = new System.Windows.Forms.TextBox();
            this.saveSettingsButton = new System.Windows.Forms.Button();
            this.scheduleList = new System.Windows.Forms.ListBox();
            this.reportNameLabel = new System.Windows.Forms.Label();
            this.reportNameBox = new System.Windows.Forms.TextBox();
            this.reportTimeLabel = new System.Windows.Forms.Label();
            this.reportTimePicker = new System.Windows.Forms.DateTimePicker();
            this.hoursLabel = new System.Windows.Forms.Label();
            this.hoursUpDown = new System.Windows.Forms.NumericUpDown();
            this.daysList = new System.Windows.Forms.CheckedListBox();
            this.reportEnabledCheck = new System.Windows.Forms.CheckBox();
            this.addReportButton = new System.Windows.Forms.Button();
            this.changeReportButton = new System.Windows.Forms.Button();
            this.deleteReportButton = new System.Windows.Forms.Button();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.machinePanel.SuspendLayout();
            this.reportTabs.SuspendLayout();
            this.outputPage.SuspendLayout();
            this.jobsPage.SuspendLayout();
            this.errorsPage.SuspendLayout();
            this.runTimesPage.SuspendLayout();
            this.reprintsPage.SuspendLayout();
            this.settingsPage.SuspendLayout();
            this.schedulePage.SuspendLayout();
            this.SuspendLayout();
            // 
            // machineList
            // 
            this.machineList.SelectedIndexChanged += new System.EventHandler(this.machineList_SelectedIndexChanged);
            this.machineList.Dock = System.Windows.Forms.DockStyle.Left;
            this.machineList.IntegralHeight = false;
            this.machineList.Size = new System.Drawing.Size(160, 700);
            this.machineList.Name = "machineList";
            // 
            // machinePanel
            // 
            this.machinePanel.Controls.Add(this.identityLabel);
            this.machinePanel.Controls.Add(this.identityBox);
            this.machinePanel.Controls.Add(this.addressLabel);
            this.machinePanel.Controls.Add(this.addressBox);
            this.machinePanel.Controls.Add(this.connectButton);
            this.machinePanel.Controls.Add(this.proxyLabel);
            this.machinePanel.Controls.Add(this.proxyBox);
            this.machinePanel.Controls.Add(this.proxyButton);
            this.machinePanel.Controls.Add(this.nameLabel);
            this.machinePanel.Controls.Add(this.nameBox);
            this.machinePanel.Controls.Add(this.renameButton);
            this.machinePanel.Controls.Add(this.onlineLabel);
            this.machinePanel.Controls.Add(this.currentLogfileLabel);
            this.machinePanel.Controls.Add(this.lastDataLabel);
            this.machinePanel.Controls.Add(this.fromLabel);
            this.machinePanel.Controls.Add(this.fromPicker);
            this.machinePanel.Controls.Add(this.toLabel);
            this.machinePanel.Controls.Add(this.toPicker);
            this.machinePanel.Controls.Add(this.rangeButton);
            this.machinePanel.Controls.Add(this.liveButton);
            this.machinePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.machinePanel.Size = new System.Drawing.Size(940, 94);
            this.machinePanel.Name = "machinePanel";
            // 
            // identityLabel
            // 
            this.identityLabel.AutoSize = true;
            this.identityLabel.Location = new System.Drawing.Point(8, 10);
            this.identityLabel.Text = "Identity";
            this.identityLabel.Name = "identityLabel";
            // 
            // identityBox
            // 
            this.identityBox.Location = new System.Drawing.Point(60, 6);
            this.identityBox.Size = new System.Drawing.Size(80, 20);
            this.identityBox.Name = "identityBox";
            // 
            // addressLabel
            // 
            this.addressLabel.AutoSize = true;
            this.addressLabel.Location = new System.Drawing.Point(150, 10);
            this.addressLabel.Text = "Address";
            this.addressLabel.Name = "addressLabel";
            // 
            // addressBox
            // 
            this.addressBox.Location = new System.Drawing.Point(205, 6);
            this.addressBox.Size = new System.Drawing.Size(110, 20);
            this.addressBox.Name = "addressBox";
            // 
            // connectButton
            // 
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            this.connectButton.Location = new System.Drawing.Point(320, 4);
            this.connectButton.Size = new System.Drawing.Size(75, 24);
            this.connectButton.Text = "Connect";
            this.connectButton.Name = "connectButton";
            // 
            // proxyLabel
            // 
            this.proxyLabel.AutoSize = true;
            this.proxyLabel.Location = new System.Drawing.Point(410, 10);
            this.proxyLabel.Text = "Proxy";
            this.proxyLabel.Name = "proxyLabel";
            // 
            // proxyBox
            // 
            this.proxyBox.Location = new System.Drawing.Point(450, 6);
            this.proxyBox.Size = new System.Drawing.Size(110, 20);
            this.proxyBox.Name = "proxyBox";
            // 
            // proxyButton
            // 
            this.proxyButton.Click += new System.EventHandler(this.proxyButton_Click);
            this.proxyButton.Location = new System.Drawing.Point(565, 4);
            this.proxyButton.Size = new System.Drawing.Size(75, 24);
            this.proxyButton.Text = "Set proxy";
            this.proxyButton.Name = "proxyButton";
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(8, 40);
            this.nameLabel.Text = "Name";
            this.nameLabel.Name = "nameLabel";
            // 
            // nameBox
            // 
            this.nameBox.Location = new System.Drawing.Point(60, 36);
            this.nameBox.Size = new System.Drawing.Size(80, 20);
            this.nameBox.Name = "nameBox";
            // 
            // renameButton
            // 
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            this.renameButton.Location = new System.Drawing.Point(145, 34);
            this.renameButton.Size = new System.Drawing.Size(75, 24);
            this.renameButton.Text = "Rename";
            this.renameButton.Name = "renameButton";
            // 
            // onlineLabel
            // 
            this.onlineLabel.AutoSize = true;
            this.onlineLabel.Location = new System.Drawing.Point(235, 40);
            this.onlineLabel.Name = "onlineLabel";
            // 
            // currentLogfileLabel
            // 
            this.currentLogfileLabel.AutoSize = true;
            this.currentLogfileLabel.Location = new System.Drawing.Point(300, 40);
            this.currentLogfileLabel.Name = "currentLogfileLabel";
            // 
            // lastDataLabel
            // 
            this.lastDataLabel.AutoSize = true;
            this.lastDataLabel.Location = new System.Drawing.Point(420, 40);
            this.lastDataLabel.Name = "lastDataLabel";
            // 
            // fromLabel
            // 
            this.fromLabel.AutoSize = true;
            this.fromLabel.Location = new System.Drawing.Point(8, 70);
            this.fromLabel.Text = "From";
            this.fromLabel.Name = "fromLabel";
            // 
            // fromPicker
            // 
            this.fromPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.fromPicker.Location = new System.Drawing.Point(60, 66);
            this.fromPicker.Size = new System.Drawing.Size(110, 20);
            this.fromPicker.Name = "fromPicker";
            // 
            // toLabel
            // 
            this.toLabel.AutoSize = true;
            this.toLabel.Location = new System.Drawing.Point(180, 70);
            this.toLabel.Text = "To";
            this.toLabel.Name = "toLabel";
            // 
            // toPicker
            // 
            this.toPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toPicker.Location = new System.Drawing.Point(205, 66);
            this.toPicker.Size = new System.Drawing.Size(110, 20);
            this.toPicker.Name = "toPicker";
            // 
            // rangeButton
            // 
            this.rangeButton.Click += new System.EventHandler(this.rangeButton_Click);
            this.rangeButton.Location = new System.Drawing.Point(320, 64);
            this.rangeButton.Size = new System.Drawing.Size(75, 24);
            this.rangeButton.Text = "Show range";
            this.rangeButton.Name = "rangeButton";
            // 
            // liveButton
            // 
            this.liveButton.Click += new System.EventHandler(this.liveButton_Click);
            this.liveButton.Location = new System.Drawing.Point(400, 64);
            this.liveButton.Size = new System.Drawing.Size(75, 24);
            this.liveButton.Text = "Live";
            this.liveButton.Name = "liveButton";
            // 
            // reportTabs
            // 
            this.reportTabs.Controls.Add(this.outputPage);
            this.reportTabs.Controls.Add(this.jobsPage);
            this.reportTabs.Controls.Add(this.errorsPage);
            this.reportTabs.Controls.Add(this.runTimesPage);
            this.reportTabs.Controls.Add(this.reprintsPage);
            this.reportTabs.Controls.Add(this.settingsPage);
            this.reportTabs.Controls.Add(this.schedulePage);
            this.reportTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportTabs.Name = "reportTabs";
            // 
            // outputPage
            // 
            this.outputPage.Controls.Add(this.outputGrid);
            this.outputPage.Text = "Output";
            this.outputPage.Name = "outputPage";
            // 
            // jobsPage
            // 
            this.jobsPage.Controls.Add(this.jobsGrid);
            this.jobsPage.Text = "Jobs";
            this.jobsPage.Name = "jobsPage";
            // 
            // errorsPage
            // 
            this.errorsPage.Controls.Add(this.errorsGrid);
            this.errorsPage.Text = "Errors";
            this.errorsPage.Name = "errorsPage";
            // 
            // runTimesPage
            // 
            this.runTimesPage.Controls.Add(this.runTimesGrid);
            this.runTimesPage.Text = "Run Times";
            this.runTimesPage.Name = "runTimesPage";
            // 
            // reprintsPage
            // 
            this.reprintsPage.Controls.Add(this.reprintsGrid);
            this.reprintsPage.Text = "Reprints";
            this.reprintsPage.Name = "reprintsPage";
            // 
            // settingsPage
            // 
            this.settingsPage.Controls.Add(this.jobReportsCheck);
            this.settingsPage.Controls.Add(this.jobLocationLabel);
            this.settingsPage.Controls.Add(this.jobLocationBox);
            this.settingsPage.Controls.Add(this.timedLocationLabel);
            this.settingsPage.Controls.Add(this.timedLocationBox);
            this.settingsPage.Controls.Add(this.saveSettingsButton);
            this.settingsPage.Text = "Report settings";
            this.settingsPage.Name = "settingsPage";
            // 
            // schedulePage
            // 
            this.schedulePage.Controls.Add(this.scheduleList);
            this.schedulePage.Controls.Add(this.reportNameLabel);
            this.schedulePage.Controls.Add(this.reportNameBox);
            this.schedulePage.Controls.Add(this.reportTimeLabel);
            this.schedulePage.Controls.Add(this.reportTimePicker);
            this.schedulePage.Controls.Add(this.hoursLabel);
            this.schedulePage.Controls.Add(this.hoursUpDown);
            this.schedulePage.Controls.Add(this.daysList);
            this.schedulePage.Controls.Add(this.reportEnabledCheck);
            this.schedulePage.Controls.Add(this.addReportButton);
            this.schedulePage.Controls.Add(this.changeReportButton);
            this.schedulePage.Controls.Add(this.deleteReportButton);
            this.schedulePage.Text = "Scheduled reports";
            this.schedulePage.Name = "schedulePage";
            // 
            // outputGrid
            // 
            this.outputGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.reportGrid_DataBindingComplete);
            this.outputGrid.AllowUserToAddRows = false;
            this.outputGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputGrid.ReadOnly = true;
            this.outputGrid.Name = "outputGrid";
            // 
            // jobsGrid
            // 
            this.jobsGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.reportGrid_DataBindingComplete);
            this.jobsGrid.AllowUserToAddRows = false;
            this.jobsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jobsGrid.ReadOnly = true;
            this.jobsGrid.Name = "jobsGrid";
            // 
            // errorsGrid
            // 
            this.errorsGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.reportGrid_DataBindingComplete);
            this.errorsGrid.AllowUserToAddRows = false;
            this.errorsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorsGrid.ReadOnly = true;
            this.errorsGrid.Name = "errorsGrid";
            // 
            // runTimesGrid
            // 
            this.runTimesGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.reportGrid_DataBindingComplete);
            this.runTimesGrid.AllowUserToAddRows = false;
            this.runTimesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.runTimesGrid.ReadOnly = true;
            this.runTimesGrid.Name = "runTimesGrid";
            // 
            // reprintsGrid
            // 
            this.reprintsGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.reportGrid_DataBindingComplete);
            this.reprintsGrid.AllowUserToAddRows = false;
            this.reprintsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reprintsGrid.ReadOnly = true;
            this.reprintsGrid.Name = "reprintsGrid";
            // 
            // jobReportsCheck
            // 
            this.jobReportsCheck.AutoSize = true;
            this.jobReportsCheck.Location = new System.Drawing.Point(8, 10);
            this.jobReportsCheck.Text = "Job reports";
            this.jobReportsCheck.Name = "jobReportsCheck";
            // 
            // jobLocationLabel
            // 
            this.jobLocationLabel.AutoSize = true;
            this.jobLocationLabel.Location = new System.Drawing.Point(8, 40);
            this.jobLocationLabel.Text = "Job reports folder";
            this.jobLocationLabel.Name = "jobLocationLabel";
            // 
            // jobLocationBox
            // 
            this.jobLocationBox.Location = new System.Drawing.Point(140, 36);
            this.jobLocationBox.Size = new System.Drawing.Size(400, 20);
            this.jobLocationBox.Name = "jobLocationBox";
            // 
            // timedLocationLabel
            // 
            this.timedLocationLabel.AutoSize = true;
            this.timedLocationLabel.Location = new System.Drawing.Point(8, 70);
            this.timedLocationLabel.Text = "Timed reports folder";
            this.timedLocationLabel.Name = "timedLocationLabel";
            // 
            // timedLocationBox
            // 
            this.timedLocationBox.Location = new System.Drawing.Point(140, 66);
            this.timedLocationBox.Size = new System.Drawing.Size(400, 20);
            this.timedLocationBox.Name = "timedLocationBox";
            // 
            // saveSettingsButton
            // 
            this.saveSettingsButton.Click += new System.EventHandler(this.saveSettingsButton_Click);
            this.saveSettingsButton.Location = new System.Drawing.Point(140, 96);
            this.saveSettingsButton.Size = new System.Drawing.Size(75, 24);
            this.saveSettingsButton.Text = "Save";
            this.saveSettingsButton.Name = "saveSettingsButton";
            // 
            // scheduleList
            // 
            this.scheduleList.SelectedIndexChanged += new System.EventHandler(this.scheduleList_SelectedIndexChanged);
            this.scheduleList.Location = new System.Drawing.Point(8, 8);
            this.scheduleList.Size = new System.Drawing.Size(180, 200);
            this.scheduleList.Name = "scheduleList";
            // 
            // reportNameLabel
            // 
            this.reportNameLabel.AutoSize = true;
            this.reportNameLabel.Location = new System.Drawing.Point(200, 12);
            this.reportNameLabel.Text = "Name";
            this.reportNameLabel.Name = "reportNameLabel";
            // 
            // reportNameBox
            // 
            this.reportNameBox.Location = new System.Drawing.Point(280, 8);
            this.reportNameBox.Size = new System.Drawing.Size(150, 20);
            this.reportNameBox.Name = "reportNameBox";
            // 
            // reportTimeLabel
            // 
            this.reportTimeLabel.AutoSize = true;
            this.reportTimeLabel.Location = new System.Drawing.Point(200, 42);
            this.reportTimeLabel.Text = "End time";
            this.reportTimeLabel.Name = "reportTimeLabel";
            // 
            // reportTimePicker
            // 
            this.reportTimePicker.CustomFormat = "HH:mm";
            this.reportTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.reportTimePicker.Location = new System.Drawing.Point(280, 38);
            this.reportTimePicker.ShowUpDown = true;
            this.reportTimePicker.Size = new System.Drawing.Size(80, 20);
            this.reportTimePicker.Name = "reportTimePicker";
            // 
            // hoursLabel
            // 
            this.hoursLabel.AutoSize = true;
            this.hoursLabel.Location = new System.Drawing.Point(200, 72);
            this.hoursLabel.Text = "Hours";
            this.hoursLabel.Name = "hoursLabel";
            // 
            // hoursUpDown
            // 
            this.hoursUpDown.Location = new System.Drawing.Point(280, 68);
            this.hoursUpDown.Maximum = new decimal(new int[] { 168, 0, 0, 0 });
            this.hoursUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.hoursUpDown.Size = new System.Drawing.Size(80, 20);
            this.hoursUpDown.Value = new decimal(new int[] { 8, 0, 0, 0 });
            this.hoursUpDown.Name = "hoursUpDown";
            // 
            // daysList
            // 
            this.daysList.CheckOnClick = true;
            this.daysList.Items.AddRange(new object[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" });
            this.daysList.Location = new System.Drawing.Point(440, 8);
            this.daysList.Size = new System.Drawing.Size(120, 120);
            this.daysList.Name = "daysList";
            // 
            // reportEnabledCheck
            // 
            this.reportEnabledCheck.AutoSize = true;
            this.reportEnabledCheck.Checked = true;
            this.reportEnabledCheck.Location = new System.Drawing.Point(280, 100);
            this.reportEnabledCheck.Text = "Enabled";
            this.reportEnabledCheck.Name = "reportEnabledCheck";
            // 
            // addReportButton
            // 
            this.addReportButton.Click += new System.EventHandler(this.addReportButton_Click);
            this.addReportButton.Location = new System.Drawing.Point(200, 140);
            this.addReportButton.Size = new System.Drawing.Size(75, 24);
            this.addReportButton.Text = "Add";
            this.addReportButton.Name = "addReportButton";
            // 
            // changeReportButton
            // 
            this.changeReportButton.Click += new System.EventHandler(this.changeReportButton_Click);
            this.changeReportButton.Location = new System.Drawing.Point(280, 140);
            this.changeReportButton.Size = new System.Drawing.Size(75, 24);
            this.changeReportButton.Text = "Change";
            this.changeReportButton.Name = "changeReportButton";
            // 
            // deleteReportButton
            // 
            this.deleteReportButton.Click += new System.EventHandler(this.deleteReportButton_Click);
            this.deleteReportButton.Location = new System.Drawing.Point(360, 140);
            this.deleteReportButton.Size = new System.Drawing.Size(75, 24);
            this.deleteReportButton.Text = "Delete";
            this.deleteReportButton.Name = "deleteReportButton";
            // 
            // refreshTimer
            // 
            this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
            this.refreshTimer.Enabled = true;
            this.refreshTimer.Interval = 2000;
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.reportTabs);
            this.Controls.Add(this.machinePanel);
            this.Controls.Add(this.machineList);
            this.Name = "Form1";
            this.Text = "SmartReports";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.schedulePage.ResumeLayout(false);
            this.schedulePage.PerformLayout();
            this.settingsPage.ResumeLayout(false);
            this.settingsPage.PerformLayout();
            this.reprintsPage.ResumeLayout(false);
            this.runTimesPage.ResumeLayout(false);
            this.errorsPage.ResumeLayout(false);
            this.jobsPage.ResumeLayout(false);
            this.outputPage.ResumeLayout(false);
            this.reportTabs.ResumeLayout(false);
            this.machinePanel.ResumeLayout(false);
            this.machinePanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        internal System.Windows.Forms.ListBox machineList;
        internal System.Windows.Forms.Panel machinePanel;
        internal System.Windows.Forms.Label identityLabel;
        internal System.Windows.Forms.TextBox identityBox;
        internal System.Windows.Forms.Label addressLabel;
        internal System.Windows.Forms.TextBox addressBox;
        internal System.Windows.Forms.Button connectButton;
        internal System.Windows.Forms.Label proxyLabel;
        internal System.Windows.Forms.TextBox proxyBox;
        internal System.Windows.Forms.Button proxyButton;
        internal System.Windows.Forms.Label nameLabel;
        internal System.Windows.Forms.TextBox nameBox;
        internal System.Windows.Forms.Button renameButton;
        internal System.Windows.Forms.Label onlineLabel;
        internal System.Windows.Forms.Label currentLogfileLabel;
        internal System.Windows.Forms.Label lastDataLabel;
        internal System.Windows.Forms.Label fromLabel;
        internal System.Windows.Forms.DateTimePicker fromPicker;
        internal System.Windows.Forms.Label toLabel;
        internal System.Windows.Forms.DateTimePicker toPicker;
        internal System.Windows.Forms.Button rangeButton;
        internal System.Windows.Forms.Button liveButton;
        internal System.Windows.Forms.TabControl reportTabs;
        internal System.Windows.Forms.TabPage outputPage;
        internal System.Windows.Forms.TabPage jobsPage;
        internal System.Windows.Forms.TabPage errorsPage;
        internal System.Windows.Forms.TabPage runTimesPage;
        internal System.Windows.Forms.TabPage reprintsPage;
        internal System.Windows.Forms.TabPage settingsPage;
        internal System.Windows.Forms.TabPage schedulePage;
        internal System.Windows.Forms.DataGridView outputGrid;
        internal System.Windows.Forms.DataGridView jobsGrid;
        internal System.Windows.Forms.DataGridView errorsGrid;
        internal System.Windows.Forms.DataGridView runTimesGrid;
        internal System.Windows.Forms.DataGridView reprintsGrid;
        internal System.Windows.Forms.CheckBox jobReportsCheck;
        internal System.Windows.Forms.Label jobLocationLabel;
        internal System.Windows.Forms.TextBox jobLocationBox;
        internal System.Windows.Forms.Label timedLocationLabel;
        internal System.Windows.Forms.TextBox timedLocationBox;
        internal System.Windows.Forms.Button saveSettingsButton;
        internal System.Windows.Forms.ListBox scheduleList;
        internal System.Windows.Forms.Label reportNameLabel;
        internal System.Windows.Forms.TextBox reportNameBox;
        internal System.Windows.Forms.Label reportTimeLabel;
        internal System.Windows.Forms.DateTimePicker reportTimePicker;
        internal System.Windows.Forms.Label hoursLabel;
        internal System.Windows.Forms.NumericUpDown hoursUpDown;
        internal System.Windows.Forms.CheckedListBox daysList;
        internal System.Windows.Forms.CheckBox reportEnabledCheck;
        internal System.Windows.Forms.Button addReportButton;
        internal System.Windows.Forms.Button changeReportButton;
        internal System.Windows.Forms.Button deleteReportButton;
        internal System.Windows.Forms.Timer refreshTimer;
    }
}
