/*
 * Opens the SMO connection to a SQL server and hands out wrappers for the databases on it. Connect
 * must succeed before the Get methods, StageDatabase or DropDatabase are used, since all of them
 * share the Server it stores. GetCommServDatabase reads the release number inside the database to
 * pick its wrapper class. StageDatabase restores a dump into a new database under the staging
 * folder, and DropDatabase removes such a database again.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using DatabaseHelper;

namespace ImportCommServDB
{
    /// <summary>
    /// The connection to the CommNet SQL server, where the dumps are staged as well
    /// </summary>
    public class SimpanaServerConnection
    {
        public SimpanaServerConnection()
        {
            ServerName = string.Empty;
            InstanceName = string.Empty;
        }

        public Server Server { get; private set; }
        public string ServerName { get; private set; }
        public string InstanceName { get; private set; }
        public bool Connected { get { return Server != null; } }

        public void Connect(string server_name, string instance_name)
        {
            // Cleared first, so a failed attempt leaves Connected false instead of keeping an
            // earlier server.
            Server = null;
            ServerName = server_name ?? string.Empty;
            InstanceName = instance_name ?? string.Empty;
            // A named instance is addressed as server\instance, so "host" and "inst" give
            // "host\inst"; an empty instance uses the server name alone.
            Server server = new Server(InstanceName.Length > 0 ? ServerName + "\\" + InstanceName : ServerName);
            try
            {
                server.ConnectionContext.Connect();
            }
            catch (Exception)
            {
                // Any connect failure is reported as ConnectionNotEstablishedException carrying
                // the names that were tried; the original exception is not kept.
                throw new ConnectionNotEstablishedException(ServerName, InstanceName);
            }
            Server = server;
        }

        private Database GetDatabase(string name)
        {
            if (Server == null) throw new ConnectionNotEstablishedException(ServerName, InstanceName);
            Database db = Server.Databases[name];
            if (db == null) throw new DatabaseNotFoundException(name, ServerName, InstanceName);
            return db;
        }

        public CommNetDatabase GetCommNetDatabase()
        {
            return new CommNetDatabase(GetDatabase("QNet"));
        }

        /// <summary>
        /// The staged CommServ database, in the class of its release
        /// </summary>
        public CommServDatabase GetCommServDatabase(string name)
        {
            Database db = GetDatabase(name);
            int release;
            // The highest release id in simAllGalaxyRel decides the class, and ids outside the
            // four listed releases raise SimpanaReleaseNotSupportedException.
            using (DataSet ds = db.ExecuteWithResults("SELECT MAX(id) FROM simAllGalaxyRel"))
                release = (int)ds.Tables[0].Rows[0][0];
            switch ((GalaxyConstants.Releases)release)
            {
                case GalaxyConstants.Releases.SIM_ID_GX_REL70: return new CommServDatabase70(db);
                case GalaxyConstants.Releases.SIM_ID_GX_REL80: return new CommServDatabase80(db);
                case GalaxyConstants.Releases.SIM_ID_GX_REL90: return new CommServDatabase90(db);
                case GalaxyConstants.Releases.SIM_ID_GX_REL100: return new CommServDatabase100(db);
                default: throw new SimpanaReleaseNotSupportedException(release);
            }
        }

        public SRMDatabase GetSRMDatabase(string name)
        {
            return new SRMDatabase(GetDatabase(name));
        }

        /// <summary>
        /// Restores the backup set that the task chose from the stage's dump file into the staged
        /// database, its files relocated into the staging folder
        /// </summary>
        public void StageDatabase(Task task, Stage stage)
        {
            Restore restore = new Restore();
            restore.Database = stage.StagedDBName;
            restore.Devices.AddDevice(stage.Device.FileName, DeviceType.File);
            // The dump file is matched case-insensitively against the task's CommServ dump; any
            // other file is treated as the SRM dump and restored from the SRM backup set.
            restore.FileNumber = string.Compare(stage.Device.FileName, task.CommServDBDump, true) == 0 ? task.CommServBackupset : task.SRMBackupset;
            foreach (DataRow row in restore.ReadFileList(Server).Rows)
                restore.RelocateFiles.Add(new RelocateFile((string)row["LogicalName"], stage.RelocatedFileName((string)row["PhysicalName"])));
            restore.PercentComplete += delegate(object sender, PercentCompleteEventArgs e)
            {
                // Only the status flag is set, which in ProgressEventHandler updates the latest
                // entry's status instead of adding one entry per percent step.
                task.ProgressEventData(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.info, string.Empty,
                                       string.Format("Processing : {0}% complete", e.Percent));
            };
            restore.SqlRestore(Server);
        }

        /// <summary>
        /// Drops the database; with delete_folder its folder goes too once nothing else is left in it
        /// </summary>
        public void DropDatabase<T>(ref T database, bool delete_folder) where T : DatabaseBase
        {
            // Read before Drop, because the folder is still needed after the database is gone.
            string folder = database.SMODatabase.PrimaryFilePath;
            database.SMODatabase.Drop();
            // Passing by ref clears the caller's variable as well, so it no longer holds the
            // dropped database.
            database = null;
            // The folder is deleted only when nothing is left in it.
            if (delete_folder && Directory.GetFileSystemEntries(folder).Length == 0) Directory.Delete(folder);
        }
    }
}
