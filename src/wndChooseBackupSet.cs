/*
 * Dialog that lists the backup sets found in one database backup file and lets the user pick the
 * one to import. The constructor builds the controls, and assigning Device then fills the prompt
 * and the list. Selecting a row writes that set straight into the device's SelectedBackupset. OK,
 * Enter or a double-click close the dialog with DialogResult.OK, while Cancel or Escape close it
 * with Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace ImportCommServDB
{
    public class wndChooseBackupSet : Form
    {
        public wndChooseBackupSet(DBBackupDevice device)
        {
            // InitializeComponent must run before Device is assigned, because the Device setter
            // writes to lblPrompt and lvBackupsets.
            InitializeComponent();
            Device = device;
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.ListView lvBackupsets;
        private System.Windows.Forms.ColumnHeader columnBackupName;
        private System.Windows.Forms.ColumnHeader columnBackupDescription;
        private System.Windows.Forms.ColumnHeader columnBackupType;
        private System.Windows.Forms.ColumnHeader columnBackupDateTime;
        private System.Windows.Forms.ColumnHeader columnBackupSize;
        private System.Windows.Forms.ColumnHeader columnBackupServerName;
        private System.Windows.Forms.ColumnHeader columnBackupUserName;
        private System.Windows.Forms.ColumnHeader columnBackupDatabaseName;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        #region Dispose
        protected override void Dispose([System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")] bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblPrompt = new System.Windows.Forms.Label();
            lvBackupsets = new System.Windows.Forms.ListView();
            groupBox1 = new System.Windows.Forms.GroupBox();
            cmdOK = new System.Windows.Forms.Button();
            cmdCancel = new System.Windows.Forms.Button();
            columnBackupName = new System.Windows.Forms.ColumnHeader();
            columnBackupDescription = new System.Windows.Forms.ColumnHeader();
            columnBackupType = new System.Windows.Forms.ColumnHeader();
            columnBackupDateTime = new System.Windows.Forms.ColumnHeader();
            columnBackupSize = new System.Windows.Forms.ColumnHeader();
            columnBackupServerName = new System.Windows.Forms.ColumnHeader();
            columnBackupUserName = new System.Windows.Forms.ColumnHeader();
            columnBackupDatabaseName = new System.Windows.Forms.ColumnHeader();
            SuspendLayout();
            // 
            // lblPrompt
            // 
            lblPrompt.Cursor = System.Windows.Forms.Cursors.Default;
            lblPrompt.Location = new System.Drawing.Point(13, 13);
            lblPrompt.Name = "lblPrompt";
            lblPrompt.Size = new System.Drawing.Size(590, 45);
            lblPrompt.TabIndex = 0;
            lblPrompt.Text = "MSSQL server database dump file \'{0}\' contains more than one backupset.\r\n\r\nPlease, s" +
    "elect backupset that will be used during import.\r\n";
            // 
            // lvBackupsets
            // 
            lvBackupsets.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvBackupsets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnBackupName, columnBackupDescription, columnBackupType, columnBackupDateTime, columnBackupSize, columnBackupServerName, columnBackupUserName, columnBackupDatabaseName });
            lvBackupsets.FullRowSelect = true;
            lvBackupsets.GridLines = true;
            lvBackupsets.Location = new System.Drawing.Point(12, 61);
            lvBackupsets.MultiSelect = false;
            lvBackupsets.Name = "lvBackupsets";
            lvBackupsets.Size = new System.Drawing.Size(591, 164);
            lvBackupsets.TabIndex = 1;
            lvBackupsets.UseCompatibleStateImageBehavior = false;
            lvBackupsets.View = System.Windows.Forms.View.Details;
            lvBackupsets.SelectedIndexChanged += new System.EventHandler(lvBackupsets_SelectedIndexChanged);
            lvBackupsets.DoubleClick += new System.EventHandler(lvBackupsets_DoubleClick);
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Location = new System.Drawing.Point(12, 233);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(591, 2);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            // 
            // cmdOK
            // 
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            cmdOK.Location = new System.Drawing.Point(447, 243);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(75, 23);
            cmdOK.TabIndex = 7;
            cmdOK.Text = "&OK";
            cmdOK.UseVisualStyleBackColor = true;
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdCancel.Location = new System.Drawing.Point(528, 243);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(75, 23);
            cmdCancel.TabIndex = 8;
            cmdCancel.Text = "&Cancel";
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // columnBackupName
            // 
            columnBackupName.Text = "Backup Name";
            columnBackupName.Width = 139;
            // 
            // columnBackupDescription
            // 
            columnBackupDescription.Text = "Description";
            columnBackupDescription.Width = 189;
            // 
            // columnBackupType
            // 
            columnBackupType.Text = "Backup Type";
            columnBackupType.Width = 121;
            // 
            // columnBackupDateTime
            // 
            columnBackupDateTime.Text = "Timestamp";
            columnBackupDateTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            columnBackupDateTime.Width = 118;
            // 
            // columnBackupSize
            // 
            columnBackupSize.Text = "Backup Size";
            columnBackupSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // columnBackupServerName
            // 
            columnBackupServerName.Text = "Server Name";
            // 
            // columnBackupUserName
            // 
            columnBackupUserName.Text = "User";
            // 
            // columnBackupDatabaseName
            // 
            columnBackupDatabaseName.Text = "Database";
            // 
            // wndChooseBackupSet
            // 
            AcceptButton = cmdOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cmdCancel;
            ClientSize = new System.Drawing.Size(617, 273);
            Controls.Add(groupBox1);
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            Controls.Add(lvBackupsets);
            Controls.Add(lblPrompt);
            MaximizeBox = false;
            MinimumSize = new System.Drawing.Size(625, 300);
            Name = "wndChooseBackupSet";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Choose Backupset";
            ResumeLayout(false);
        }
        #endregion


        protected DBBackupDevice device_;

        public DBBackupDevice Device
        {
            get { return device_; }
            set
            {
                device_ = value;
                // The {0} in the prompt is replaced by the file name only once. A second
                // assignment finds no placeholder left and would add the rows to the list again,
                // so assign Device once per dialog.
                lblPrompt.Text = string.Format(lblPrompt.Text, Device.FileName);
                ListViewItem item;
                foreach (DBBackupDevice.BackupSet bs in Device.BackupSets)
                {
                    item = lvBackupsets.Items.Add(bs.BackupName);
                    // The row's Tag keeps the BackupSet so the selection handlers can hand it back
                    // to the device.
                    item.Tag = bs;
                    item.SubItems.Add(bs.BackupDescription);
                    item.SubItems.Add(bs.BackupTypeDescription);
                    item.SubItems.Add(bs.BackupDateTime.ToString());
                    // The size is shown in megabytes with two decimals by dividing by 1048576
                    // (1024×1024). For example, 3145728 is shown as "3.00 MB".
                    item.SubItems.Add(string.Format("{0:F2} MB", bs.BackupSize / 1048576.0));
                    item.SubItems.Add(bs.ServerName);
                    item.SubItems.Add(bs.UserName);
                    item.SubItems.Add(bs.DatabaseName);
                }
            }
        }

        private void lvBackupsets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The choice is stored as soon as a single row is selected. Deselecting does not clear
            // it, and Cancel leaves it in place, so callers must check the DialogResult.
            if (lvBackupsets.Items.Count > 0 && lvBackupsets.SelectedItems.Count == 1)
            {
                Device.SelectedBackupset = (DBBackupDevice.BackupSet)lvBackupsets.SelectedItems[0].Tag;
            }
        }

        private void lvBackupsets_DoubleClick(object sender, EventArgs e)
        {
            if (lvBackupsets.Items.Count > 0 && lvBackupsets.SelectedItems.Count == 1)
            {
                Device.SelectedBackupset = (DBBackupDevice.BackupSet)lvBackupsets.SelectedItems[0].Tag;
                // A double-click both selects the row and confirms it, closing the dialog with OK
                // as the OK button would.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }
    }
}
