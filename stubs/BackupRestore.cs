// Part of the stand-in for SQL Server / SMO, used because SQL Server can't run here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public delegate void PercentCompleteEventHandler(object sender, PercentCompleteEventArgs e);

    public class PercentCompleteEventArgs : ServerMessageEventArgs
    {
        internal PercentCompleteEventArgs(int percent, SqlError error) : base(error)
        {
            Percent = percent;
        }

        public int Percent { get; }
    }

    public enum DeviceType
    {
        File = 2
    }

    public enum BackupActionType
    {
        Database = 0
    }

    public enum BackupTruncateLogType
    {
        TruncateOnly = 0
    }

    public class BackupDeviceItem
    {
        /// <summary>
        /// The type argument is dropped in this stub, unlike SMO, where BackupDeviceItem keeps it
        /// in its DeviceType property.
        /// </summary>
        public BackupDeviceItem(string name, DeviceType type)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class BackupDeviceList : List<BackupDeviceItem>
    {
        public void AddDevice(string name, DeviceType type)
        {
            Add(new BackupDeviceItem(name, type));
        }
    }

    public class RelocateFile
    {
        public RelocateFile(string logicalFileName, string physicalFileName)
        {
            LogicalFileName = logicalFileName;
            PhysicalFileName = physicalFileName;
        }

        public string LogicalFileName { get; set; }

        public string PhysicalFileName { get; set; }
    }

    public abstract class BackupRestoreBase
    {
        public string Database { get; set; }

        public BackupDeviceList Devices { get; } = new BackupDeviceList();

        public int PercentCompleteNotification { get; set; } = 10;

        public event PercentCompleteEventHandler PercentComplete;

        public event ServerMessageEventHandler Information;

        public event ServerMessageEventHandler Complete;

        internal string DeviceFile
        {
            // Only the first device is used here, unlike SMO, which spreads a backup across every
            // device in Devices; an empty list throws ArgumentOutOfRangeException.
            get { return SqlBatch.MapPath(Devices[0].Name); }
        }

        internal void RaisePercents(Server server)
        {
            int step = PercentCompleteNotification;
            for (int p = step; step > 0 && p <= 100; p += step)
                PercentComplete?.Invoke(this, new PercentCompleteEventArgs(p, SqlErrors.Create(3211, p + " percent processed.", server.Name)));
        }

        internal void RaiseInformation(Server server, int number, string message)
        {
            Information?.Invoke(this, new ServerMessageEventArgs(SqlErrors.Create(number, message, server.Name)));
        }

        internal void RaiseComplete(Server server, int number, string message)
        {
            Complete?.Invoke(this, new ServerMessageEventArgs(SqlErrors.Create(number, message, server.Name)));
        }

        internal static long Pages(long bytes)
        {
            return bytes / 8192 + 1;
        }

        // Loads the backup file: <BackupFile><BackupSet ...>dataset</BackupSet>...</BackupFile>.
        internal List<XElement> ReadSets()
        {
            try
            {
                return XDocument.Load(DeviceFile).Root.Elements("BackupSet").ToList();
            }
            catch (Exception)
            {
                throw new Exception("Cannot open backup device '" + Devices[0].Name + "'. Operating system error 2(The system cannot find the file specified.).");
            }
        }
    }

    public class Backup : BackupRestoreBase
    {
        public BackupActionType Action { get; set; }

        public string BackupSetDescription { get; set; }

        public string BackupSetName { get; set; }

        public bool Incremental { get; set; }

        public BackupTruncateLogType LogTruncation { get; set; }

        /// <summary>
        /// SqlBackup ignores Action, Incremental and LogTruncation and always appends a full copy,
        /// unlike SMO, where Incremental set to true makes a differential backup.
        /// </summary>
        public void SqlBackup(Server server)
        {
            try
            {
                Database db = server.Databases[Database];
                if (db == null)
                    throw new Exception("Database '" + Database + "' does not exist.");

                string file = DeviceFile;
                string folder = Path.GetDirectoryName(Path.GetFullPath(file));
                Directory.CreateDirectory(folder);
                XDocument doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("BackupFile"));

                StringWriter sw = new StringWriter();
                db.Load().WriteXml(sw, XmlWriteMode.WriteSchema);
                long size = new FileInfo(db.DataFile).Length;
                int position = doc.Root.Elements("BackupSet").Count() + 1;
                doc.Root.Add(new XElement("BackupSet",
                    new XAttribute("BackupName", BackupSetName ?? ""),
                    new XAttribute("BackupDescription", BackupSetDescription ?? ""),
                    new XAttribute("BackupType", 1),
                    new XAttribute("BackupStartDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                    new XAttribute("BackupSize", size),
                    new XAttribute("ServerName", server.Name),
                    new XAttribute("UserName", Environment.UserName),
                    new XAttribute("DatabaseName", Database),
                    new XAttribute("Position", position),
                    new XAttribute("LogicalName", Database),
                    new XAttribute("PhysicalName", db.DataFile),
                    XElement.Parse(sw.ToString())));
                doc.Save(file);

                // Every percent notification fires at once after the file is written, unlike SMO,
                // which raises them as the backup progresses.
                RaisePercents(server);
                long pages = Pages(size);
                RaiseInformation(server, 4035, "Processed " + pages + " pages for database '" + Database + "', file '" + Database + "' on file " + position + ".");
                RaiseComplete(server, 3014, "BACKUP DATABASE successfully processed " + pages + " pages in 0.010 seconds (0.100 MB/sec).");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Backup failed for Server '" + server.Name + "'.", ex);
            }
        }
    }

    public class Restore : BackupRestoreBase
    {
        public int FileNumber { get; set; }

        public List<RelocateFile> RelocateFiles { get; } = new List<RelocateFile>();

        public DataTable ReadBackupHeader(Server server)
        {
            try
            {
                server.ConnectionContext.Connect();
                List<XElement> sets = ReadSets();
                // The header holds only these nine columns, unlike SMO's ReadBackupHeader, whose
                // table has many more, and Position is taken from the set's order in the file
                // rather than its stored attribute.
                DataTable table = new DataTable("Table");
                table.Columns.Add("BackupName", typeof(string));
                table.Columns.Add("BackupDescription", typeof(string));
                table.Columns.Add("BackupType", typeof(short));
                table.Columns.Add("BackupStartDate", typeof(DateTime));
                table.Columns.Add("BackupSize", typeof(decimal));
                table.Columns.Add("ServerName", typeof(string));
                table.Columns.Add("UserName", typeof(string));
                table.Columns.Add("DatabaseName", typeof(string));
                table.Columns.Add("Position", typeof(short));
                for (int i = 0; i < sets.Count; i++)
                {
                    XElement s = sets[i];
                    table.Rows.Add(
                        (string)s.Attribute("BackupName"),
                        (string)s.Attribute("BackupDescription"),
                        short.Parse((string)s.Attribute("BackupType") ?? "1", CultureInfo.InvariantCulture),
                        DateTime.Parse((string)s.Attribute("BackupStartDate"), CultureInfo.InvariantCulture),
                        decimal.Parse((string)s.Attribute("BackupSize") ?? "0", CultureInfo.InvariantCulture),
                        (string)s.Attribute("ServerName"),
                        (string)s.Attribute("UserName"),
                        (string)s.Attribute("DatabaseName"),
                        (short)(i + 1));
                }
                return table;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("ReadBackupHeader failed for Server '" + server.Name + "'.", ex);
            }
        }

        public DataTable ReadFileList(Server server)
        {
            try
            {
                server.ConnectionContext.Connect();
                XElement set = SelectedSet();
                // Only one data-file row with three columns is returned, unlike SMO, whose file
                // list has more columns and also lists the log file.
                DataTable table = new DataTable("Table");
                table.Columns.Add("LogicalName", typeof(string));
                table.Columns.Add("PhysicalName", typeof(string));
                table.Columns.Add("Type", typeof(string));
                table.Rows.Add((string)set.Attribute("LogicalName"), (string)set.Attribute("PhysicalName"), "D");
                return table;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("ReadFileList failed for Server '" + server.Name + "'.", ex);
            }
        }

        public void SqlRestore(Server server)
        {
            try
            {
                server.ConnectionContext.Connect();
                XElement set = SelectedSet();
                DataSet ds = new DataSet();
                using (XmlReader reader = XmlReader.Create(new StringReader(set.Elements().First().ToString())))
                    ds.ReadXml(reader, XmlReadMode.ReadSchema);

                string logical = (string)set.Attribute("LogicalName") ?? "";
                RelocateFile relocate = RelocateFiles.FirstOrDefault(r => string.Equals(r.LogicalFileName, logical, StringComparison.OrdinalIgnoreCase));
                string location = server.LocationFileOf(Database);
                string target;
                if (relocate != null)
                {
                    target = Path.GetFullPath(SqlBatch.MapPath(relocate.PhysicalFileName));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.WriteAllText(location, target);
                }
                else
                {
                    target = Path.Combine(server.Folder, Database + ".xml");
                    if (File.Exists(location))
                        File.Delete(location);
                }
                ds.WriteXml(target, XmlWriteMode.WriteSchema);

                RaisePercents(server);
                RaiseComplete(server, 3014, "RESTORE DATABASE successfully processed " + Pages(new FileInfo(target).Length) + " pages in 0.010 seconds (0.100 MB/sec).");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Restore failed for Server '" + server.Name + "'.", ex);
            }
        }

        // FileNumber 0 or 1 is the first set, N is the set at position N.
        private XElement SelectedSet()
        {
            List<XElement> sets = ReadSets();
            int position = FileNumber <= 1 ? 1 : FileNumber;
            if (position > sets.Count)
                throw new Exception("The backup set at position " + position + " is not in the file.");
            return sets[position - 1];
        }
    }
}
