/*
 * Runs one import task end to end on a BackgroundWorker. The CommServ backup, and the SRM backup
 * when one is given, are restored into staged databases; DataCollector steps then update and read
 * the staged data, and DataRegistrator steps carry it into Program.CommNetDatabase. Finally the
 * staged databases and intermediate files are removed. Every step is logged through the task's
 * ProgressEventData, and between steps check_process_cancelation lets a pending cancel unwind the
 * run as an OperationCanceledException. The run ends as done, waiting after a cancel, or error,
 * and the two unsuccessful paths also set the CommNet backup's RestoreRequested flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Schema;
using Microsoft.SqlServer.Management.Smo;
using DatabaseAction;
using DatabaseHelper;

namespace ImportCommServDB
{
    /// <summary>
    /// Holds only the task and worker given at construction; everything else DoImport uses comes
    /// from static members of Program.
    /// </summary>
    internal class Executor
    {
        public Executor(Task task, BackgroundWorker worker)
        {
            Task = task;
            // worker may be null, in which case no progress is reported and the run cannot be
            // canceled.
            Worker = worker;
        }

        public Task Task { get; set; }

        public BackgroundWorker Worker { get; set; }

        /// <summary>
        /// Step count used for progress: 21 when an SRM dump path is set and 17 otherwise. It uses
        /// the same non-empty SRMDBDump test that DoImport uses to add the SRM stage.
        /// </summary>
        public int Steps
        {
            get { return Task.SRMDBDump.Length > 0 ? 21 : 17; }
        }

        /// <summary>
        /// Steps run strictly in the order written. Any exception stops the sequence at that point
        /// and is handled by one of the two catch blocks at the end, so later steps never run after
        /// a failure or cancel.
        /// </summary>
        public void DoImport()
        {
            #region task initialization
            // Properties cannot be passed by ref, so the task is held in a local that every
            // DataCollector, DataRegistrator and ResultFiles call takes by ref.
            var t = Task;

            t.Status = Task.TaskStatus.processing;
            // Each step opens a log entry with newevent, a severity, a message and the status
            // Processing..., and a status-only call then sets Success once the step returns. The
            // bold flag marks the task-level start and end entries.
            t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                ProgressEventAction.status | ProgressEventAction.bold, 
                                ProcessLogEntry.EntrySeverity.info,
                                string.Format("Processing Task '{0}'", t.CommServDescription),
                                "Started");
            #endregion

            #region stage files

            // Declared outside the try so the catch blocks can drop whichever staged databases
            // were already attached; null means that stage was not reached.
            CommServDatabase csDB = null;
            SRMDatabase srmDB = null;

            try
            {

                //Open the DB backup file

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    string.Format("Reading CommServ dump file '{0}'", t.CommServDBDump), "Processing...");
                // The dump is opened through the shared SQL Server connection, and Stage pairs it
                // with the task's full staging path.
                var csDBDump = new DBBackupDevice(Program.SQLServerConnection, t.CommServDBDump);
                var stgCsDB = new Stage(csDBDump, t.GetFullStagingPath());
                // This status-only update marks reading the dump and creating the Stage as done;
                // the restore itself is the next step.
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();


                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message | 
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    string.Format("Restoring CommServ database '{0}'", t.CommServDBDump),
                                    "Processing : 0% complete");

                // The restore receives the task, and its log entry was opened with the status 0%
                // complete.
                Program.SQLServerConnection.StageDatabase(t, stgCsDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");


                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Getting connection to CommServ database", "Processing...");

                // From here on csDB refers to the staged database, so the cleanup code will drop
                // it.
                csDB = Program.SQLServerConnection.GetCommServDatabase(stgCsDB.StagedDBName);

                t.ProgressEventData(ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, 
                                    string.Format("Connection to CommServ database [{0}] established", csDB.Name), "Success");

                // Cancellation is checked only between steps, so a cancel requested during a
                // restore takes effect only once that restore returns.
                check_process_cancelation();

                // The SRM stage runs only for a non-empty dump path. Otherwise srmDB stays null,
                // is passed as null to every later step, and the SRM transfer and drop are
                // skipped.
                if (t.SRMDBDump.Length > 0)
                {

                    //Open the DB backup file


                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                        ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                        string.Format("Reading SRM dump file '{0}'", t.SRMDBDump), "Processing...");

                    var srmDBDump = new DBBackupDevice(Program.SQLServerConnection, t.SRMDBDump);
                    // Uses the same staging path as the CommServ stage.
                    var stgSRMDB = new Stage(srmDBDump, t.GetFullStagingPath());

                    t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                    check_process_cancelation();

                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                        ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                        string.Format("Restoring SRM database '{0}'", t.SRMDBDump), "Processing : 0% complete");

                    Program.SQLServerConnection.StageDatabase(t, stgSRMDB);

                    t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");


                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                        ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                        "Getting connection to SRM database", "Processing...");

                    // srmDB is assigned only here, and the later null checks rely on this to tell
                    // whether an SRM dump was staged.
                    srmDB = Program.SQLServerConnection.GetSRMDatabase(stgSRMDB.StagedDBName);

                    t.ProgressEventData(ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                        string.Format("Connection to SRM database [{0}] established", srmDB.Name), "Success");

                    check_process_cancelation();
                }

                #endregion

                #region update task details

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message | 
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Update task information and setup values to use", "Processing...");

                // The DataCollector steps run in this order, each with the same four arguments,
                // including srmDB, which may be null.
                DataCollector.UpdateTaskInfo(ref t, csDB, Program.CommNetDatabase, srmDB);

                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                #endregion

                #region update commserv database

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Update CommServ DB patch information", "Processing...");
                DataCollector.UpdatePatchInfo(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Update CommServ database schema", "Processing...");
                DataCollector.UpdateSchema(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Perform CommNet registration on CommServ", "Processing...");
                DataCollector.UpdateRegTable(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Prepare data for export", "Processing...");

                DataCollector.PrepareData(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message | 
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Update system info in CommServ database", "Processing...");
                DataCollector.UpdateSysInfo(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                #endregion

                #region collect data

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Collect data", "Processing...");
                DataCollector.CollectData(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                #endregion

                #region update commnet database
                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Register CommServ with CommNet", "Processing...");
                // Nothing is passed to DataRegistrator until every collection step has succeeded.
                // Registration comes first, followed by the configuration, history, vault tracker,
                // events and SRM transfers.
                DataRegistrator.RegisterCommCell(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer configuration data", "Processing...");
                DataRegistrator.TransferConfig(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer job history data", "Processing...");
                DataRegistrator.TransferJobHistory(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer mm history data", "Processing...");
                DataRegistrator.TransferMMHistory(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer vault tracker media data", "Processing...");
                DataRegistrator.TransferMediaVTData(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");


                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer vault tracker action data", "Processing...");
                DataRegistrator.TransferActionVTData(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                    "Transfer events data", "Processing...");
                DataRegistrator.TransferEventsData(ref t, csDB, Program.CommNetDatabase, srmDB);
                t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                check_process_cancelation();

                // Tests srmDB rather than the dump path; the two agree because srmDB is set only
                // inside the SRM stage.
                if (srmDB != null)
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                        ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                        "Transfer SRM data", "Processing...");
                    DataRegistrator.TransferSRMData(ref t, csDB, Program.CommNetDatabase, srmDB);
                    t.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Success");

                    check_process_cancelation();
                }

                #endregion

                #region cleanup

                // Each cleanup action has its own try, so one failure neither skips the others nor
                // fails the task. The failure is logged as a new warning entry, and the task is
                // still marked done.
                try
                {
                    if (csDB != null)
                        Program.SQLServerConnection.DropDatabase(ref csDB, t.StageInSubfolder);
                }
                catch
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                        ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                        "Dropping temporary commserv database", "Failure");
                }

                try
                {
                    if (srmDB != null)
                        Program.SQLServerConnection.DropDatabase(ref srmDB, t.StageInSubfolder);
                }
                catch
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                        ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                        "Dropping temporary SRM database", "Failure");
                }

                try
                {
                    ResultFiles.delete_files(ref t);
                }
                catch
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                        ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                        "Deleting intermediate files", "Failure");
                }

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                    ProgressEventAction.message | ProgressEventAction.status | ProgressEventAction.bold,
                                    ProcessLogEntry.EntrySeverity.info, string.Format("Processing Task '{0}'", t.CommServDescription), "Finished");

                // Reached only when every step and every cancellation check has passed.
                t.Status = Task.TaskStatus.done;

                #endregion
            }

            catch (OperationCanceledException)
            {
                // Only severity and status are updated, so the interrupted step's entry is marked
                // Canceled before the task-level Canceled entry below.
                t.ProgressEventData(ProgressEventAction.severity | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                    "Import canceled", "Canceled");
                t.Status = Task.TaskStatus.waiting;

                #region cleanup in case of exception
                // On cancel the staged databases are dropped and the files deleted regardless of
                // the task's OnErrorDropDB and OnErrorDeleteFiles settings.
                try
                {
                    if (csDB != null)
                        Program.SQLServerConnection.DropDatabase(ref csDB, t.StageInSubfolder);

                    if (srmDB != null)
                        Program.SQLServerConnection.DropDatabase(ref srmDB, t.StageInSubfolder);
                }
                catch
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                        ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                        "Dropping temporary databases", "Failure");
                }
                #endregion

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status | ProgressEventAction.bold,
                                    ProcessLogEntry.EntrySeverity.warning, string.Format("Processing Task '{0}'", t.CommServDescription), "Canceled");

                // Files are deleted only after the databases are dropped and the Canceled entry
                // has been logged.
                ResultFiles.delete_files(ref t);

                // Set on both the cancel and failure paths, but not after success.
                Program.CommNetDatabase.Backup.RestoreRequested = true;
            }


            catch (Exception ex)
            {
                // The open step entry is first marked Failure, and then new entries log the
                // message and each inner exception in turn.
                t.ProgressEventData(ProgressEventAction.severity | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, string.Empty, "Failure");
                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, ex.Message, "Exception");
                // Walks the InnerException chain: for A wrapping B wrapping C, the entries are A's
                // message, then B's, then C's.
                while (ex.InnerException != null)
                {
                    t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                        ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, ex.InnerException.Message, "Inner exception");
                    // After the loop ex is the innermost exception, so the stack trace logged
                    // below belongs to it rather than to the outer exception.
                    ex = ex.InnerException;
                }
                //useful when something really bad happens and we need to trace it
                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                        ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, ex.StackTrace, "Stack trace");

                // The error status is set before cleanup, so it stands even if a drop below fails
                // and logs a warning.
                t.Status = Task.TaskStatus.error;

                t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity | ProgressEventAction.message |
                                    ProgressEventAction.status | ProgressEventAction.bold, 
                                    ProcessLogEntry.EntrySeverity.error, string.Format("Processing Task '{0}'", t.CommServDescription), "Failed");

                #region cleanup in case of exception

                // On failure, cleanup follows the task options. With OnErrorDropDB false the
                // staged databases stay attached, and with OnErrorDeleteFiles false the
                // intermediate files are kept.
                if (t.OnErrorDropDB)
                {
                    try
                    {
                        if (csDB != null)
                            Program.SQLServerConnection.DropDatabase(ref csDB, t.StageInSubfolder);

                        if (srmDB != null)
                            Program.SQLServerConnection.DropDatabase(ref srmDB, t.StageInSubfolder);
                    }
                    catch
                    {
                        t.ProgressEventData(ProgressEventAction.newevent | ProgressEventAction.severity |
                                            ProgressEventAction.message | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.warning,
                                            "Dropping temporary databases", "Failure");
                    }
                }

                if (t.OnErrorDeleteFiles)
                {
                    ResultFiles.delete_files(ref t);
                }

                #endregion

                Program.CommNetDatabase.Backup.RestoreRequested = true;
            }
        }

        /// <summary>
        /// Reports 0 percent on each check, which raises the worker's ProgressChanged event, and
        /// then turns a pending cancel into an OperationCanceledException so DoImport unwinds to
        /// its cancel handler. BackgroundWorker's ReportProgress throws InvalidOperationException
        /// unless WorkerReportsProgress is true.
        /// </summary>
        private void check_process_cancelation()
        {
            if (Worker != null)
            {
                Worker.ReportProgress(0);
                if (Worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }
            }
        }
    }
}
