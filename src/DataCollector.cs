using System;
using System.Data;
using System.IO;
using ImportCommServDB;

namespace DatabaseAction
{
    /// <summary>
    /// The steps of an import that prepare the staged CommServ database and collect its data into
    /// the task's XML files
    /// </summary>
    internal static class DataCollector
    {
        /// <summary>
        /// Fills the task with the CommNet's details and the CommServ's, and gives the task's
        /// ChildId and CommServ names their defaults when they are left empty
        /// </summary>
        public static void UpdateTaskInfo(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            task.CommNetId = commnet.QNetID;
            task.CommNetInterfaceName = commnet.InterfaceName;
            task.CommNetVersion = commnet.SWVersion;
            using (DataSet ds = commnet.ExecuteWithResults("SELECT TOP 1 DisplayName, GUID FROM QNet..QNet"))
            {
                task.CommNetDisplayName = ds.Tables[0].Rows[0][0].ToString();
                task.CommNetGUID = ds.Tables[0].Rows[0][1].ToString();
            }

            // the CommServ's own client
            using (DataSet ds = commserv.ExecuteWithResults("SELECT TOP 1 id, name, displayName, net_hostname FROM APP_Client WHERE id = 2"))
            {
                DataRow client = ds.Tables[0].Rows[0];
                task.CommServClientId = (int)client[0];
                task.CommServClientName = client[1].ToString();
                if (task.UseDefaultFor_CommServDisplayName) task.CommServDisplayName = client[2].ToString();
                if (task.UseDefaultFor_CommServInterfaceName) task.CommServInterfaceName = client[3].ToString();
            }

            if (task.UseDefaultFor_ChildId)
            {
                using (DataSet ds = commnet.ExecuteWithResults("SELECT MAX(ChildId) FROM QNet..Child"))
                {
                    object last = ds.Tables[0].Rows[0][0];
                    task.ChildId = (last is DBNull ? 0 : (int)last) + 1;
                }
            }
        }

        /// <summary>
        /// Records the build of the CommServ release in the staged database
        /// </summary>
        public static void UpdatePatchInfo(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commserv.ExecuteNonQuery("UPDATE simAllGalaxyRel SET build = @p0 WHERE id = @p1", commserv.ReleaseBuild, commserv.ReleaseId);
        }

        /// <summary>
        /// Runs the release's schema scripts, of every type, on the staged databases
        /// </summary>
        public static void UpdateSchema(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            foreach (SourceDataBase db in new SourceDataBase[] { commserv, srm })
            {
                if (db == null) continue;
                foreach (SourceDataBase.ScriptsType type in Enum.GetValues(typeof(SourceDataBase.ScriptsType)))
                {
                    foreach (string script in db.GetSchemaScripts(type))
                        db.ExecuteNonQuery(File.ReadAllText(task.ScriptLocation.TrimEnd('\\', '/') + script));
                }
            }
        }

        public static void UpdateRegTable(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commserv.UpdateRegistration(ref task);
        }

        /// <summary>
        /// Empties the tables in which the history collectors keep their batches
        /// </summary>
        public static void PrepareData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commserv.ExecuteNonQuery("DELETE FROM CNHistoryJob_UpdateTemp");
            commserv.ExecuteNonQuery("DELETE FROM CNHistoryMM_UpdateTemp");
        }

        /// <summary>
        /// Gives the CommServ's client the names the task imports it under
        /// </summary>
        public static void UpdateSysInfo(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commserv.ExecuteNonQuery("UPDATE APP_Client SET displayName = @p0, net_hostname = @p1 WHERE id = @p2",
                                     task.CommServDisplayName, task.CommServInterfaceName, task.CommServClientId);
        }

        /// <summary>
        /// Runs the collection procedures of the CommServ database, then of the SRM database
        /// </summary>
        public static void CollectData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Data", typeof(String));
            dt.Columns.Add("File Name", typeof(String));
            dt.Columns.Add("File Size", typeof(Int64));
            dt.Columns.Add("Free Space", typeof(Int64));
            dt.Columns.Add("Time", typeof(String));
            task.ProgressEventData(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, string.Empty, string.Empty, dt);

            foreach (SourceDataBase db in new SourceDataBase[] { commserv, srm })
            {
                if (db == null) continue;
                foreach (SourceDataBase.collect_data_stored_proc proc in db.GetCollectionProcs())
                    proc(ref task, dt);
            }
        }
    }
}
