/*
 * Registers this database in QNetReg and exports its data by running a fixed set of collection
 * stored procedures. UpdateRegistration stores the new registration row ID in task.CommServRegId.
 * The job history and MM Drv loops pass that ID to their procedures, so they expect it to be set
 * already. Each collection method builds an SQL command string, runs it, and writes the returned
 * DataSet to a file through ResultFiles.xml_data_to_file. When a DataTable is supplied, it also
 * adds one summary row per file. Several methods page through a range of jobs or times and write
 * numbered files, one per page.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
	/// <summary>
	/// Release-specific subclass. It supplies the release ID and build string, the registration
	/// insert, and the ordered list of collection delegates.
	/// </summary>
	public class CommServDatabase90 : CommServDatabase
	{
		/// <summary>
		/// Empty, so GetSchemaScripts returns no create scripts for this release.
		/// </summary>
		private readonly string[] create_scripts_ = {}; 
		/// <summary>
		/// Empty as well, so every non-create script type also yields no scripts.
		/// </summary>
		private readonly string[] other_scripts_ = {}; 
 
		public CommServDatabase90(Microsoft.SqlServer.Management.Smo.Database db)
			: base(db)
		{
		}

		/// <summary>
		/// Release ID reported for this subclass, taken from the shared GalaxyConstants
		/// enumeration.
		/// </summary>
		public override int ReleaseId
		{
			get { return (int)GalaxyConstants.Releases.SIM_ID_GX_REL90; }
		}

		/// <summary>
		/// Fixed build text reported alongside ReleaseId.
		/// </summary>
		public override string ReleaseBuild
		{
			get { return "0(BUILD82)"; }
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
		/// a'b becomes a''b. Null stays null, and string.Format renders it as an empty string.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles each closing bracket so the value can sit inside a [..] identifier, for example
		/// x]y becomes x]]y. Null passes through unchanged.
		/// </summary>
		private static string SqlName(string value)
		{
			return value == null ? null : value.Replace("]", "]]");
		}

        /// <summary>
        /// Replaces the registration row and reads its ID back into task.CommServRegId. The later
        /// collection procedures pass that ID to identify this registration.
        /// </summary>
        public override void UpdateRegistration(ref Task task)
		{
            // Empties QNetReg first, so the row inserted next is the only one and the TOP 1 query
            // below finds it.
            ExecuteNonQuery(string.Format("DELETE FROM [{0}]..QNetReg", SqlName(Name)));
            // Placeholder {5} (ChildId) fills both CommCellNumber and LastCommCellNumberSent. {6}
            // repeats CommNetVersion as QNetServerVersion. {7}, a fixed timestamp string, fills
            // every Last*UpdateTime column. Interface names are escaped here with SqlText, while
            // display names use the task's ForSQL properties as they are.
            ExecuteNonQuery(String.Format(
@"INSERT INTO QNetReg (RegStatus, RegTimeStamp, QNetDisplayName, QNetInterfaceName, QNetAgentVersion, 
                                                             NetworkAuthPassword, ConnectionType, CommCellDisplayName, CommCellInterfaceName,
                                                             CommCellNumber, LastCommCellNumberSent, SendUpdate, QNetServerVersion, LastHistoryJobUpdateTime, 
                                                             LastHistoryMMUpdateTime, LastCommCellUpdateTime, IsPrimaryServer, 
                                                             LastHistoryJobBLUpdateTime, LastHistoryJobAUXUpdateTime, LastHistoryMMCoreUpdateTime, 
                                                             LastHistoryMMStatUpdateTime, LastHistoryMMDrvUpdateTime, GUID )
                                                 VALUES     (1, QNet.dbo.GetUnixTime(GETDATE()), '{0}', '{1}', '{2}', '2', 0, '{3}', '{4}', {5}, {5}, 1, '{6}', '{7}', '{7}', '{7}', 1, '{7}', '{7}', '{7}', '{7}', '{7}', '{8}')",
				  task.CommNetDisplayNameForSQL, 
				  SqlText(task.CommNetInterfaceName),
				  task.CommNetVersion,
				  task.CommServDisplayNameForSQL,
				  SqlText(task.CommServInterfaceName), 
				  task.ChildId, 
                  task.CommNetVersion,
			      "1970-01-01 00:00:00.000",
			      task.CommNetGUID.ToString()));

            // Takes the largest ID. Because the table was just emptied, this is the row inserted
            // above.
            DataSet spResults = ExecuteWithResults(string.Format("SELECT TOP 1 ID FROM [{0}]..QNetReg ORDER BY ID DESC", SqlName(Name)));
            try
            {
                // Needs at least one row with an int ID column. An empty result throws here, and
                // the finally block still disposes the DataSet.
                task.CommServRegId = (int)spResults.Tables[0].Rows[0][0];
            }
            finally
            {
                if (spResults != null)
                    spResults.Dispose();
            }
		}
		
		/// <summary>
		/// Any script type other than createscripts falls through to other_scripts_.
		/// </summary>
		public override string[] GetSchemaScripts(SourceDataBase.ScriptsType script_type)
		{
			switch (script_type)
			{
				case ScriptsType.createscripts:
					return create_scripts_;
				default:
					return other_scripts_;
			}		
		}
        /// <summary>
        /// Builds the collection list in a fixed order. CommCell update comes first; it inserts the
        /// package row and sets SRMUpdateStartTime. Each delegate takes the task by ref plus an
        /// optional summary table.
        /// </summary>
        public override collect_data_stored_proc[] GetCollectionProcs()
		{
            return new collect_data_stored_proc[]
			{
				new collect_data_stored_proc(executesp_GetCommCellUpdate),
				new collect_data_stored_proc(executesp_GetJobHistoryBLUpdate),
				new collect_data_stored_proc(executesp_GetJobHistoryUpdate),
				new collect_data_stored_proc(executesp_GetJobHistoryAuxUpdate),
				new collect_data_stored_proc(executesp_GetMMHistoryCoreUpdate),
				new collect_data_stored_proc(executesp_GetMMHistoryStatUpdate),
				new collect_data_stored_proc(executesp_GetMMHistoryLibUpdate),
				new collect_data_stored_proc(executesp_GetMMHistoryDrvUpdate),
				new collect_data_stored_proc(executesp_GetEventsSince),
				new collect_data_stored_proc(executesp_GetMediaVTUpdate),
				new collect_data_stored_proc(executesp_GetActionVTUpdate)
			};
		}
 
		/// <summary>
		/// Runs the CommCell update procedure and writes one file. It then sets the task's SRM
		/// start time from the stored value.
		/// </summary>
		private void executesp_GetCommCellUpdate(ref Task task, DataTable dt)
		{
			// The NOT EXISTS guard makes repeated runs add at most one row for this ClientId and
			// package ID pair.
			string insertPackages = 
@"INSERT INTO simInstalledPackages (ClientId, simPackageID, OpTime, Optype, UserID, HighestSP, AdditionalPatches, MissingPatches, Node, IsActive, SpMinorVersion, Baseline, BaselineDeltaSP, BaselineDeltaUpdate) 
	                                                         SELECT 2, 801, GETUTCDATE(), 'DBUPGRADE', 0, 0, '', 'None', '', 0, 0, 0, '0', '' 
	                                                         WHERE NOT EXISTS(SELECT * FROM simInstalledPackages WHERE ClientId = 2 AND simPackageID = 801)";
			ExecuteNonQuery(insertPackages);

			// Passes the child ID, both CommServ names, the current Unix time and the local time
			// zone's display name. Single quotes in the time zone name are doubled inline.
			string spCmd = string.Format("EXEC cn_GetCommCellUpdate {0}, N'{1}', N'{2}', 'www.pelvevel.com', {3}, '{4}'",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				Win32.GetUnixTime(),
				TimeZoneInfo.Local.DisplayName.Replace("'","''"));

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			// Status is reported before the query, so it stays visible while the procedure runs.
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "CommCell information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				// stats supplies the file name, size and free space for the summary row.
				stats = ResultFiles.xml_data_to_file(ref task, "commcellupdate", spResults);
			} 
			finally
			{
				// Disposed whether or not writing the file succeeded.
				if (spResults != null) spResults.Dispose();
			}

			// Summary columns are the label, file name, file size, free space and elapsed time.
			// The time uses ts.Hours, which excludes whole days; for example, 3725 seconds formats
			// as 01:02:05.
			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "CommCell Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}

			// Set the SRM log update range
			task.SRMUpdateStartTime = GetCommNetSRMUpdateStartTime();
		}
        /// <summary>
        /// Runs the job history BL procedure once with the current Unix time and writes
        /// historyjobblupdate.
        /// </summary>
        private void executesp_GetJobHistoryBLUpdate(ref Task task, DataTable dt)
		{
			string spCmd = string.Format("EXEC cn_GetHistoryJobBLUpdate {0}, '{1}', '{2}', {3}, 0, 0",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "History job BL information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "historyjobblupdate", spResults);
			} 
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "Job History BL Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}
        /// <summary>
        /// Same single-call pattern as the BL method. It passes an extra 0 before the time argument
        /// and writes historyjobauxupdate.
        /// </summary>
        private void executesp_GetJobHistoryAuxUpdate(ref Task task, DataTable dt)
		{
            string spCmd = string.Format("EXEC cn_GetHistoryJobAuxUpdate {0}, '{1}', '{2}', 0, {3}, 0, 0",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "History job Aux information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "historyjobauxupdate", spResults);
			} 
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "Job History Aux Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}
		/// <summary>
		/// Pages through job history in packets of task.JobsPerPacket, writing historyjobupdate_0,
		/// _1 and so on. Each pass first asks cn_GetLastHistoryJobParams for a row count and the
		/// last job ID, then fetches the update for that range, then deletes the temp rows already
		/// consumed.
		/// </summary>
		private void executesp_GetJobHistoryUpdate(ref Task task, DataTable dt)
		{
			uint fileCount = 0;
			int threadId = Win32.GetCurrentWin32ThreadId();
			int lastJobId = 0;
            
			int startTime = GetCommNetJobHistoryUpdateStartTime();
			int returnedResults = 0;

            // Both bounds are captured once, so the range does not grow while pages are fetched.
            int currentTime = Win32.GetUnixTime();
            int endTime = currentTime;
            int lastEndTimeInCommServ = currentTime;
            do
            {
                DateTime start = DateTime.Now;
                ResultFiles.FileStats stats = null;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, String.Format("History job core information : {0} file{1}", fileCount + 1, (fileCount == 0) ? "" : "s"), null);

                string spCmd = string.Format("EXEC cn_GetLastHistoryJobParams {0}, {1}, {2}, {3}, {4}, {5}, 0, 0",
                    task.CommServRegId,
                    fileCount,
                    threadId,
                    startTime,
                    lastEndTimeInCommServ,
                    task.JobsPerPacket);

                DataSet spResults = ExecuteWithResults(spCmd);
                try
                {
                    // The count is parsed from text, so any numeric column type works. The last
                    // job ID must already be an int.
                    returnedResults = int.Parse(spResults.Tables[0].Rows[0][0].ToString());
                    lastJobId = (int)spResults.Tables[0].Rows[0][1];
                }
                finally
                {
                    if (spResults != null)
                        spResults.Dispose();
                }
                // {9} passes endTime twice. {6} tells the procedure which page, by file index, is
                // wanted.
                string updateCommand = string.Format("EXEC cn_GetHistoryJobUpdate {0}, {1}, '{2}', '{3}', {4}, {5}, 0, {6}, {7}, {8}, {9}, {9}, 0",
                    task.CommServRegId,
                    task.ChildId,
                    task.CommServDisplayNameForSQL,
                    SqlText(task.CommServInterfaceName),
                    startTime,
                    lastJobId,
                    fileCount,
                    threadId,
                    task.JobsPerPacket,
                    endTime);

                DataSet updateResults = ExecuteWithResults(updateCommand);
                try
                {
                    // The file index goes into the file name, so every page gets a distinct file.
                    stats = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "historyjobupdate", fileCount), updateResults);
                }
                finally
                {
                    if (updateResults != null) updateResults.Dispose();
                }
               
                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - start;
                    dt.Rows.Add(new object[] { "Job History Core Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // Uses the index before it is incremented. With 500 jobs per packet, the first
                // pass deletes IDs up to 500, the second up to 1000, and so on.
                string spCleanTempTable = string.Format("DELETE CNHistoryJob_UpdateTemp WHERE ID <= {0} AND RegID = {1}",
                    (fileCount + 1) * task.JobsPerPacket,
                    task.CommServRegId);
                ExecuteNonQuery(spCleanTempTable);

                fileCount++;
                // Only a short page moves startTime, and it moves it to the last job ID. Full
                // pages leave startTime unchanged, so the loop continues with the next file index.
                // It ends once startTime reaches endTime.
                if (returnedResults < task.JobsPerPacket)
                    startTime = lastJobId;
            }
            while (startTime < endTime);
        
		}
        /// <summary>
        /// The command has no EXEC keyword. SQL Server still runs a procedure named as the first
        /// statement of a batch. {4}, the current time, is passed twice after the stored MM start
        /// time.
        /// </summary>
        private void executesp_GetMMHistoryCoreUpdate(ref Task task, DataTable dt)
		{
			string spCmd = string.Format("cn_GetHistoryMMCoreUpdate {0}, '{1}', '{2}', {3}, {4}, {4}, 0",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				GetCommNetMMHistoryUpdateStartTime(),
                Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "History MM core information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "historymmcoreupdate", spResults);
			} 
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "MM History Core Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}
        /// <summary>
        /// Same pattern as MM core, with the stat procedure and the historymmstatupdate file.
        /// </summary>
        private void executesp_GetMMHistoryStatUpdate(ref Task task, DataTable dt)
		{
			string spCmd = string.Format("cn_GetHistoryMMStateUpdate {0}, '{1}', '{2}', {3}, {4}, {4}, 0",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				GetCommNetMMHistoryUpdateStartTime(),
				Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "History MM stat information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "historymmstatupdate", spResults);
			}
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "MM History Stat Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}
        /// <summary>
        /// Same pattern as MM core, with the lib procedure and the historymmlibupdate file.
        /// </summary>
        private void executesp_GetMMHistoryLibUpdate(ref Task task, DataTable dt)
		{
			string spCmd = string.Format("cn_GetHistoryMMLibUpdate {0}, '{1}', '{2}', {3}, {4}, {4}, 0",
				task.ChildId,
				task.CommServDisplayNameForSQL,
				SqlText(task.CommServInterfaceName),
				GetCommNetMMHistoryUpdateStartTime(),
				Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "History MM lib information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "historymmlibupdate", spResults);
			}
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "MM History Lib Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}

		/// <summary>
		/// Walks time windows from the stored MM start time up to the current time, writing
		/// historymmdrvupdate_N per window.
		/// </summary>
		private void executesp_GetMMHistoryDrvUpdate(ref Task task, DataTable dt)
		{
			uint fileCount = 0;
			int threadId = Win32.GetCurrentWin32ThreadId();
			int currentTime = Win32.GetUnixTime();

            int startTime = GetCommNetMMHistoryUpdateStartTime();
            // Both start at the stored value, so the first window begins there once startTime
            // takes endTime below.
            int endTime = GetCommNetMMHistoryUpdateStartTime();

			do
			{
				ResultFiles.FileStats stats = null;
				DateTime start = DateTime.Now;
				task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, String.Format("History MM data information : {0} file{1}", fileCount+1, (fileCount == 0) ? "" : "s"), null);

				// Each window starts where the previous one ended. endTime is set to start plus
				// PacketInterval, or to currentTime when less than one interval remains. With
				// start 1000, current 5000 and interval 1800, and the procedure returning the end
				// it was given, the windows are 1000 to 2800, 2800 to 4600, then 4600 to 5000.
				startTime = endTime;
				endTime = (currentTime - endTime) > task.PacketInterval ? startTime + task.PacketInterval : currentTime;

				// The newline separates the DELETE and the EXEC in one batch. This clears this
				// registration's temp rows before each window. The file index argument is always 0
				// here.
				string paramsCommand = string.Format("DELETE FROM CNHistoryMM_UpdateTemp WHERE RegId = {0} \nEXEC cn_GetLastHistoryMMParams {0}, {1}, {2}, {3}, {4}, {5}, 0, 0",
					task.CommServRegId,
					0,
					threadId,
					startTime,
					endTime,
					task.DrivesPerPacket);

				DataSet paramsResults = ExecuteWithResults(paramsCommand);
				try
				{
                    int retResults = int.Parse(paramsResults.Tables[0].Rows[0][0].ToString());
					// The procedure's second column replaces endTime. That value bounds the update
					// call and the loop test, and it starts the next window.
					endTime = (int)paramsResults.Tables[0].Rows[0][1];
				}
				finally
				{
					if (paramsResults != null) paramsResults.Dispose();
				}

                string updateCommand = string.Format("EXEC cn_GetHistoryMMDrvUpdate {0}, {1}, '{2}', '{3}', {4}, {5}, 0, 0, {6}, {7}",
					task.CommServRegId,
					task.ChildId,
					task.CommServDisplayNameForSQL,
					SqlText(task.CommServInterfaceName),
					startTime,
					endTime,
					threadId,
					task.DrivesPerPacket);

				DataSet updateResults = ExecuteWithResults(updateCommand);
				try 
				{
					// Numbered by fileCount before the increment below.
					stats = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "historymmdrvupdate", fileCount), updateResults);
				} 
				finally
				{
					if (updateResults != null) updateResults.Dispose();
				}

				fileCount++;

				if (dt != null)
				{
					TimeSpan ts = DateTime.Now-start;
					dt.Rows.Add(new object[] { "MM History Data Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
				}
			}
			while (endTime < currentTime);
		}
        /// <summary>
        /// Runs the events procedure once with the current Unix time and writes eventsupdate.
        /// </summary>
        private void executesp_GetEventsSince(ref Task task, DataTable dt)
		{
			string spCmd = 
				string.Format("EXEC cn_GetEventsSince {0}, '{1}', '{2}', 0, {3}", task.ChildId, task.CommServDisplayNameForSQL, SqlText(task.CommServInterfaceName), Win32.GetUnixTime());

			ResultFiles.FileStats stats = null;
			DateTime start = DateTime.Now;
			task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, "Events information", null);
			DataSet spResults = ExecuteWithResults(spCmd);
			try 
			{
				stats = ResultFiles.xml_data_to_file(ref task, "eventsupdate", spResults);
			} 
			finally
			{
				if (spResults != null) spResults.Dispose();
			}

			if (dt != null)
			{
				TimeSpan ts = DateTime.Now-start;
				dt.Rows.Add(new object[] { "Events History Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
			}
		}

        /// <summary>
        /// Steps through fixed PacketInterval windows from the stored Media VT start time. Each
        /// call also passes the overall end time. With start 100, interval 3600 and end 8000, the
        /// calls cover 100 to 3700, 3700 to 7300 and 7300 to 10900, then the loop stops. The
        /// do-while makes at least one call, even when start is not before end.
        /// </summary>
        private void executesp_GetMediaVTUpdate(ref Task task, DataTable dt)
        {
            int startTime = GetCommNetMediaVTUpdateStartTime();
            int endTime = Win32.GetUnixTime();
            uint fileCount = 0;
            do
            {
                ResultFiles.FileStats stats = null;
                DateTime start = DateTime.Now;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, String.Format("Vault tracker media information : {0} file{1}", fileCount + 1, (fileCount == 0) ? "" : "s"), null);

                // The empty quoted argument sits between the window end and the overall end time.
                string spCmd =
                    string.Format("EXEC cn_GetMediaVTUpdate {0}, '{1}', '{2}', {3}, {4}, '', {5}", 
                    task.ChildId, 
                    task.CommServDisplayNameForSQL, 
                    SqlText(task.CommServInterfaceName), 
                    startTime, 
                    startTime + task.PacketInterval, 
                    endTime);

                DataSet spResults = ExecuteWithResults(spCmd);
                try
                {
                    stats = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "mediavtupdate", fileCount), spResults);
                }
                finally
                {
                    if (spResults != null) spResults.Dispose();
                }

                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - start;
                    dt.Rows.Add(new object[] { "Vault Tracker Media Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // Advances by whole intervals regardless of what the procedure returned.
                startTime += task.PacketInterval;
                fileCount++;
            }
            while (startTime < endTime);
        }
        /// <summary>
        /// Same windowing as the Media VT method. It uses the stored Action VT start time and
        /// writes actionvtupdate_N files.
        /// </summary>
        private void executesp_GetActionVTUpdate(ref Task task, DataTable dt)
        {
            int startTime = GetCommNetActionVTUpdateStartTime();
            int endTime = Win32.GetUnixTime();
            uint fileCount = 0;
            do
            {
                ResultFiles.FileStats stats = null;
                DateTime start = DateTime.Now;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, String.Empty, String.Format("Vault tracker action information : {0} file{1}", fileCount + 1, (fileCount == 0) ? "" : "s"), null);

                string spCmd = 
                    string.Format("EXEC cn_GetVTActionUpdate {0}, '{1}', '{2}', {3}, {4}, {5}", 
                    task.ChildId, 
                    task.CommServDisplayNameForSQL, 
                    SqlText(task.CommServInterfaceName), 
                    startTime, 
                    startTime + task.PacketInterval, 
                    endTime);

                DataSet spResults = ExecuteWithResults(spCmd);
                try
                {
                    stats = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "actionvtupdate", fileCount), spResults);
                }
                finally
                {
                    if (spResults != null) spResults.Dispose();
                }

                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - start;
                    dt.Rows.Add(new object[] { "Vault Tracker Action Update", stats.FileName, stats.FileSize, stats.FreeSpace, String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // Same advance as the media loop. The last window's upper bound may pass endTime.
                startTime += task.PacketInterval;
                fileCount++;
            }
            while (startTime < endTime);
        }
	}
}
