/*
 * Reads and updates a CommNet (QNet) SQL Server database through the query helpers of
 * DatabaseBase. At construction it loads the registered child CommCells and the single QNet
 * identity row, and exposes them together with SMO database metadata. The Register, Transfer and
 * related overloads are picked by the static type of the CommServDatabase argument (70, 80, 90 or
 * 100). Most Transfer methods build T-SQL that bulk-reads one XML result file, or a numbered
 * series of them, through OPENROWSET and passes the text to a version-specific stored procedure,
 * reporting each file and query to the Task as progress rows. The nested DBBackup class runs a
 * full SMO backup of QNet and can later restore the newest backup set from the same file.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using ImportCommServDB;

namespace ImportCommServDB
{
    // =============================================================

    public class CommNetDatabase : DatabaseBase
    {
        // ================
        protected DataTable                    registered_commcells_ = new DataTable();
        /// <summary>
        /// One backup helper lives with each CommNet database object; the Backup property hands out
        /// this same instance, so dump file name, success flag and restore request persist between
        /// calls.
        /// </summary>
        protected DBBackup                     backup_                        = new DBBackup();
        // \\ PROTECTED \\
        // ================

        // ============
        // // METHODS \\

        public
        CommNetDatabase(Database db) : base(db)
        {
            // The base constructor must have run first because both reads query through the
            // database handle it stores; the commcell list is filled before the QNet identity row
            // is read.
            read_registered_commcells();
            // Sets QNetID, InterfaceName and SWVersion, which every RegisterCommCell overload
            // later uses through QNetID.
            read_qnet_info();
        }

        // ================
        // ================

        public int
        QNetID
        {
            // Assigned only by read_qnet_info, so after construction it holds the QNetId of the
            // first row returned from QNet..QNet.
            get;
            private set;
        }
        public string
        InterfaceName
        {
            get;
            private set;
        }
        public string
        SWVersion
        {
            get;
            private set;
        }
        public string
        CommNetDatabaseVersion
        {
            // Comes from the SMO Database object kept by the base class, not from a query on the
            // QNet tables.
            get
            {
                return SMODatabase.Version.ToString();
            }
        }
        public int
        RegisteredCommCellsCount
        {
            // Counts rows from the last read_registered_commcells call; rows added to the database
            // later are not reflected until that method runs again.
            get
            {
                return registered_commcells_.Rows.Count;
            }
        }
        public DataTable
        RegisteredCommCells
        {
            // Returns the live table rather than a copy, so a caller that keeps it will see it
            // cleared and refilled by the next read_registered_commcells call.
            get
            {
                return registered_commcells_;
            }
        }
        public DBBackup
        Backup
        {
            // Always the instance created with this object; callers set DumpFileName and
            // ProgressEventData on it before running a backup or restore.
            get
            {
                return backup_;
            }
        }

        // --

        public string
        CommNetDBServer
        {
            get
            {
                // Text of the SMO parent Server object of this database.
                return SMODatabase.Parent.ToString();
            }
        }
        public string
        CommNetDBCreateDate
        {
            get
            {
                return SMODatabase.CreateDate.ToString();
            }
        }
        public string
        CommNetDBCollation
        {
            get
            {
                return SMODatabase.Collation.ToString();
            }
        }
        public string
        CommNetDBStatus
        {
            get
            {
                return SMODatabase.Status.ToString();
            }
        }
        public string
        CommNetDBReadOnly
        {
            get
            {
                return SMODatabase.ReadOnly.ToString();
            }
        }
        public string
        CommNetDBOwner
        {
            get
            {
                return SMODatabase.Owner;
            }
        }
        public string
        CommNetDBDataSpaceUsage
        {
            get
            {
                // SMO reports this figure in kilobytes; it is only formatted to text here.
                return SMODatabase.DataSpaceUsage.ToString();
            }
        }
        public string
        CommNetDBIndexSpaceUsage
        {
            get
            {
                return SMODatabase.IndexSpaceUsage.ToString();
            }
        }

        /// <summary>
        /// Looks up one child CommCell by id; on a match it writes the display and interface names
        /// to the ref arguments and returns true, and with no match it returns false and leaves
        /// both arguments as they were.
        /// </summary>
        public bool
        GetInfoForChildId(int childId, ref string ccname, ref string ccinterface)
        {
            bool retval = false;
            // The table name is not prefixed with QNet.., unlike read_registered_commcells, so
            // this query depends on the database the connection is currently using.
            string cmd = string.Format("SELECT DisplayName, InterfaceName FROM Child WHERE ChildId = {0}", childId);
            using (DataSet ds = ExecuteWithResults(cmd))
            {
                // Only the first row is read; with several rows for the same ChildId the rest are
                // ignored.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    // A direct cast, so a NULL DisplayName or InterfaceName (DBNull) makes this
                    // throw InvalidCastException instead of returning false.
                    ccname      = (string)ds.Tables[0].Rows[0][0];
                    ccinterface = (string)ds.Tables[0].Rows[0][1];
                    retval      = true;
                }
            }
            return retval;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. a'b
        /// becomes a''b; null stays null and string.Format then renders it as empty text.
        /// </summary>
        protected static string
        sql_escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Refreshes registered_commcells_ from QNet..Child and may be called again at any time.
        /// </summary>
        protected void
        read_registered_commcells()
        {
            // Columns are created on the first call only, so repeated refreshes do not try to add
            // the same column names again, which DataTable would reject.
            if (registered_commcells_.Columns.Count == 0)
            {
                registered_commcells_.Columns.Add("Child Id", System.Type.GetType("System.Int32"));
                registered_commcells_.Columns.Add("Display Name", System.Type.GetType("System.String"));
                registered_commcells_.Columns.Add("Interface Name", System.Type.GetType("System.String"));
                registered_commcells_.Columns.Add("Descritpion", System.Type.GetType("System.String"));
                registered_commcells_.Columns.Add("CommCell Client Name", System.Type.GetType("System.String"));
            }

            // Existing rows are dropped before the reload, so the table never mixes results of two
            // reads.
            registered_commcells_.Rows.Clear();
            // The three-part name QNet..Child targets the QNet database regardless of the current
            // database; ORDER BY ChildId DESC puts the highest id in row 0.
            using (DataSet ds = ExecuteWithResults("SELECT ChildId, DisplayName, InterfaceName, Description, CCClientName FROM QNet..Child ORDER BY ChildId DESC"))
            {
                // Copies the five result columns in the same order as the columns created above;
                // the DataTable converts each value to the column type, and DBNull is accepted for
                // nullable values.
                for (int ii = 0; ii < ds.Tables[0].Rows.Count; ++ii)
                    registered_commcells_.Rows.Add(ds.Tables[0].Rows[ii][0], ds.Tables[0].Rows[ii][1], ds.Tables[0].Rows[ii][2], ds.Tables[0].Rows[ii][3], ds.Tables[0].Rows[ii][4]);
            }
        } // read_registered_commcells

        /// <summary>
        /// Reads the identity of this CommNet from QNet..QNet; the table must hold at least one
        /// row, otherwise Rows[0] throws and the constructor fails.
        /// </summary>
        protected void
        read_qnet_info()
        {
            // TOP 1 without ORDER BY takes whichever row the server returns first, which only
            // matters if the table holds more than one row.
            using (DataSet ds = ExecuteWithResults("SELECT TOP 1 QNetId, InterfaceName, SWVersion FROM QNet..QNet"))
            {
                // Direct casts require an int QNetId and non-NULL strings; a DBNull in any column
                // throws InvalidCastException.
                QNetID = (int)ds.Tables[0].Rows[0][0];
                InterfaceName = (string)ds.Tables[0].Rows[0][1];
                SWVersion = (string)ds.Tables[0].Rows[0][2];
            }
        } // read_qnet_info

        /// <summary>
        /// Simple holder pairing a child id with its display name; both properties are freely
        /// settable after construction.
        /// </summary>
        public class
        RegisteredCommCell
        {
            public RegisteredCommCell(int childId, string displayName)
            {
                ChildId              = childId;
                DisplayName   = displayName;
            }

            public int ChildId
            {
                get;
                set;
            }
            public string DisplayName
            {
                get;
                set;
            }
        }; // RegisteredCommCell

        // =====
        // Methods related to: Register CommCell from migrated Entity
        // =====
        public
        void RegisterCommCell(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            // Registers the migrated CommServ as a child of this CommNet by calling
            // rg_PerformCommCellRegistration with positional arguments: {0} QNetID, {1} and {4}
            // the interface names passed through sql_escape, {2} the ChildId, {3}, {5} and {8} the
            // task's ForSQL display name, description and client name, {6} the value from
            // Win32.GetUnixTime, {7} 1 when SRMDBDump has content and 0 otherwise; the remaining
            // arguments, including the time zone text and the -5 offset, are fixed literals.
            string cmd = string.Format(
@"EXEC rg_PerformCommCellRegistration {0}, '{1}', {2}, '{3}', '{4}', '{5}', '', 1, '(GMT-05:00) Eastern Time (US & Canada)',
                                                                             -5, 'www.pelvevel.com', {6}, '', 0, 0, 1, {7}, 1, '{8}'",
                                        QNetID, 
                                        sql_escape(task.CommNetInterfaceName),
                                        task.ChildId,
                                        task.CommServDisplayNameForSQL,
                                        sql_escape(task.CommServInterfaceName),
                                        task.CommServDescriptionForSQL,
                                        Win32.GetUnixTime(),
                                        task.SRMDBDump.Length > 0 ? 1 : 0,
                                        task.CommServClientNameForSQL
                                     );
            // The 70 and 80 overloads stop after the registration call, while the 90 and 100
            // overloads go on to create a partition for the child.
            ExecuteNonQuery(cmd);


        }
        /// <summary>
        /// Same registration statement and arguments as the 70 overload; only the overload
        /// selection differs.
        /// </summary>
        public
        void RegisterCommCell(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string cmd = string.Format(
@"EXEC rg_PerformCommCellRegistration {0}, '{1}', {2}, '{3}', '{4}', '{5}', '', 1, '(GMT-05:00) Eastern Time (US & Canada)',
                                                                             -5, 'www.pelvevel.com', {6}, '', 0, 0, 1, {7}, 1, '{8}'",
                                        QNetID, 
                                        sql_escape(task.CommNetInterfaceName),
                                        task.ChildId,
                                        task.CommServDisplayNameForSQL,
                                        sql_escape(task.CommServInterfaceName),
                                        task.CommServDescriptionForSQL,
                                        Win32.GetUnixTime(),
                                        task.SRMDBDump.Length > 0 ? 1 : 0,
                                        task.CommServClientNameForSQL
                                     );
            ExecuteNonQuery(cmd);
        }
        /// <summary>
        /// Registration for a 90 CommServ, followed by the creation of a per-child partition.
        /// </summary>
        public
        void RegisterCommCell(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string cmd = string.Format( 
@"EXEC rg_PerformCommCellRegistration {0}, '{1}', {2}, '{3}', '{4}', '{5}', '', 1, '(GMT-05:00) Eastern Time (US & Canada)',
                                                                             -5, 'www.pelvevel.com', {6}, '', 0, 0, 1, {7}, 1, '{8}'",
                                        QNetID, 
                                        sql_escape(task.CommNetInterfaceName),
                                        task.ChildId,
                                        task.CommServDisplayNameForSQL,
                                        sql_escape(task.CommServInterfaceName),
                                        task.CommServDescriptionForSQL,
                                        Win32.GetUnixTime(),
                                        task.SRMDBDump.Length > 0 ? 1 : 0,
                                        task.CommServClientNameForSQL
                                     );
            ExecuteNonQuery(cmd);

            // Runs after registration, keyed by the same task.ChildId, so both statements refer to
            // the child that was just registered.
            cmd = string.Format( "EXEC rg_CreateCommCellPartition {0}", task.ChildId );
            ExecuteNonQuery( cmd );
        }

        /// <summary>
        /// Identical steps to the 90 overload: register with the same argument layout, then create
        /// the child partition.
        /// </summary>
        public
        void RegisterCommCell(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            string cmd = string.Format( 
@"EXEC rg_PerformCommCellRegistration {0}, '{1}', {2}, '{3}', '{4}', '{5}', '', 1, '(GMT-05:00) Eastern Time (US & Canada)',
                                                                             -5, 'www.pelvevel.com', {6}, '', 0, 0, 1, {7}, 1, '{8}'",
                                        QNetID, 
                                        sql_escape(task.CommNetInterfaceName),
                                        task.ChildId,
                                        task.CommServDisplayNameForSQL,
                                        sql_escape(task.CommServInterfaceName),
                                        task.CommServDescriptionForSQL,
                                        Win32.GetUnixTime(),
                                        task.SRMDBDump.Length > 0 ? 1 : 0,
                                        task.CommServClientNameForSQL
                                     );
            ExecuteNonQuery(cmd);

            // The partition step follows the registration in the same order as for 90; reversing
            // them would ask for a partition of a child that is not yet registered.
            cmd = string.Format( "EXEC rg_CreateCommCellPartition {0}", task.ChildId );
            ExecuteNonQuery( cmd );
        }

        // ==
        // Config
        // ==

        public
        void TransferConfig(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Resolves the path of this task's commcellupdate result file; the same name goes into
            // the SQL text and into the progress row.
            string filename = ResultFiles.full_file_name(ref task, "commcellupdate");

            // OPENROWSET BULK with SINGLE_CLOB reads the whole file as one character value, and
            // the path is opened by the SQL Server process, so the file must be reachable from the
            // server's side. The second argument is the display name of this machine's local time
            // zone, escaped for the literal.
            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX) = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_CommCellUpdate100 '{1}', @xml_data", sql_escape(filename), sql_escape(TimeZoneInfo.Local.DisplayName) );

            // A two-column table records which file and exact query were run so the progress
            // details can show them.
            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            // The details row is published before execution, so the file and query are reported
            // even when the statement then fails.
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            // One statement declares the variable, loads the file and runs ch_CommCellUpdate100.
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Same flow as the 100 overload but calls ch_CommCellUpdate90; it also uses the one-line
        /// DECLARE with initializer.
        /// </summary>
        public
        void TransferConfig(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string filename = ResultFiles.full_file_name(ref task, "commcellupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX) = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_CommCellUpdate90 '{1}', @xml_data", sql_escape(filename), sql_escape(TimeZoneInfo.Local.DisplayName) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Same flow for an 80 CommServ, calling ch_CommCellUpdate80.
        /// </summary>
        public
        void TransferConfig(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string filename = ResultFiles.full_file_name(ref task, "commcellupdate");

            // The separate DECLARE and SET has the same effect as the one-line initializer used by
            // the 90 and 100 overloads.
            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_CommCellUpdate80 '{1}', @xml_data", sql_escape(filename), sql_escape(TimeZoneInfo.Local.DisplayName) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }
        
        /// <summary>
        /// Same flow for a 70 CommServ, calling ch_CommCellUpdate70 with the same DECLARE/SET form
        /// as the 80 overload.
        /// </summary>
        public
        void TransferConfig(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            string filename = ResultFiles.full_file_name(ref task, "commcellupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_CommCellUpdate70 '{1}', @xml_data", sql_escape(filename), sql_escape(TimeZoneInfo.Local.DisplayName) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }
        // ==
        // Job History
        // ==

        public
        void TransferJobHistory(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Loads job history for a 100 CommServ in three stages: the BL file, the Aux file,
            // then every numbered core history file.
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("History Type", typeof (System.String));
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            // The details table is handed over while still empty; since it is the same object,
            // rows added below end up in the table already passed to the task.
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "BL History : Processing", null);
            // The BL and Aux files have fixed names and no existence check, so they are expected
            // to exist; a missing file surfaces as an error from the server's bulk read.
            filename = ResultFiles.full_file_name(ref task, "historyjobblupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobBLUpdate100 @xml_data", sql_escape(filename) );
            dt.Rows.Add( "BL", filename, cmd );
            // BL history is applied before Aux and before the numbered core files; this order is
            // kept in the 90 overload too.
            ExecuteNonQuery(cmd);

            // Each stage posts its own status text before its statement runs.
            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Aux History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historyjobauxupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobAuxUpdate100 @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Aux", filename, cmd );
            ExecuteNonQuery(cmd);

            // Multiple files for History
            for ( int ii = 0; ; ++ii )
            {
                // The series starts at historyjobupdate_0 and stops at the first missing index;
                // with files _0, _1 and _3, only _0 and _1 are loaded and _3 is never reached.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historyjobupdate", ii) );
                // This existence check runs on the local file system, while OPENROWSET opens the
                // path on the SQL Server side.
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobUpdate100 @xml_data", sql_escape(filename) );
                dt.Rows.Add( "Core", filename, cmd );

                // The count is ii + 1 with a plural s after the first file: ii = 0 gives "Core
                // History : 1 file", ii = 2 gives "Core History : 3 files".
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Core History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same three stages as the 100 overload, calling the 90 procedures
        /// ch_HistoryJobBLUpdate90, ch_HistoryJobAuxUpdate90 and ch_HistoryJobUpdate90.
        /// </summary>
        public
        void TransferJobHistory(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("History Type", typeof (System.String));
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "BL History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historyjobblupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobBLUpdate90 @xml_data", sql_escape(filename) );
            dt.Rows.Add( "BL", filename, cmd );
            ExecuteNonQuery(cmd);

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Aux History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historyjobauxupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobAuxUpdate90 @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Aux", filename, cmd );
            ExecuteNonQuery(cmd);

            // Multiple files for History
            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historyjobupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;

                // Here the status is posted before the query is built and logged, while the 100
                // overload logs the row first; both post it before executing.
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Core History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobUpdate90 @xml_data", sql_escape(filename) );
                dt.Rows.Add( "Core", filename, cmd );
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// For 80 only the numbered core history files are loaded; there is no BL or Aux stage and
        /// the details table has no History Type column.
        /// </summary>
        public
        void TransferJobHistory(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                // Same stop rule as the other series: the loop ends at the first index whose file
                // is absent, so an absent historyjobupdate_0 means nothing is loaded.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historyjobupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Core History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);

                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobUpdate80 @xml_data", sql_escape(filename) );
                // Two values only, matching this table's two columns; adding a third value here
                // would throw because the table has no third column.
                dt.Rows.Add( filename, cmd );
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same numbered-file loop as the 80 overload, calling ch_HistoryJobUpdate70.
        /// </summary>
        public
        void TransferJobHistory(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historyjobupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Core History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);

                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryJobUpdate70 @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );
                ExecuteNonQuery(cmd);
            }
        }

        // ==
        // MM History
        // ==
        public
        void TransferMMHistory(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Media management history for a 100 CommServ: fixed core, lib and stat files, then
            // the numbered historymmdrvupdate series.
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("History Type", typeof (System.String));
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Core History : Processing", null);
            // These procedure names carry no version suffix, and the 90 overload calls the same
            // ones.
            filename = ResultFiles.full_file_name(ref task, "historymmcoreupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMCoreUpdate @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Core", filename, cmd );
            ExecuteNonQuery(cmd);

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Lib History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historymmlibupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMLibUpdate @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Lib", filename, cmd );
            ExecuteNonQuery(cmd);

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Stat History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historymmstatupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMStateUpdate @xml_data", sql_escape(filename) );
            // The stage label is Stat while the procedure called is ch_HistoryMMStateUpdate.
            dt.Rows.Add( "Stat", filename, cmd );
            ExecuteNonQuery(cmd);

            // Multiple files for History
            for ( int ii = 0; ; ++ii )
            {
                // The drive series uses its own base name, so its indexes are independent of the
                // job history files; it stops at the first missing index.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historymmdrvupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMDrvUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( "MM", filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("MM History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same four stages and procedures as the 100 overload.
        /// </summary>
        public
        void TransferMMHistory(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("History Type", typeof (System.String));
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Core History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historymmcoreupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMCoreUpdate @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Core", filename, cmd );
            ExecuteNonQuery(cmd);

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Lib History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historymmlibupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMLibUpdate @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Lib", filename, cmd );
            ExecuteNonQuery(cmd);

            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Stat History : Processing", null);
            filename = ResultFiles.full_file_name(ref task, "historymmstatupdate");
            cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMStateUpdate @xml_data", sql_escape(filename) );
            dt.Rows.Add( "Stat", filename, cmd );
            ExecuteNonQuery(cmd);

            // Multiple files for History
            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historymmdrvupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMDrvUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( "MM", filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("MM History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// For 80 the media history comes as one numbered series, historymmupdate_N, applied
        /// through ch_HistoryMMUpdate with no separate core, lib or stat files.
        /// </summary>
        public
        void TransferMMHistory(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                // Indexes start at 0 and stop at the first missing file, as in the other series.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historymmupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("MM History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same single series and procedure as the 80 overload.
        /// </summary>
        public
        void TransferMMHistory(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "historymmupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_HistoryMMUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("MM History : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }
        // ==
        // Media VT
        // ==

        public
        void TransferMediaVTData(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Applies every numbered mediavtupdate file through ch_MediaVTUpdate, stopping at the
            // first missing index.
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                // The 90 and 80 overloads build the same file names and call the same procedure.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "mediavtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_MediaVTUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                // The status text names no data type; e.g. on the second file it reads "Processing
                // : 2 files".
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same loop, file series and procedure as the 100 overload.
        /// </summary>
        public
        void TransferMediaVTData(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "mediavtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_MediaVTUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }
        
        /// <summary>
        /// Same loop again for an 80 CommServ.
        /// </summary>
        public
        void TransferMediaVTData(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "mediavtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_MediaVTUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// For a 70 CommServ no media VT data is loaded; only a status message is posted.
        /// </summary>
        public
        void TransferMediaVTData(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            // Posts a status only, with no details table and no SQL, so nothing is executed for
            // this data type.
            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Not supported for R7.0", null);
        }


        // ==
        // Action VT
        // ==

        public
        void TransferActionVTData(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Applies every numbered actionvtupdate file through ch_VTActionUpdate, stopping at
            // the first missing index.
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                // File names follow the same base_index pattern as the other series; only the base
                // name differs.
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "actionvtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_VTActionUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same series and procedure as the 100 overload.
        /// </summary>
        public
        void TransferActionVTData(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "actionvtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_VTActionUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }
        
        /// <summary>
        /// Same series and procedure again for 80.
        /// </summary>
        public
        void TransferActionVTData(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "actionvtupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_VTActionUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Like the media VT overload for 70, this only reports that the data type is not
        /// supported.
        /// </summary>
        public
        void TransferActionVTData(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, "Not supported for R7.0", null);
        }

        // ==
        // Updating SRM info
        // ==

        public
        void TransferSRMData(
                    ref Task task,
                    CommServDatabase80 commservdb,
                    SRMDatabase        srmdb )
        {
            // Applies the numbered srmupdate files; which overload runs is chosen by the static
            // type of commservdb, and the 80 one calls ch_SRMUpdate.
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "srmupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                // The procedure name is the only difference between the three SRM overloads: no
                // suffix here, 90 and 100 in the others.
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_SRMUpdate @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same srmupdate series, sent to ch_SRMUpdate90.
        /// </summary>
        public
        void TransferSRMData(
                    ref Task task,
                    CommServDatabase90 commservdb,
                    SRMDatabase        srmdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "srmupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_SRMUpdate90 @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Same srmupdate series, sent to ch_SRMUpdate100; there is no SRM overload for a 70
        /// CommServ.
        /// </summary>
        public
        void TransferSRMData(
                    ref Task task,
                    CommServDatabase100 commservdb,
                    SRMDatabase       srmdb )
        {
            string   filename    = string.Empty;
            string   cmd         = string.Empty;

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );

            for ( int ii = 0; ; ++ii )
            {
                filename = ResultFiles.full_file_name(ref task, string.Format("{0}_{1}", "srmupdate", ii) );
                if ( new System.IO.FileInfo( filename ).Exists == false )
                    break;
                cmd      = string.Format( 
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_SRMUpdate100 @xml_data", sql_escape(filename) );
                dt.Rows.Add( filename, cmd );

                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                    string.Format("Processing : {0} file{1}", ii + 1, ii == 0 ? "" : "s"), null);
                ExecuteNonQuery(cmd);
            }
        }


        // ==
        // Updating Events related data
        // ==

        public
        void TransferEventsData(
                    ref Task task,
                    CommServDatabase100 commservdb )
        {
            // Events come from one fixed eventsupdate file, applied through ch_EventUpdate, and
            // all four overloads build the same statement.
            string filename = ResultFiles.full_file_name(ref task, "eventsupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_EventUpdate @xml_data", sql_escape(filename) );

            // As in TransferConfig, the details row is filled and published before the statement
            // runs.
            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Identical to the 100 overload.
        /// </summary>
        public
        void TransferEventsData(
                    ref Task task,
                    CommServDatabase90 commservdb )
        {
            string filename = ResultFiles.full_file_name(ref task, "eventsupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_EventUpdate @xml_data", sql_escape(filename) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Identical to the 100 overload.
        /// </summary>
        public
        void TransferEventsData(
                    ref Task task,
                    CommServDatabase80 commservdb )
        {

            string filename = ResultFiles.full_file_name(ref task, "eventsupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_EventUpdate @xml_data", sql_escape(filename) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Identical to the 100 overload; unlike the media and action VT data, events are also
        /// loaded for 70.
        /// </summary>
        public
        void TransferEventsData(
                    ref Task task,
                    CommServDatabase70 commservdb )
        {
            string filename = ResultFiles.full_file_name(ref task, "eventsupdate");

            string cmd = string.Format(
@"DECLARE @xml_data NVARCHAR(MAX)
SET @xml_data = (SELECT * FROM OPENROWSET ( BULK '{0}', SINGLE_CLOB ) AS xml_data)
EXEC ch_EventUpdate @xml_data", sql_escape(filename) );

            DataTable dt = new DataTable();
            dt.Columns.Add("File Name", typeof(System.String));
            dt.Columns.Add("SQL Query", typeof(System.String));
            dt.Rows.Add( filename, cmd );
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt );
            ExecuteNonQuery(cmd);
        }

        // ==================
        // // INNER CLASSES \\

        public class
        DBBackup
        {
            /// <summary>
            /// Starts with no dump file and no restore request, so CanRestore is false until
            /// DumpFileName is set.
            /// </summary>
            public DBBackup()
            {
                DumpFileName    = string.Empty;
                RestoreRequested = false;
            }

            /// <summary>
            /// Runs a full backup of the QNet database to DumpFileName through SMO, relaying
            /// progress, server messages and the outcome through ProgressEventData, which must be
            /// assigned before this is called. Success and Error are set in the Complete handler.
            /// </summary>
            internal void
            ExecuteBackup()
            {
                // Kick off backup
                Backup backupDatabase = new Backup();
                // Captured by the Information handler and created there only when the first
                // message arrives, so a backup that sends no information messages publishes no
                // details table.
                DataTable dt          = null;

                // Action Database with Incremental false makes this a full backup rather than a
                // differential or log backup.
                backupDatabase.Action                   = BackupActionType.Database;
                backupDatabase.BackupSetDescription     = "ImportCommServDB : QNet Database FULL Backup";
                // The set name carries the server name of the program's shared SQL connection.
                backupDatabase.BackupSetName            = string.Format("QNet Database FULL Backup. {0}", Program.SQLServerConnection.ServerName);
                backupDatabase.Database                 = "QNet";
                // Writes to DumpFileName as a file device; this path is used by the server, not by
                // this process.
                BackupDeviceItem backupDevice           = new BackupDeviceItem(DumpFileName, DeviceType.File);
                backupDatabase.Devices.Add(backupDevice);
                backupDatabase.Incremental              = false;
                // TruncateOnly is the SMO log truncation option applied together with this full
                // backup.
                backupDatabase.LogTruncation            = BackupTruncateLogType.TruncateOnly;
                // A value of 1 asks SMO to raise PercentComplete at every percent, giving up to
                // 100 status updates.
                backupDatabase.PercentCompleteNotification = 1;
                backupDatabase.PercentComplete += 
                    new PercentCompleteEventHandler
                    (
                        delegate(object sender, PercentCompleteEventArgs e)
                        {
                            ProgressEventData( ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                                string.Format("Processing : {0}% complete", e.Percent), null);
                        }
                    );
                // Collects each server information message as a row of Source, Number and Message
                // in the shared details table.
                backupDatabase.Information +=
                    delegate(object sender, ServerMessageEventArgs e)
                    {
                        // Creates and publishes the table once; later messages only add rows to
                        // the table already handed over.
                        if (dt == null)
                        {
                            dt = new DataTable();
                            dt.Columns.Add("Source", typeof(System.String));
                            dt.Columns.Add("Number", typeof(System.Int32));
                            dt.Columns.Add("Information", typeof(System.String));
                            ProgressEventData( ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, 
                                string.Empty, dt );
                        }
                        dt.Rows.Add(e.Error.Source, e.Error.Number, e.Error.Message);
                    };
                // Decides the result from the completion message text, since the outcome is read
                // from the server's final message.
                backupDatabase.Complete +=
                    delegate(object sender, ServerMessageEventArgs e)
                    {
                        // Case-insensitive search for the server's success wording; any other
                        // completion text counts as failure.
                        bool    result_okay = e.Error.Message.IndexOf("BACKUP DATABASE successfully processed", StringComparison.CurrentCultureIgnoreCase) >= 0;
                        string  status      = result_okay == true ? const_str_SUCCESS : const_str_FAILURE;
                        ProcessLogEntry.EntrySeverity severity = result_okay == true ? ProcessLogEntry.EntrySeverity.info : ProcessLogEntry.EntrySeverity.error;

                        ProgressEventData(ProgressEventAction.severity | 
                                          ProgressEventAction.status, 
                                          severity, string.Empty, 
                                          status, null);

                        // On failure the dump file name is cleared, which makes CanRestore false
                        // so a failed dump is never offered for restore.
                        if (result_okay == false)
                            DumpFileName    = string.Empty;

                        // Success and Error are written only here, so they keep their previous
                        // values until a backup completes.
                        Success         = result_okay;
                        Error           = e.Error;
                    };

                // Announces a new log event with the dump file name and 0% before starting, so the
                // percent updates that follow belong to this event.
                ProgressEventData( ProgressEventAction.newevent | ProgressEventAction.severity | 
                                      ProgressEventAction.message | ProgressEventAction.status, 
                    ProcessLogEntry.EntrySeverity.info, string.Format("Create CommNet database backup {0}",  DumpFileName), 
                    "Processing : 0% complete", null);
               
                // All handlers are attached before this call, so no progress or completion message
                // raised by it is missed.
                backupDatabase.SqlBackup(Program.SQLServerConnection.Server);
            } // ExecuteBackup
            /// <summary>
            /// Restores QNet from DumpFileName, choosing the last backup set in the file, and
            /// reports progress through ProgressEventData.
            /// </summary>
            internal void
            ExecuteRestore()
            {
                // Restore the newest backup set of the file, the one ExecuteBackup appended last
                Restore restoreDatabase = new Restore();
                // Targets the same database name that ExecuteBackup backs up.
                restoreDatabase.Database                  = "QNet";
                restoreDatabase.Devices.AddDevice(DumpFileName, DeviceType.File);
                // ReadBackupHeader returns one row per backup set in the file, so the row count is
                // the position of the newest set; a file holding 3 sets gives FileNumber 3.
                restoreDatabase.FileNumber                = restoreDatabase.ReadBackupHeader(Program.SQLServerConnection.Server).Rows.Count;
                restoreDatabase.PercentCompleteNotification = 1;
                restoreDatabase.PercentComplete +=
                    delegate(object sender, PercentCompleteEventArgs e)
                    {
                        ProgressEventData( ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty,
                            string.Format("Processing : {0}% complete", e.Percent), null);
                    };

                ProgressEventData( ProgressEventAction.newevent | ProgressEventAction.severity |
                                      ProgressEventAction.message | ProgressEventAction.status,
                    ProcessLogEntry.EntrySeverity.info, string.Format("Restore CommNet database from backup {0}", DumpFileName),
                    "Processing : 0% complete", null);

                // Progress is relayed by the handler attached above; if SqlRestore throws, the
                // success status and the reset below are skipped.
                restoreDatabase.SqlRestore(Program.SQLServerConnection.Server);

                // Success is posted once SqlRestore returns, without examining any completion
                // message as ExecuteBackup does.
                ProgressEventData( ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty, const_str_SUCCESS, null);
                // Cleared only after a restore that returned normally, so a failed attempt leaves
                // the request set.
                RestoreRequested = false;
            } // ExecuteRestore

            // Public members
            public bool           RestoreRequested
            {
                get;
                set;
            }
            /// <summary>
            /// Set by the backup Complete handler: true only when the completion message matched
            /// the success text.
            /// </summary>
            public bool           Success
            {
                get;
                set;
            }
            /// <summary>
            /// The server message from the last completed backup; the setter is protected, so code
            /// outside the class can only read it.
            /// </summary>
            public System.Data.SqlClient.SqlError   Error
            {
                get;
                protected set;
            }
            /// <summary>
            /// True whenever DumpFileName is non-empty, which holds after a backup unless its
            /// Complete handler reported failure and cleared the name.
            /// </summary>
            public bool           CanRestore
            {
                get
                {
                    return (DumpFileName.Length > 0);
                }
            }
            /// <summary>
            /// Path of the dump file used by both backup and restore; it must be set before either
            /// runs and is cleared after a failed backup.
            /// </summary>
            public string         DumpFileName
            {
                get;
                set;
            }

            // // PRIVATE \\ ////////////////////////////////////////////////////////

            private const string              const_str_PROCESSING  = "Processing...";
            /// <summary>
            /// Status texts posted to the progress log for the outcome of a backup or restore.
            /// </summary>
            private const string              const_str_SUCCESS     = "Success";
            private const string              const_str_FAILURE     = "Failure";

            // // INTERNAL \\ ///////////////////////////////////////////////////////

            internal ProgressEvent            ProgressEventData;
        } // DBBackup

        // ===================================================================

    }; // CommNetDatabase: DatabaseBase

    // =============================================================

} // namespace ImportCommServDB
