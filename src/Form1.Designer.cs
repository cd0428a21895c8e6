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
            this.machineList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // machineList
            // 
            this.machineList.Dock = System.Windows.Forms.DockStyle.Left;
            this.machineList.Name = "machineList";
            this.machineList.Size = new System.Drawing.Size(160, 600);
            this.machineList.TabIndex = 0;
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.machineList);
            this.Name = "Form1";
            this.Text = "SmartReports";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        internal System.Windows.Forms.ListBox machineList;
    }
}
