/*
 * Reads the list of backup sets held in a SQL Server dump file and keeps it with the file's name.
 * The constructor asks the server for the backup header through an SMO Restore whose only device
 * is the file. It turns each header row into a BackupSet and preselects the first one. Callers may
 * point SelectedBackupset at another entry, and a Stage built from the device takes its database
 * name from that selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
    /// <summary>
    /// A database dump file and the backup sets it holds
    /// </summary>
    public class DBBackupDevice
    {
        /// <summary>
        /// One row of the backup header: a set's name, kind, start time, size, origin and position
        /// in the file.
        /// </summary>
        public class BackupSet
        {
            public string BackupName { get; set; }
            public string BackupDescription { get; set; }
            public int BackupType { get; set; }
            public string BackupTypeDescription
            {
                get
                {
                    // Maps the header's type codes to names, and any other code is shown as its
                    // number, so type 4 gives "4".
                    switch (BackupType)
                    {
                        case 1: return "Database";
                        case 2: return "Transaction log";
                        case 5: return "Differential database";
                        default: return BackupType.ToString();
                    }
                }
            }
            public DateTime BackupDateTime { get; set; }
            public long BackupSize { get; set; }
            public string ServerName { get; set; }
            public string UserName { get; set; }
            public string DatabaseName { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// Reads the backup sets of the dump file through the SQL server
        /// </summary>
        public DBBackupDevice(SimpanaServerConnection connection, string file_name)
        {
            FileName = file_name;
            BackupSets = new List<BackupSet>();

            Restore restore = new Restore();
            restore.Devices.AddDevice(file_name, DeviceType.File);
            // The server reads the header, so the path must be one the SQL server can open; each
            // returned row describes one backup set.
            foreach (DataRow row in restore.ReadBackupHeader(connection.Server).Rows)
            {
                BackupSets.Add(new BackupSet
                {
                    BackupName = row["BackupName"].ToString(),
                    BackupDescription = row["BackupDescription"].ToString(),
                    BackupType = Convert.ToInt32(row["BackupType"]),
                    BackupDateTime = (DateTime)row["BackupStartDate"],
                    BackupSize = Convert.ToInt64(row["BackupSize"]),
                    ServerName = row["ServerName"].ToString(),
                    UserName = row["UserName"].ToString(),
                    DatabaseName = row["DatabaseName"].ToString(),
                    Position = Convert.ToInt32(row["Position"])
                });
            }
            // A file with no sets leaves SelectedBackupset null, and Stage then names the staged
            // database "Import".
            if (BackupSets.Count > 0) SelectedBackupset = BackupSets[0];
        }

        public string FileName { get; private set; }
        public List<BackupSet> BackupSets { get; private set; }
        public BackupSet SelectedBackupset { get; set; }
    }
}
