/*
 * Registers one collection record in the source database's QNetReg table, then runs a fixed series
 * of stored procedures that pull cell, job history, media history, event and vault-tracking data.
 * Each result set is saved through ResultFiles.xml_data_to_file. UpdateRegistration has to run
 * first, because it sets task.CommServRegId and the history procedures pass that id. Job and media
 * history come in batches: a parameters procedure returns a count and an end time, and the cursor
 * moves only when that count is below the per-packet limit. Vault-tracking data is read in fixed
 * PacketInterval windows up to the current Unix time.
 */
using System;
using System.Data;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
    /// <summary>
    /// Represents a v8 CommServ database
    /// </summary>
    public class CommServDatabase80 : CommServDatabase
    {
        // SCRIPTS [begin] ---------------------------------------------------

        readonly string[] registration_scripts_ = new[] 
                                           {
                                               @"\80Files\FuncAll.sus",
                                               @"\80Files\ViewAll.sus",
                                               @"\80Files\SPDropAll.sus",
                                               @"\80Files\DropPatchedSPAll.sus",
                                               @"\80Files\SPAll.sus",
                                               @"\80Files\TableAll.sus",
                                           };

        /// <summary>
        /// Left empty, so GetSchemaScripts returns a zero-length array rather than null for every
        /// script type except registration, and a caller that loops over it runs no scripts.
        /// </summary>
        readonly string[] other_scripts_ = new string[]
                                           {
                                           };

        // SCRIPTS [end] -----------------------------------------------------

        /// <summary>
        /// Constructs a new CommServDatabase from a smo database object, does not validate that the smo database is 
        /// a valid version
        /// </summary>
        /// <param name="db">The Smo Database object to create this from</param>
        public CommServDatabase80(Database db)
            : base(db)
        {
        }

        /// <summary>
        /// The release id of this version - this is the id of the version, used to get it out of the registration table
        /// </summary>
        public override int ReleaseId
        {
            get
            {
                // A constant that is never read from the connected database, so a database of
                // another version wrapped in this class still reports this value.
                return (int)GalaxyConstants.Releases.SIM_ID_GX_REL80;
            }
        }

        /// <summary>
        /// Gets the full build version for the source CommServ
        /// </summary>
        public override string ReleaseBuild
        {
            // Fixed text returned unchanged; nothing here reads the build from the source server.
            get { return "0(BUILD68)"; }
        }

        /// <summary>
        /// Updates the registration record for the CommServ Database for the network task being executed
        /// </summary>
        /// <param name="task">The task being executed</param>
        public override void UpdateRegistration(ref Task task)
        {
            // This block of queries will first delete all records, then insert a new one
            // and requery its id
            ExecuteNonQuery(String.Format("DELETE FROM [{0}]..QNetReg", Name));
            // task.ChildId fills both {5} slots and CommNetVersion fills both version slots. The
            // three {7} slots get the same Unix-epoch timestamp string, so all three last-update
            // columns start at the epoch. Interface names and versions pass through EscapeLiteral,
            // while the two display names are used as given by the task's ForSQL properties.
            ExecuteNonQuery(String.Format(@"INSERT INTO QNetReg (RegStatus, RegTimeStamp, QNetDisplayName, QNetInterfaceName, QNetAgentVersion, 
                                                             NetworkAuthPassword, ConnectionType, CommCellDisplayName, CommCellInterfaceName,
                                                             CommCellNumber, LastCommCellNumberSent, SendUpdate, QNetServerVersion, LastHistoryJobUpdateTime, 
                                                             LastHistoryMMUpdateTime, LastCommCellUpdateTime, IsPrimaryServer)
                                                 VALUES(1,                                  
                                                        QNet.dbo.GetUnixTime(GETDATE()), '{0}', '{1}', '{2}', '2', 0, '{3}', '{4}', {5}, {5}, 1, '{6}', '{7}', '{7}', '{7}', 1)",
                                          task.CommNetDisplayNameForSQL, EscapeLiteral(task.CommNetInterfaceName), EscapeLiteral(task.CommNetVersion), task.CommServDisplayNameForSQL,
                                          EscapeLiteral(task.CommServInterfaceName), task.ChildId, EscapeLiteral(task.CommNetVersion), "1970-01-01 00:00:00.000"));

            // The DELETE above emptied the table, so the highest ID is the row just inserted. That
            // ID becomes task.CommServRegId, which the job and media history procedures later pass
            // as their registration id. An empty result would throw on Rows[0].
            using (DataSet dsID = ExecuteWithResults(String.Format("SELECT TOP 1 ID FROM [{0}]..QNetReg ORDER BY ID DESC", Name)))
                task.CommServRegId = (int)dsID.Tables[0].Rows[0][0];
        }

        /// <summary>
        /// Formats a value for use inside a quoted T-SQL string literal
        /// </summary>
        /// <param name="value">The value to format</param>
        /// <returns>The value's text with single quotes doubled</returns>
        private static string EscapeLiteral(object value)
        {
            // Null becomes an empty string; otherwise each single quote is doubled, so it's
            // becomes it''s, which T-SQL reads back as it's inside a quoted literal.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Gets the t-sql code to create the necessary procedures, tables, functions and views
        /// </summary>
        /// <param name="script_type">The type of scripts to return</param>
        /// <returns>A string array with the full paths to the scripts to run </returns>
        public override string[] GetSchemaScripts(SourceDataBase.ScriptsType script_type)
        {
            // Only the registration type selects the populated list, returned in its listed order:
            // functions, views, procedure drops, procedures, tables. Every other enum value gets
            // the empty list.
            if (script_type == SourceDataBase.ScriptsType.registration)
                return registration_scripts_;
            else
                return other_scripts_;
        }

        /// <summary>
        /// Gets the list of collection procedures to run along with the phase parameter if needed
        /// </summary>
        /// <returns>A collect_data_stored_proc array containing each stored procedure to run</returns>
        public override collect_data_stored_proc[] GetCollectionProcs()
        {
            // Builds a new array on each call with the six collectors in this order; each delegate
            // takes the task by reference plus an optional statistics table, matching the
            // executesp_ methods below.
            return new[]
                              {
                                  new collect_data_stored_proc(executesp_GetCommCellUpdate),
                                  new collect_data_stored_proc(executesp_GetJobHistoryUpdate),
                                  new collect_data_stored_proc(executesp_GetMMHistoryUpdate),
                                  new collect_data_stored_proc(executesp_GetEventsSince),
                                  new collect_data_stored_proc(executesp_GetMediaVTUpdate),
                                  new collect_data_stored_proc(executesp_GetActionVTUpdate)
                              };
        }

        /// <summary>
        /// Executes the stored procedure cn_GetCommCellUpdate
        /// </summary>
        /// <param name="task">The task being executed</param>
        /// <param name="dt">A DataTable to record the file statistics in</param>
        private void executesp_GetCommCellUpdate(ref Task task, DataTable dt)
        {
            // Arguments are the child id, the display name, the escaped interface name, a fixed
            // literal, the current Unix time from Win32.GetUnixTime, and the local time zone's
            // display name with single quotes doubled.
            string sql = String.Format("EXEC cn_GetCommCellUpdate {0}, N'{1}', N'{2}', 'www.pelvevel.com', {3}, '{4}'", 
                task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), Win32.GetUnixTime(),
                TimeZoneInfo.Local.DisplayName.Replace("'","''"));
            // Stays null until the save returns; the statistics row below reads its FileName,
            // FileSize and FreeSpace.
            ResultFiles.FileStats fs = null;
            // Start of the timed span, which covers both the query and the file write.
            DateTime dateTime = DateTime.Now;
            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                   string.Empty, "CommCell information", null);
            // The DataSet is disposed as soon as xml_data_to_file returns; this file is named
            // commcellupdate, with no batch suffix.
            using (DataSet xml_data = ExecuteWithResults(sql))
                fs = ResultFiles.xml_data_to_file(ref task, "commcellupdate", xml_data);

            if (dt != null)
            {
                // Elapsed time is shown as hours, minutes and seconds padded to two digits, so 1 h
                // 2 min 3 s reads 01:02:03; whole days are left out of the text.
                TimeSpan ts = DateTime.Now - dateTime;
                dt.Rows.Add(new object[] { "Job CommCell Update", fs.FileName, fs.FileSize, fs.FreeSpace, string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
            }

            // Save the SRM Update Start Time as this is the last
            // thing we have done.
            task.SRMUpdateStartTime = GetCommNetSRMUpdateStartTime();
        }

        /// <summary>
        /// Executes the stored procedure cn_GetHistoryJobUpdate
        /// </summary>
        /// <param name="task">The task being executed</param>
        /// <param name="dt">A DataTable to record the file statistics in</param>
        private void executesp_GetJobHistoryUpdate(ref Task task, DataTable dt)
        {
            // Counts the saved batches; it names each file and is passed to both procedures as the
            // batch number.
            uint file_count = 0;
            // The native thread id is sent with every parameters call and every update call.
            int thread_id = Win32.GetCurrentWin32ThreadId();
            int j_end = 0;
            // Cursor for the next batch, seeded from GetCommNetJobHistoryUpdateStartTime; it moves
            // only when a batch comes back short.
            int j_cur = GetCommNetJobHistoryUpdateStartTime();
            int batch_count = 0;
            // Current Unix time, read once, so every batch in this run shares the same upper
            // bound.
            int currentTime = Win32.GetUnixTime();
            // j_curTimeMax never changes inside the loop, so it is both the loop's stop point and
            // the limit passed to cn_GetHistoryJobUpdate.
            int j_curTimeMax = currentTime;
            int j_origTimeMax = currentTime;
            // A do loop, so at least one parameters call and one file happen even when the start
            // time is already at or past now.
            do
            {
                // Get Parameters - get j start time and end time
                string sql = String.Format("EXEC cn_GetLastHistoryJobParams {0}, {1}, {2}, {3}, {4}, {5}, 0, 0", 
                    task.CommServRegId, file_count, thread_id, j_cur, j_origTimeMax, task.JobsPerPacket);
                ResultFiles.FileStats fs = null;
                DateTime dateTime = DateTime.Now;
                // The message counts from 1: the first batch reads 1 file, later ones 2 files, 3
                // files and so on.
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                      string.Empty, string.Format("History job information : {0} file{1}", (file_count + 1), (file_count == 0 ? "" : "s")), null);
                // Row 0 holds the batch count in column 0, parsed from its text, and the batch end
                // time in column 1, which must already be a 32-bit integer for the cast to
                // succeed.
                using (DataSet parameters = ExecuteWithResults(sql))
                {
                    batch_count = Int32.Parse(parameters.Tables[0].Rows[0][0].ToString());
                    j_end = (Int32)parameters.Tables[0].Rows[0][1];
                }

                // Get Update
                sql = String.Format("EXEC cn_GetHistoryJobUpdate {0}, {1}, '{2}', '{3}', {4}, {5}, 0, {6}, {7}, {8}, {9}, {9}",
                    task.CommServRegId, task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), j_cur, j_end, file_count,
                    thread_id, task.JobsPerPacket, j_curTimeMax);
                // Files are named historyjobupdate_0, historyjobupdate_1 and so on, one per pass.
                using (DataSet xml_data = ExecuteWithResults(sql))
                    fs = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "historyjobupdate", file_count), xml_data);

                // Clears the CNHistoryJob_UpdateTemp rows for this registration whose ID is at
                // most (file_count + 1) × JobsPerPacket. With 500 jobs per packet, the first pass
                // clears IDs up to 500 and the second up to 1000. file_count still holds its
                // pre-increment value here.
                sql = String.Format("DELETE CNHistoryJob_UpdateTemp WHERE ID <= {0} AND RegID = {1}",
                    (file_count + 1) * task.JobsPerPacket, task.CommServRegId);
                ExecuteNonQuery(sql);

                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - dateTime;
                    dt.Rows.Add(new object[] { "Job History Data Update", fs.FileName, fs.FileSize, fs.FreeSpace, 
                        String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // Incremented after the delete, so the delete above used this batch's number.
                file_count++;

                // A batch with fewer rows than JobsPerPacket moves the cursor to j_end. A full
                // batch keeps j_cur, so the next pass repeats the same start with a higher
                // file_count. Example: with JobsPerPacket 500, counts of 500 then 120 give two
                // files, and only the second moves j_cur. The loop ends once j_cur reaches
                // j_curTimeMax.
                if (batch_count < task.JobsPerPacket)
                    j_cur = j_end;
            }
            while (j_cur < j_curTimeMax);
        }

        /// <summary>
        /// Executes the stored procedure cn_GetHistoryMMUpdate
        /// </summary>
        /// <param name="task">The task being executed</param>
        /// <param name="dt">A DataTable to record the file statistics in</param>
        private void executesp_GetMMHistoryUpdate(ref Task task, DataTable dt)
        {
            uint file_count = 0;
            int thread_id = Win32.GetCurrentWin32ThreadId();
            int m_end = 0;
            // Start of the media history range; m_begCur below is the cursor that moves.
            int m_cur = GetCommNetMMHistoryUpdateStartTime();
            int m_begCur = m_cur;
            int batch_count = 0;
            // Current Unix time, taken once. m_origTimeMax is the fixed end of the whole run,
            // while m_curTimeMax is the end of the current window.
            int currentTime = Win32.GetUnixTime();
            int m_curTimeMax = currentTime;
            int m_origTimeMax = currentTime;
            // Runs at least once, like the job loop.
            do
            {
                string sql;
                ResultFiles.FileStats fs = null;
                DateTime dateTime = DateTime.Now;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                      string.Empty, string.Format("History MM information : {0} file{1}", (file_count + 1), (file_count == 0 ? "" : "s")), null);
                // The window is recomputed only after a short batch, and also on the first pass
                // when DrivesPerPacket is above 0, since batch_count starts at 0. The window ends
                // PacketInterval seconds after m_begCur when more than that remains, otherwise at
                // m_origTimeMax. Example: start 1000, now 10000 and interval 3600 give a window
                // ending at 4600.
                if (batch_count < task.DrivesPerPacket)
                    m_curTimeMax = m_origTimeMax - m_begCur > task.PacketInterval ? 
                        m_begCur + task.PacketInterval : m_origTimeMax;
                // Get Parameters
                sql = String.Format("EXEC cn_GetLastHistoryMMParams {0}, {1}, {2}, {3}, {4}, {5}, 0, 0",
                    task.CommServRegId, file_count, thread_id, m_begCur, m_curTimeMax, task.DrivesPerPacket);
                // Same layout as the job parameters: column 0 holds the count as text, and column
                // 1 holds the batch end time.
                using (DataSet parameters = ExecuteWithResults(sql))
                {
                    batch_count = Int32.Parse(parameters.Tables[0].Rows[0][0].ToString());
                    m_end = (Int32)parameters.Tables[0].Rows[0][1];
                }

                // Get Update
                sql = String.Format("EXEC cn_GetHistoryMMUpdate {0}, {1}, '{2}', '{3}', {4}, {5}, 0, 0, {6}, {7}",
                    task.CommServRegId, task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), m_begCur, m_end, thread_id, task.DrivesPerPacket);
                // One historymmupdate_N file per pass, where N is file_count before its increment.
                using (DataSet xml_data = ExecuteWithResults(sql))
                    fs = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "historymmupdate", file_count), xml_data);

                // Incremented before the statistics row here, unlike the job loop; only the
                // procedure arguments and the file name above use the earlier value.
                file_count++;

                if (dt != null)
                {
                    // The elapsed time goes in through TimeSpan.ToString, so it keeps fractional
                    // seconds, e.g. 00:00:01.2345678, unlike the two-digit form used by the other
                    // collectors.
                    dt.Rows.Add(new object[] { "MM History Data Update", fs.FileName, fs.FileSize, fs.FreeSpace, (DateTime.Now - dateTime).ToString() });
                }

                // Same rule as the job loop: only a short batch moves the cursor to m_end, and the
                // loop ends when the cursor reaches m_origTimeMax.
                if (batch_count < task.DrivesPerPacket)
                    m_begCur = m_end;
            }
            while (m_begCur < m_origTimeMax);
        }

        /// <summary>
        /// Executes the stored procedure cn_GetEventsSince
        /// </summary>
        /// <param name="task">The task being executed</param>
        /// <param name="dt">A DataTable to record the file statistics in</param>
        private void executesp_GetEventsSince(ref Task task, DataTable dt)
        {
            // Arguments are the child id, the two names, a fixed 0 and the current Unix time; the
            // result is saved once as eventsupdate.
            string sql = String.Format("EXEC cn_GetEventsSince {0}, '{1}', '{2}', 0, {3}",
                task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), Win32.GetUnixTime());
            ResultFiles.FileStats fs = null;
            DateTime dateTime = DateTime.Now;
            task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                   string.Empty, "Events information", null);
            using (DataSet xml_data = ExecuteWithResults(sql))
                fs = ResultFiles.xml_data_to_file(ref task, "eventsupdate", xml_data);

            if (dt != null)
            {
                TimeSpan ts = DateTime.Now - dateTime;
                dt.Rows.Add(new object[] { "Events History Update", fs.FileName, fs.FileSize, fs.FreeSpace, string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
            }
        }

        /// <summary>
        /// Executes the stored procedure cn_GetMediaVTUpdate
        /// </summary>
        /// <param name="task">The task being executed</param>
        /// <param name="dt">A DataTable to record the file statistics in</param>
        private void executesp_GetMediaVTUpdate(ref Task task, DataTable dt)
        {
            // Windows run from GetCommNetMediaVTUpdateStartTime in steps of PacketInterval up to
            // end_time, which is the Unix time taken once here.
            int begin_time = GetCommNetMediaVTUpdateStartTime();
            int end_time = Win32.GetUnixTime();
            int file_count = 0;
            // Each pass asks for begin_time to begin_time + PacketInterval and also passes
            // end_time. Example: start 0, end 10000 and interval 3600 give windows ending at 3600,
            // 7200 and 10800, so three files, with the last window reaching past end_time.
            do
            {
                string sql = String.Format("EXEC cn_GetMediaVTUpdate {0}, '{1}', '{2}', {3}, {4}, '', {5}",
                  task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), begin_time, begin_time + task.PacketInterval, end_time);
                ResultFiles.FileStats fs = null;
                DateTime dateTime = DateTime.Now;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                      string.Empty, string.Format("Vault tracker media information : {0} file{1}", (file_count + 1), (file_count == 0 ? "" : "s")), null);
                using (DataSet xml_data = ExecuteWithResults(sql))
                    fs = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "mediavtupdate", file_count), xml_data);

                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - dateTime;
                    dt.Rows.Add(new object[] { "Vault Tracker Media Update", fs.FileName, fs.FileSize, fs.FreeSpace, string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // The cursor moves by a fixed step rather than by a value from the server, so
                // every window produces one file, mediavtupdate_0 upward.
                begin_time += task.PacketInterval;
                file_count++;
            }
            while (begin_time < end_time);
        }

        /// <summary>
        /// Walks the same fixed windows as the media collector, from
        /// GetCommNetActionVTUpdateStartTime to now, calling cn_GetVTActionUpdate and saving
        /// actionvtupdate_N files.
        /// </summary>
        private void executesp_GetActionVTUpdate(ref Task task, DataTable dt)
        {
            int begin_time = GetCommNetActionVTUpdateStartTime();
            int end_time = Win32.GetUnixTime();
            int file_count = 0;
            do
            {
                string sql = String.Format("EXEC cn_GetVTActionUpdate {0}, '{1}', '{2}', {3}, {4}, {5}",
                   task.ChildId, task.CommServDisplayNameForSQL, EscapeLiteral(task.CommServInterfaceName), begin_time, begin_time + task.PacketInterval, end_time);
                ResultFiles.FileStats fs = null;
                DateTime dateTime = DateTime.Now;
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info,
                                      string.Empty, string.Format("Vault tracker action information : {0} file{1}", (file_count + 1), (file_count == 0 ? "" : "s")), null);
                using (DataSet xml_data = ExecuteWithResults(sql))
                    fs = ResultFiles.xml_data_to_file(ref task, String.Format("{0}_{1}", "actionvtupdate", file_count), xml_data);

                if (dt != null)
                {
                    TimeSpan ts = DateTime.Now - dateTime;
                    dt.Rows.Add(new object[] { "Vault Tracker Action Update", fs.FileName, fs.FileSize, fs.FreeSpace, string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds) });
                }

                // Step and stop test match the media loop, so a start at or past now still yields
                // one file because of the do loop.
                begin_time += task.PacketInterval;
                file_count++;
            }
            while (begin_time < end_time);
        }
    }
}
