/*
 * Connects to a CommNet SQL server, keeps the import tasks in the shared Program.Tasks list bound
 * to a grid, runs them through Executor and mirrors Program.Log into a list view. All state lives
 * in static Program members (Tasks, Log, CommNetDatabase, SQLServerConnection, CommandLineOptions,
 * DefaultTaskProps), which this form reads and changes. In console mode ProcessCommandLine imports
 * each task synchronously. In window mode RunTasks hands the tasks to a BackgroundWorker, marshals
 * its progress back through OnProgress, and on completion restores list events and may offer a
 * database restore. LoadTaskFile always ends in Connect, so opening a file also reconnects to the
 * server and instance it names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ImportCommServDB.Properties;

namespace ImportCommServDB
{
    /// <summary>
    /// The main window: the CommNet server, the import tasks, their run and the log. In console
    /// mode it runs the task file of the command line without showing itself.
    /// </summary>
    public partial class WizzardForm : Form
    {
        /// <summary>
        /// Binds the task grid to the shared task list and subscribes to task and log changes;
        /// ShowConnection then shows "Not connected" unless Program.CommNetDatabase is already set.
        /// </summary>
        public WizzardForm()
        {
            InitializeComponent();
            dgvTasks.DataSource = Program.Tasks;
            Program.Tasks.ListChanged += Tasks_ListChanged;
            Program.Log.Changed += Log_Changed;
            ShowConnection();
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and binding, so the static task list and log stop
        /// calling into a closed form.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Program.Tasks.ListChanged -= Tasks_ListChanged;
            Program.Log.Changed -= Log_Changed;
            dgvTasks.DataSource = null;
            base.OnFormClosed(e);
        }

        #region command line

        /// <summary>
        /// Console mode: runs every task of the input file and returns the number of tasks that
        /// did not end done
        /// </summary>
        public int ProcessCommandLine()
        {
            CommandLineOptions options = Program.CommandLineOptions;
            // Log entries are echoed to the console unless the silent option is set.
            Program.Log.EchoToConsole = !options.Silent;
            // Becomes true only after the task file has loaded and Connect has succeeded; an
            // exception there leaves it false.
            bool started = false;
            try
            {
                LoadTaskFile(options.FileName);
                started = true;
                // Tasks refused by CanStart are skipped with a logged error. Each other task runs
                // on this thread with no worker, and its progress goes straight to the log
                // handler.
                foreach (Task task in Program.Tasks)
                {
                    if (!CanStart(task)) continue;
                    task.ProgressEventData = Program.Log.ProgressEventHandler;
                    new Executor(task, null).DoImport();
                    // A failed task ends the whole run only when its OnErrorStop is set.
                    if (task.Status == Task.TaskStatus.error && task.OnErrorStop) break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, connecting or an import is logged as a bold error
                // with status "Failure", and the remaining tasks are not run.
                Program.Log.ProgressEventHandler(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                                 ProgressEventAction.status | ProgressEventAction.bold,
                                                 ProcessLogEntry.EntrySeverity.error, ex.Message, "Failure");
            }
            // The last log entry is printed once more after the run.
            if (Program.Log.EchoToConsole && Program.Log.Count > 0) ProcessLog.Print(Program.Log[Program.Log.Count - 1]);
            // An empty log file option means no log file is written.
            if (options.LogFile.Length > 0) Program.Log.Save(options.LogFile);

            int failed = 0;
            foreach (Task task in Program.Tasks)
            {
                if (task.Status != Task.TaskStatus.done) ++failed;
            }
            // Counts every task not ending done, skipped ones included. If the file never loaded
            // the result is at least 1: a missing file leaves Tasks empty, failed is 0, and 1 is
            // returned, so a load failure never reports zero.
            return started ? failed : Math.Max(failed, 1);
        }

        /// <summary>
        /// Window mode: loads the input file, runs it at once with -e
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Defaults are edited before the file loads, so they are in place first. A load error
            // only shows a message box, and the immediate run then finds no connection and stops
            // at RunTasks' warning.
            base.OnLoad(e);
            if (Program.ShowSettingsDialog) EditDefaults();
            if (Program.CommandLineOptions.FileName.Length > 0) Try(delegate { LoadTaskFile(Program.CommandLineOptions.FileName); });
            if (Program.CommandLineOptions.ImmediateExecution) RunTasks(WaitingTasks());
        }

        /// <summary>
        /// With -hidden the window never shows; its handle is made so that it can still run
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // With the hidden option, the first request to show creates the handle and calls
            // OnLoad by hand, since OnLoad is normally raised only when the form is shown. Without
            // this the file would never load or run. IsHandleCreated keeps this to one pass, and
            // worker_RunWorkerCompleted closes the hidden form.
            if (Program.CommandLineOptions.Hidden && value)
            {
                if (!IsHandleCreated)
                {
                    CreateHandle();
                    OnLoad(EventArgs.Empty);
                }
                value = false;
            }
            base.SetVisibleCore(value);
        }

        #endregion

        /// <summary>
        /// Runs a UI action and turns any exception into an error box titled with the form's
        /// caption, so a failing button handler never escapes.
        /// </summary>
        private void Try(MethodInvoker action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region CommNet server

        private void Connect()
        {
            // The old database is dropped and shown as disconnected first, so a failed connect
            // never leaves the previous server on display.
            Program.CommNetDatabase = null;
            ShowConnection();
            Program.SQLServerConnection.Connect(txtServer.Text.Trim(), txtInstance.Text.Trim());
            RefreshCommNet();
            // The actual names the connection reports are stored on the task list, so the next
            // save of the task file records them.
            Program.Tasks.ServerName = Program.SQLServerConnection.ServerName;
            Program.Tasks.InstanceName = Program.SQLServerConnection.InstanceName;
        }

        /// <summary>
        /// Reads the CommNet database again, keeping the backup that was made of it
        /// </summary>
        private void RefreshCommNet()
        {
            // Keeps the dump file name across the reload. After Connect the database is null, so a
            // reconnect starts with an empty name.
            string dump = Program.CommNetDatabase == null ? string.Empty : Program.CommNetDatabase.Backup.DumpFileName;
            Program.CommNetDatabase = Program.SQLServerConnection.GetCommNetDatabase();
            Program.CommNetDatabase.Backup.DumpFileName = dump;
            // Backup and restore progress is routed through OnProgress, so it reaches the log on
            // the window's thread.
            Program.CommNetDatabase.Backup.ProgressEventData = OnProgress;
            ShowConnection();
        }

        private void ShowConnection()
        {
            CommNetDatabase db = Program.CommNetDatabase;
            picConnected.Image = db == null ? Resources.bullet_red : Resources.bullet_green;
            lblCommNet.Text = db == null ? "Not connected" :
                string.Format("QNet Id : {0}     Interface : {1}     Version : {2}", db.QNetID, db.InterfaceName, db.SWVersion);
            dgvCommCells.DataSource = db == null ? null : db.RegisteredCommCells;
            // Details, refresh and backup are enabled only while a database is loaded.
            tsbDetails.Enabled = tsbRefresh.Enabled = tsbBackup.Enabled = db != null;
        }

        private void tsbConnect_Click(object sender, EventArgs e)
        {
            Try(Connect);
        }

        private void tsbDetails_Click(object sender, EventArgs e)
        {
            using (wndDetailsNative dlg = new wndDetailsNative(Program.CommNetDatabase))
                dlg.ShowDialog(this);
        }

        private void tsbRefresh_Click(object sender, EventArgs e)
        {
            Try(RefreshCommNet);
        }

        private void tsbBackup_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Backup files (*.bak)|*.bak|All files (*.*)|*.*";
                // Cancelling leaves the stored dump file name unchanged and makes no backup.
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                Program.CommNetDatabase.Backup.DumpFileName = dlg.FileName;
            }
            Try(Program.CommNetDatabase.Backup.ExecuteBackup);
        }

        #endregion

        #region tasks

        private Task SelectedTask
        {
            // Null when no row is current or the bound item is not a Task.
            get { return dgvTasks.CurrentRow == null ? null : dgvTasks.CurrentRow.DataBoundItem as Task; }
        }

        private List<Task> WaitingTasks()
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in Program.Tasks)
            {
                // Only tasks whose status is waiting, in list order.
                if (task.Status == Task.TaskStatus.waiting) tasks.Add(task);
            }
            return tasks;
        }

        /// <summary>
        /// A task that lacks its dump file, staging path or description is not started: it gets an error in the log
        /// </summary>
        private static bool CanStart(Task task)
        {
            // For a task lacking information, names each empty field and identifies it by
            // description, or else by its 1-based position. Example: the second task with no
            // staging path and no description logs "Task number 2 is not started, it needs a
            // staging path, a description".
            if (task.HasEnoughInfo) return true;
            List<string> missing = new List<string>();
            if (task.CommServDBDump.Length == 0) missing.Add("a CommServ database dump");
            if (task.StagingPath.Length == 0) missing.Add("a staging path");
            if (task.CommServDescription.Length == 0) missing.Add("a description");
            string name = task.CommServDescription.Length > 0 ? "'" + task.CommServDescription + "'" : "number " + (Program.Tasks.IndexOf(task) + 1);
            // Writes to the log directly, not through OnProgress, so callers must be on the
            // window's thread or in console mode.
            Program.Log.ProgressEventHandler(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                             ProgressEventAction.status | ProgressEventAction.bold, ProcessLogEntry.EntrySeverity.error,
                                             string.Format("Task {0} is not started, it needs {1}", name, string.Join(", ", missing)), "Not started");
            return false;
        }

        private void LoadTaskFile(string file_name)
        {
            Program.Tasks.Load(file_name);
            // A restore path from the command line replaces the staging path of every loaded task.
            if (Program.CommandLineOptions.RestorePath.Length > 0)
            {
                foreach (Task task in Program.Tasks) task.StagingPath = Program.CommandLineOptions.RestorePath;
            }
            txtServer.Text = Program.Tasks.ServerName;
            txtInstance.Text = Program.Tasks.InstanceName;
            // Exceptions from loading or connecting reach the caller, which shows or logs them.
            Connect();
        }

        private void EditTask(Task task)
        {
            // Nothing happens without a selected task. The grid is refreshed afterwards because
            // the dialog edits the task in place.
            if (task == null) return;
            using (wndDetailsNative dlg = new wndDetailsNative(task))
                dlg.ShowDialog(this);
            dgvTasks.Refresh();
        }

        /// <summary>
        /// A changed dump asks for its backup set when it holds several; a changed ChildId of a
        /// registered CommCell brings its names
        /// </summary>
        private void Tasks_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only changes to one property of one item are handled. This never fires during a run,
            // because RunTasks switches list events off.
            if (e.ListChangedType != ListChangedType.ItemChanged || e.PropertyDescriptor == null) return;
            Task task = Program.Tasks[e.NewIndex];
            switch (e.PropertyDescriptor.Name)
            {
                case "CommServDBDump":
                case "SRMDBDump":
                    // Setting either dump file asks for its backup set; the flag selects which
                    // pair of task fields is written.
                    Try(delegate { ChooseBackupSet(task, e.PropertyDescriptor.Name == "SRMDBDump"); });
                    break;
                case "ChildId":
                    // The task's current names are passed in, and are replaced only when
                    // GetInfoForChildId returns true.
                    string name = task.CommServDisplayName, interface_name = task.CommServInterfaceName;
                    if (Program.CommNetDatabase != null && Program.CommNetDatabase.GetInfoForChildId(task.ChildId, ref name, ref interface_name))
                    {
                        task.CommServDisplayName = name;
                        task.CommServInterfaceName = interface_name;
                    }
                    break;
            }
        }

        private void ChooseBackupSet(Task task, bool srm)
        {
            string file_name = srm ? task.SRMDBDump : task.CommServDBDump;
            // Nothing is chosen without a SQL connection or with an empty dump file name.
            if (!Program.SQLServerConnection.Connected || string.IsNullOrEmpty(file_name)) return;
            DBBackupDevice device = new DBBackupDevice(Program.SQLServerConnection, file_name);
            // The dialog appears only for more than one set. With one set, whatever the device
            // already holds as SelectedBackupset is used, and a null selection leaves the task
            // unchanged.
            if (device.BackupSets.Count > 1)
            {
                using (wndChooseBackupSet dlg = new wndChooseBackupSet(device))
                {
                    // Cancelling leaves the task's backup set fields as they were.
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;
                }
            }
            if (device.SelectedBackupset == null) return;
            if (srm)
            {
                task.SRMBackupset = device.SelectedBackupset.Position;
                task.SRMBackupsetName = device.SelectedBackupset.BackupName;
            }
            else
            {
                task.CommServBackupset = device.SelectedBackupset.Position;
                task.CommServBackupsetName = device.SelectedBackupset.BackupName;
            }
        }

        private void tsbNewTask_Click(object sender, EventArgs e)
        {
            Task task = new Task();
            // The new task takes the default values and is listed before editing, so cancelling
            // the dialog still leaves it in the list.
            task.ApplyDefaults(Program.DefaultTaskProps);
            Program.Tasks.Add(task);
            EditTask(task);
        }

        private void tsbEditTask_Click(object sender, EventArgs e)
        {
            EditTask(SelectedTask);
        }

        private void tsbDeleteTask_Click(object sender, EventArgs e)
        {
            if (SelectedTask != null) Program.Tasks.Remove(SelectedTask);
        }

        private void tsbDeleteAll_Click(object sender, EventArgs e)
        {
            Program.Tasks.Clear();
        }

        private void tsbOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Task files (*.xml)|*.xml|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK) Try(delegate { LoadTaskFile(dlg.FileName); });
            }
        }

        private void tsbSave_Click(object sender, EventArgs e)
        {
            // A task list with no file name yet goes through Save As.
            if (Program.Tasks.FileName.Length == 0)
                tsbSaveAs_Click(sender, e);
            else
                Try(delegate { Program.Tasks.Save(Program.Tasks.FileName); });
        }

        private void tsbSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Task files (*.xml)|*.xml|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK) Try(delegate { Program.Tasks.Save(dlg.FileName); });
            }
        }

        /// <summary>
        /// Edits a copy of the default task values; they are applied and saved only when changed
        /// </summary>
        private void EditDefaults()
        {
            // The dialog edits a copy, so closing it without changes neither alters nor saves the
            // defaults.
            DefaultTaskProps props = new DefaultTaskProps(Program.DefaultTaskProps);
            using (wndDetailsNative dlg = new wndDetailsNative(props))
                dlg.ShowDialog(this);
            if (!props.IsEqual(Program.DefaultTaskProps))
            {
                Program.DefaultTaskProps.Apply(props);
                Program.DefaultTaskProps.Save(this);
            }
        }

        private void tsbSettings_Click(object sender, EventArgs e)
        {
            EditDefaults();
        }

        #endregion

        #region import

        private void RunTasks(List<Task> tasks)
        {
            // Ignored while a run is going on or when there is nothing to run.
            if (worker.IsBusy || tasks.Count == 0) return;
            if (Program.CommNetDatabase == null)
            {
                MessageBox.Show(this, "Connect to the CommNet SQL server first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // CanStart logs an error for each task it filters out.
            tasks = tasks.FindAll(CanStart);
            int steps = 0;
            // Each task's progress is routed through OnProgress, and an Executor is built only to
            // count its steps for the bar's maximum. Example: tasks of 5 and 7 steps give a
            // maximum of 12.
            foreach (Task task in tasks)
            {
                task.ProgressEventData = OnProgress;
                steps += new Executor(task, worker).Steps;
            }
            tspProgress.Maximum = steps;
            tspProgress.Value = 0;
            // the tasks change on the worker's thread, so the grid hears of it only when the run ends
            Program.Tasks.RaiseListChangedEvents = false;
            // Buttons are switched before the worker starts; the filtered list travels as its
            // argument.
            SetRunning(true);
            worker.RunWorkerAsync(tasks);
        }

        private void SetRunning(bool running)
        {
            // Editing, opening and connecting stay off during a run; only Stop is on.
            tsbRun.Enabled = tsbRunAll.Enabled = tsbNewTask.Enabled = tsbEditTask.Enabled = !running;
            tsbDeleteTask.Enabled = tsbDeleteAll.Enabled = tsbOpen.Enabled = tsbConnect.Enabled = !running;
            tsbStop.Enabled = running;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Tasks run one after another on the worker thread, each Executor getting the worker.
            foreach (Task task in (List<Task>)e.Argument)
            {
                new Executor(task, worker).DoImport();
                // Here cancellation is checked only between tasks, so Stop takes effect at the
                // latest after the current task ends.
                if (worker.CancellationPending || (task.Status == Task.TaskStatus.error && task.OnErrorStop)) break;
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Each report advances one step. The cap matters because setting Value above Maximum
            // throws.
            if (tspProgress.Value < tspProgress.Maximum) tspProgress.Value++;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Events are switched back on, and one reset then shows every change the worker made
            // to the tasks.
            Program.Tasks.RaiseListChangedEvents = true;
            Program.Tasks.ResetBindings();
            SetRunning(false);
            if (e.Error != null) MessageBox.Show(this, e.Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            CommNetDatabase.DBBackup backup = Program.CommNetDatabase.Backup;
            // A restore is offered only when one was requested and is possible, and runs only on
            // Yes.
            if (backup.RestoreRequested && backup.CanRestore &&
                MessageBox.Show(this, string.Format("The import did not finish. Restore the CommNet database from the backup {0}?", backup.DumpFileName),
                                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Try(backup.ExecuteRestore);
            }
            // Cleared whatever the answer, so the next run does not ask again.
            backup.RestoreRequested = false;
            // Reloads the database while keeping the dump file name used for the restore.
            Try(RefreshCommNet);

            if (Program.CommandLineOptions.LogFile.Length > 0) Try(delegate { Program.Log.Save(Program.CommandLineOptions.LogFile); });
            // In hidden mode the run's end closes the form.
            if (Program.CommandLineOptions.Hidden) Close();
        }

        private void tsbRun_Click(object sender, EventArgs e)
        {
            // Runs the selected task whatever its status; only CanStart can refuse it.
            if (SelectedTask != null) RunTasks(new List<Task> { SelectedTask });
        }

        private void tsbRunAll_Click(object sender, EventArgs e)
        {
            RunTasks(WaitingTasks());
        }

        private void tsbStop_Click(object sender, EventArgs e)
        {
            // Only requests a stop, which worker_DoWork checks between tasks.
            worker.CancelAsync();
        }

        #endregion

        #region log

        /// <summary>
        /// Puts a progress event into the log on the window's thread
        /// </summary>
        private void OnProgress(ProgressEventAction action, ProcessLogEntry.EntrySeverity severity, string message, string status, DataTable details = null)
        {
            // Invoke blocks the worker until the entry is logged, so the log and its Changed
            // handler are only touched on the window's thread.
            if (InvokeRequired)
                Invoke(new ProgressEvent(OnProgress), action, severity, message, status, details);
            else
                Program.Log.ProgressEventHandler(action, severity, message, status, details);
        }

        private void Log_Changed(object sender, EventArgs e)
        {
            ShowLog();
        }

        /// <summary>
        /// Brings the list up to the log: new entries are added, the latest one is shown again
        /// </summary>
        private void ShowLog()
        {
            // A list longer than the log means the log was cleared, so the list is rebuilt from
            // the start.
            if (lvLog.Items.Count > Program.Log.Count) lvLog.Items.Clear();
            // Starts at the last shown item, rebuilding it because its log entry may have changed
            // since. Example: 5 items and 7 entries give i = 4 to 6, replacing item 4 and adding 5
            // and 6; an empty list starts at 0.
            for (int i = Math.Max(lvLog.Items.Count - 1, 0); i < Program.Log.Count; ++i)
            {
                ProcessLogEntry entry = Program.Log[i];
                ListViewItem item = new ListViewItem(new string[] { entry.Time.ToString("T"), entry.Severity.ToString(), entry.Message, entry.Status });
                item.Tag = entry;
                if (entry.Bold) item.Font = new Font(lvLog.Font, FontStyle.Bold);
                if (entry.Severity == ProcessLogEntry.EntrySeverity.error) item.ForeColor = Color.Red;
                if (entry.Severity == ProcessLogEntry.EntrySeverity.warning) item.ForeColor = Color.DarkOrange;
                if (i < lvLog.Items.Count)
                    lvLog.Items[i] = item;
                else
                    lvLog.Items.Add(item);
                item.EnsureVisible();
            }
        }

        private void lvLog_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Details are shown only when exactly one entry is selected.
            dgvDetails.DataSource = lvLog.SelectedItems.Count == 1 ? ((ProcessLogEntry)lvLog.SelectedItems[0].Tag).Details : null;
        }

        private void tsbSaveLog_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "HTML files (*.html)|*.html|XML files (*.xml)|*.xml";
                if (dlg.ShowDialog(this) == DialogResult.OK) Try(delegate { Program.Log.Save(dlg.FileName); });
            }
        }

        private void tsbClearLog_Click(object sender, EventArgs e)
        {
            // ShowLog then drops every item, because the list is now longer than the log.
            Program.Log.Clear();
            dgvDetails.DataSource = null;
            ShowLog();
        }

        private void tsbCopyLog_Click(object sender, EventArgs e)
        {
            StringBuilder text = new StringBuilder();
            // Copies the selected entries, or all of them when none is selected.
            System.Collections.IEnumerable items = lvLog.SelectedItems.Count > 0 ? (System.Collections.IEnumerable)lvLog.SelectedItems : lvLog.Items;
            foreach (ListViewItem item in items)
            {
                ProcessLogEntry entry = (ProcessLogEntry)item.Tag;
                // One tab-separated line per entry: time, severity, message, status.
                text.AppendFormat("{0}\t{1}\t{2}\t{3}\r\n", entry.Time, entry.Severity, entry.Message, entry.Status);
            }
            // Clipboard.SetText throws on an empty string, so an empty log copies nothing.
            if (text.Length > 0) Clipboard.SetText(text.ToString());
        }

        #endregion

        private void tsbAbout_Click(object sender, EventArgs e)
        {
            using (wndAboutBox dlg = new wndAboutBox())
                dlg.ShowDialog(this);
        }
    }
}
