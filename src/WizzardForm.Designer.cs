namespace ImportCommServDB
{
    partial class WizzardForm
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbOpen = new System.Windows.Forms.ToolStripButton();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator0 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbConnect = new System.Windows.Forms.ToolStripButton();
            this.tsbDetails = new System.Windows.Forms.ToolStripButton();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbBackup = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbNewTask = new System.Windows.Forms.ToolStripButton();
            this.tsbEditTask = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteTask = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbRun = new System.Windows.Forms.ToolStripButton();
            this.tsbRunAll = new System.Windows.Forms.ToolStripButton();
            this.tsbStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSaveLog = new System.Windows.Forms.ToolStripButton();
            this.tsbClearLog = new System.Windows.Forms.ToolStripButton();
            this.tsbCopyLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAbout = new System.Windows.Forms.ToolStripButton();
            this.pnlServer = new System.Windows.Forms.Panel();
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblInstance = new System.Windows.Forms.Label();
            this.txtInstance = new System.Windows.Forms.TextBox();
            this.picConnected = new System.Windows.Forms.PictureBox();
            this.lblCommNet = new System.Windows.Forms.Label();
            this.dgvCommCells = new System.Windows.Forms.DataGridView();
            this.dgvTasks = new System.Windows.Forms.DataGridView();
            this.lvLog = new System.Windows.Forms.ListView();
            this.columnTime = new System.Windows.Forms.ColumnHeader();
            this.columnSeverity = new System.Windows.Forms.ColumnHeader();
            this.columnMessage = new System.Windows.Forms.ColumnHeader();
            this.columnStatus = new System.Windows.Forms.ColumnHeader();
            this.dgvDetails = new System.Windows.Forms.DataGridView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tspProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.toolStrip.SuspendLayout();
            this.pnlServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picConnected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCommCells)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetails)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOpen,
            this.tsbSave,
            this.tsbSaveAs,
            this.toolStripSeparator0,
            this.tsbConnect,
            this.tsbDetails,
            this.tsbRefresh,
            this.tsbBackup,
            this.toolStripSeparator1,
            this.tsbNewTask,
            this.tsbEditTask,
            this.tsbDeleteTask,
            this.tsbDeleteAll,
            this.toolStripSeparator2,
            this.tsbRun,
            this.tsbRunAll,
            this.tsbStop,
            this.toolStripSeparator3,
            this.tsbSettings,
            this.toolStripSeparator4,
            this.tsbSaveLog,
            this.tsbClearLog,
            this.tsbCopyLog,
            this.toolStripSeparator5,
            this.tsbAbout});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(784, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // tsbOpen
            // 
            this.tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbOpen.Image = global::ImportCommServDB.Properties.Resources.open;
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Size = new System.Drawing.Size(23, 22);
            this.tsbOpen.Text = "Open task file";
            this.tsbOpen.Click += new System.EventHandler(this.tsbOpen_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSave.Image = global::ImportCommServDB.Properties.Resources.save;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new System.Drawing.Size(23, 22);
            this.tsbSave.Text = "Save task file";
            this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
            // 
            // tsbSaveAs
            // 
            this.tsbSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSaveAs.Image = global::ImportCommServDB.Properties.Resources.save_as;
            this.tsbSaveAs.Name = "tsbSaveAs";
            this.tsbSaveAs.Size = new System.Drawing.Size(23, 22);
            this.tsbSaveAs.Text = "Save task file as";
            this.tsbSaveAs.Click += new System.EventHandler(this.tsbSaveAs_Click);
            // 
            // toolStripSeparator0
            // 
            this.toolStripSeparator0.Name = "toolStripSeparator0";
            // 
            // tsbConnect
            // 
            this.tsbConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbConnect.Image = global::ImportCommServDB.Properties.Resources.connect;
            this.tsbConnect.Name = "tsbConnect";
            this.tsbConnect.Size = new System.Drawing.Size(23, 22);
            this.tsbConnect.Text = "Connect to CommNet SQL server";
            this.tsbConnect.Click += new System.EventHandler(this.tsbConnect_Click);
            // 
            // tsbDetails
            // 
            this.tsbDetails.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDetails.Image = global::ImportCommServDB.Properties.Resources.connect_database;
            this.tsbDetails.Name = "tsbDetails";
            this.tsbDetails.Size = new System.Drawing.Size(23, 22);
            this.tsbDetails.Text = "CommNet database details";
            this.tsbDetails.Click += new System.EventHandler(this.tsbDetails_Click);
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRefresh.Image = global::ImportCommServDB.Properties.Resources.refresh;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(23, 22);
            this.tsbRefresh.Text = "Refresh CommNet information";
            this.tsbRefresh.Click += new System.EventHandler(this.tsbRefresh_Click);
            // 
            // tsbBackup
            // 
            this.tsbBackup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbBackup.Image = global::ImportCommServDB.Properties.Resources.backup_database;
            this.tsbBackup.Name = "tsbBackup";
            this.tsbBackup.Size = new System.Drawing.Size(23, 22);
            this.tsbBackup.Text = "Back up CommNet database";
            this.tsbBackup.Click += new System.EventHandler(this.tsbBackup_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsbNewTask
            // 
            this.tsbNewTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbNewTask.Image = global::ImportCommServDB.Properties.Resources.task_new;
            this.tsbNewTask.Name = "tsbNewTask";
            this.tsbNewTask.Size = new System.Drawing.Size(23, 22);
            this.tsbNewTask.Text = "New task";
            this.tsbNewTask.Click += new System.EventHandler(this.tsbNewTask_Click);
            // 
            // tsbEditTask
            // 
            this.tsbEditTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbEditTask.Image = global::ImportCommServDB.Properties.Resources.task_edit;
            this.tsbEditTask.Name = "tsbEditTask";
            this.tsbEditTask.Size = new System.Drawing.Size(23, 22);
            this.tsbEditTask.Text = "Edit task";
            this.tsbEditTask.Click += new System.EventHandler(this.tsbEditTask_Click);
            // 
            // tsbDeleteTask
            // 
            this.tsbDeleteTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteTask.Image = global::ImportCommServDB.Properties.Resources.task_delete;
            this.tsbDeleteTask.Name = "tsbDeleteTask";
            this.tsbDeleteTask.Size = new System.Drawing.Size(23, 22);
            this.tsbDeleteTask.Text = "Delete task";
            this.tsbDeleteTask.Click += new System.EventHandler(this.tsbDeleteTask_Click);
            // 
            // tsbDeleteAll
            // 
            this.tsbDeleteAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteAll.Image = global::ImportCommServDB.Properties.Resources.task_delete_all;
            this.tsbDeleteAll.Name = "tsbDeleteAll";
            this.tsbDeleteAll.Size = new System.Drawing.Size(23, 22);
            this.tsbDeleteAll.Text = "Delete all tasks";
            this.tsbDeleteAll.Click += new System.EventHandler(this.tsbDeleteAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // tsbRun
            // 
            this.tsbRun.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRun.Image = global::ImportCommServDB.Properties.Resources.task_run;
            this.tsbRun.Name = "tsbRun";
            this.tsbRun.Size = new System.Drawing.Size(23, 22);
            this.tsbRun.Text = "Run selected task";
            this.tsbRun.Click += new System.EventHandler(this.tsbRun_Click);
            // 
            // tsbRunAll
            // 
            this.tsbRunAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRunAll.Image = global::ImportCommServDB.Properties.Resources.task_run_all;
            this.tsbRunAll.Name = "tsbRunAll";
            this.tsbRunAll.Size = new System.Drawing.Size(23, 22);
            this.tsbRunAll.Text = "Run all waiting tasks";
            this.tsbRunAll.Click += new System.EventHandler(this.tsbRunAll_Click);
            // 
            // tsbStop
            // 
            this.tsbStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbStop.Image = global::ImportCommServDB.Properties.Resources.task_stop;
            this.tsbStop.Name = "tsbStop";
            this.tsbStop.Size = new System.Drawing.Size(23, 22);
            this.tsbStop.Text = "Stop";
            this.tsbStop.Click += new System.EventHandler(this.tsbStop_Click);
            this.tsbStop.Enabled = false;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // tsbSettings
            // 
            this.tsbSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSettings.Image = global::ImportCommServDB.Properties.Resources.settings;
            this.tsbSettings.Name = "tsbSettings";
            this.tsbSettings.Size = new System.Drawing.Size(23, 22);
            this.tsbSettings.Text = "Default task values";
            this.tsbSettings.Click += new System.EventHandler(this.tsbSettings_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // tsbSaveLog
            // 
            this.tsbSaveLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSaveLog.Image = global::ImportCommServDB.Properties.Resources.save_log;
            this.tsbSaveLog.Name = "tsbSaveLog";
            this.tsbSaveLog.Size = new System.Drawing.Size(23, 22);
            this.tsbSaveLog.Text = "Save log";
            this.tsbSaveLog.Click += new System.EventHandler(this.tsbSaveLog_Click);
            // 
            // tsbClearLog
            // 
            this.tsbClearLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearLog.Image = global::ImportCommServDB.Properties.Resources.clear_log;
            this.tsbClearLog.Name = "tsbClearLog";
            this.tsbClearLog.Size = new System.Drawing.Size(23, 22);
            this.tsbClearLog.Text = "Clear log";
            this.tsbClearLog.Click += new System.EventHandler(this.tsbClearLog_Click);
            // 
            // tsbCopyLog
            // 
            this.tsbCopyLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCopyLog.Image = global::ImportCommServDB.Properties.Resources.copy;
            this.tsbCopyLog.Name = "tsbCopyLog";
            this.tsbCopyLog.Size = new System.Drawing.Size(23, 22);
            this.tsbCopyLog.Text = "Copy log";
            this.tsbCopyLog.Click += new System.EventHandler(this.tsbCopyLog_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // tsbAbout
            // 
            this.tsbAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAbout.Image = global::ImportCommServDB.Properties.Resources.glass_sm_39;
            this.tsbAbout.Name = "tsbAbout";
            this.tsbAbout.Size = new System.Drawing.Size(23, 22);
            this.tsbAbout.Text = "About";
            this.tsbAbout.Click += new System.EventHandler(this.tsbAbout_Click);
            // 
            // pnlServer
            // 
            this.pnlServer.Controls.Add(this.lblServer);
            this.pnlServer.Controls.Add(this.txtServer);
            this.pnlServer.Controls.Add(this.lblInstance);
            this.pnlServer.Controls.Add(this.txtInstance);
            this.pnlServer.Controls.Add(this.picConnected);
            this.pnlServer.Controls.Add(this.lblCommNet);
            this.pnlServer.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlServer.Location = new System.Drawing.Point(0, 25);
            this.pnlServer.Name = "pnlServer";
            this.pnlServer.Size = new System.Drawing.Size(784, 56);
            this.pnlServer.TabIndex = 1;
            // 
            // lblServer
            // 
            this.lblServer.Location = new System.Drawing.Point(12, 9);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(90, 17);
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "CommNet server";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(108, 6);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(200, 20);
            this.txtServer.TabIndex = 1;
            // 
            // lblInstance
            // 
            this.lblInstance.Location = new System.Drawing.Point(324, 9);
            this.lblInstance.Name = "lblInstance";
            this.lblInstance.Size = new System.Drawing.Size(55, 17);
            this.lblInstance.TabIndex = 2;
            this.lblInstance.Text = "Instance";
            // 
            // txtInstance
            // 
            this.txtInstance.Location = new System.Drawing.Point(385, 6);
            this.txtInstance.Name = "txtInstance";
            this.txtInstance.Size = new System.Drawing.Size(150, 20);
            this.txtInstance.TabIndex = 3;
            // 
            // picConnected
            // 
            this.picConnected.Location = new System.Drawing.Point(12, 33);
            this.picConnected.Name = "picConnected";
            this.picConnected.Size = new System.Drawing.Size(16, 16);
            this.picConnected.TabIndex = 4;
            this.picConnected.TabStop = false;
            // 
            // lblCommNet
            // 
            this.lblCommNet.Location = new System.Drawing.Point(34, 33);
            this.lblCommNet.Name = "lblCommNet";
            this.lblCommNet.Size = new System.Drawing.Size(738, 17);
            this.lblCommNet.TabIndex = 5;
            // 
            // dgvCommCells
            // 
            this.dgvCommCells.AllowUserToAddRows = false;
            this.dgvCommCells.AllowUserToDeleteRows = false;
            this.dgvCommCells.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvCommCells.Location = new System.Drawing.Point(0, 81);
            this.dgvCommCells.Name = "dgvCommCells";
            this.dgvCommCells.ReadOnly = true;
            this.dgvCommCells.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvCommCells.Size = new System.Drawing.Size(784, 110);
            this.dgvCommCells.TabIndex = 2;
            // 
            // dgvTasks
            // 
            this.dgvTasks.AllowUserToAddRows = false;
            this.dgvTasks.AllowUserToDeleteRows = false;
            this.dgvTasks.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvTasks.Location = new System.Drawing.Point(0, 191);
            this.dgvTasks.Name = "dgvTasks";
            this.dgvTasks.ReadOnly = true;
            this.dgvTasks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTasks.Size = new System.Drawing.Size(784, 140);
            this.dgvTasks.TabIndex = 3;
            this.dgvTasks.MultiSelect = false;
            this.dgvTasks.DoubleClick += new System.EventHandler(this.tsbEditTask_Click);
            // 
            // lvLog
            // 
            this.lvLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnTime,
            this.columnSeverity,
            this.columnMessage,
            this.columnStatus});
            this.lvLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvLog.FullRowSelect = true;
            this.lvLog.Location = new System.Drawing.Point(0, 331);
            this.lvLog.Name = "lvLog";
            this.lvLog.Size = new System.Drawing.Size(784, 118);
            this.lvLog.TabIndex = 4;
            this.lvLog.UseCompatibleStateImageBehavior = false;
            this.lvLog.View = System.Windows.Forms.View.Details;
            this.lvLog.SelectedIndexChanged += new System.EventHandler(this.lvLog_SelectedIndexChanged);
            // 
            // columnTime
            // 
            this.columnTime.Text = "Time";
            this.columnTime.Width = 70;
            // 
            // columnSeverity
            // 
            this.columnSeverity.Text = "Severity";
            // 
            // columnMessage
            // 
            this.columnMessage.Text = "Message";
            this.columnMessage.Width = 450;
            // 
            // columnStatus
            // 
            this.columnStatus.Text = "Status";
            this.columnStatus.Width = 180;
            // 
            // dgvDetails
            // 
            this.dgvDetails.AllowUserToAddRows = false;
            this.dgvDetails.AllowUserToDeleteRows = false;
            this.dgvDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dgvDetails.Location = new System.Drawing.Point(0, 449);
            this.dgvDetails.Name = "dgvDetails";
            this.dgvDetails.ReadOnly = true;
            this.dgvDetails.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDetails.Size = new System.Drawing.Size(784, 90);
            this.dgvDetails.TabIndex = 5;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tspProgress});
            this.statusStrip.Location = new System.Drawing.Point(0, 539);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(784, 22);
            this.statusStrip.TabIndex = 6;
            // 
            // tspProgress
            // 
            this.tspProgress.Name = "tspProgress";
            this.tspProgress.Size = new System.Drawing.Size(300, 16);
            this.tspProgress.Step = 1;
            // 
            // worker
            // 
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // WizzardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.lvLog);
            this.Controls.Add(this.dgvDetails);
            this.Controls.Add(this.dgvTasks);
            this.Controls.Add(this.dgvCommCells);
            this.Controls.Add(this.pnlServer);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.MinimumSize = new System.Drawing.Size(600, 450);
            this.Name = "WizzardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Import CommServ Database";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.pnlServer.ResumeLayout(false);
            this.pnlServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picConnected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCommCells)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetails)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbOpen;
        private System.Windows.Forms.ToolStripButton tsbSave;
        private System.Windows.Forms.ToolStripButton tsbSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator0;
        private System.Windows.Forms.ToolStripButton tsbConnect;
        private System.Windows.Forms.ToolStripButton tsbDetails;
        private System.Windows.Forms.ToolStripButton tsbRefresh;
        private System.Windows.Forms.ToolStripButton tsbBackup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbNewTask;
        private System.Windows.Forms.ToolStripButton tsbEditTask;
        private System.Windows.Forms.ToolStripButton tsbDeleteTask;
        private System.Windows.Forms.ToolStripButton tsbDeleteAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbRun;
        private System.Windows.Forms.ToolStripButton tsbRunAll;
        private System.Windows.Forms.ToolStripButton tsbStop;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbSaveLog;
        private System.Windows.Forms.ToolStripButton tsbClearLog;
        private System.Windows.Forms.ToolStripButton tsbCopyLog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tsbAbout;
        private System.Windows.Forms.Panel pnlServer;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblInstance;
        private System.Windows.Forms.TextBox txtInstance;
        private System.Windows.Forms.PictureBox picConnected;
        private System.Windows.Forms.Label lblCommNet;
        private System.Windows.Forms.DataGridView dgvCommCells;
        private System.Windows.Forms.DataGridView dgvTasks;
        private System.Windows.Forms.ListView lvLog;
        private System.Windows.Forms.ColumnHeader columnTime;
        private System.Windows.Forms.ColumnHeader columnSeverity;
        private System.Windows.Forms.ColumnHeader columnMessage;
        private System.Windows.Forms.ColumnHeader columnStatus;
        private System.Windows.Forms.DataGridView dgvDetails;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripProgressBar tspProgress;
        private System.ComponentModel.BackgroundWorker worker;
    }
}
