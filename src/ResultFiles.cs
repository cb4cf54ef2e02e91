using System;
using System.Data;
using System.IO;
using System.Text;

namespace ImportCommServDB
{
    /// <summary>
    /// The XML files that the collection procedures produce, kept in the task's staging folder
    /// until CommNet has read them
    /// </summary>
    public static class ResultFiles
    {
        public class FileStats
        {
            public string FileName { get; set; }
            public long FileSize { get; set; }
            public long FreeSpace { get; set; }
        }

        // every name the collectors give a file ends in "update", with a batch number or not
        private const string file_pattern = "*update*.xml";

        public static string full_file_name(ref Task task, string name)
        {
            return Path.GetFullPath(Path.Combine(task.StagingPath, name + ".xml"));
        }

        /// <summary>
        /// Writes the XML text of a FOR XML result set, which comes split over the rows of its
        /// first column, to the named file in the staging folder
        /// </summary>
        public static FileStats xml_data_to_file(ref Task task, string name, DataSet xml_data)
        {
            StringBuilder xml = new StringBuilder();
            if (xml_data.Tables.Count > 0)
            {
                foreach (DataRow row in xml_data.Tables[0].Rows) xml.Append(row[0]);
            }
            string file_name = full_file_name(ref task, name);
            File.WriteAllText(file_name, xml.ToString());

            FileStats stats = new FileStats { FileName = file_name, FileSize = new FileInfo(file_name).Length };
            DriveInfo drive = null;
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (file_name.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase) &&
                    (drive == null || d.RootDirectory.FullName.Length > drive.RootDirectory.FullName.Length))
                    drive = d;
            }
            if (drive != null) stats.FreeSpace = drive.AvailableFreeSpace;
            return stats;
        }

        public static void delete_files(ref Task task)
        {
            if (!Directory.Exists(task.StagingPath)) return;
            foreach (string file_name in Directory.GetFiles(task.StagingPath, file_pattern))
                File.Delete(file_name);
        }
    }
}
