using System;
using System.IO;
using ImportCommServDB;

namespace DatabaseHelper
{
    /// <summary>
    /// Where a dump is restored to: the staged database's name and its files in the staging folder
    /// </summary>
    public class Stage
    {
        public Stage(DBBackupDevice device, string staging_path)
        {
            Device = device;
            StagingPath = staging_path;
            string database = device.SelectedBackupset == null ? "Import" : device.SelectedBackupset.DatabaseName;
            StagedDBName = string.Format("{0}_{1:N}", database, Guid.NewGuid());
        }

        public DBBackupDevice Device { get; private set; }
        public string StagingPath { get; private set; }
        public string StagedDBName { get; private set; }

        /// <summary>
        /// The path in the staging folder that a file of the dumped database is restored to
        /// </summary>
        public string RelocatedFileName(string physical_name)
        {
            string file_name = physical_name.Substring(physical_name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            return Path.GetFullPath(Path.Combine(StagingPath, StagedDBName + "_" + file_name));
        }
    }
}
