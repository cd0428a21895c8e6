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
            this.outputGrid = new System.Windows.Forms.DataGridView();
            this.jobsGrid = new System.Windows.Forms.DataGridView();
            this.errorsGrid = new System.Windows.Forms.DataGridView();
            this.runTimesGrid = new System.Windows.Forms.DataGridView();
            this.reprintsGrid = new System.Windows.Forms.DataGridView();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.machinePanel.SuspendLayout();
            this.reportTabs.SuspendLayout();
            this.outputPage.SuspendLayout();
            this.jobsPage.SuspendLayout();
            this.errorsPage.SuspendLayout();
            this.runTimesPage.SuspendLayout();
            this.reprintsPage.SuspendLayout();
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
        internal System.Windows.Forms.DataGridView outputGrid;
        internal System.Windows.Forms.DataGridView jobsGrid;
        internal System.Windows.Forms.DataGridView errorsGrid;
        internal System.Windows.Forms.DataGridView runTimesGrid;
        internal System.Windows.Forms.DataGridView reprintsGrid;
        internal System.Windows.Forms.Timer refreshTimer;
    }
}
