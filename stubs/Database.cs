// Part of the stand-in for SQL Server / SMO, used because SQL Server can't run here.
using System;
using System.Data;
using System.IO;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum DatabaseStatus
    {
        Normal = 1
    }

    public class Database
    {
        internal Database(Server parent, string name, string dataFile)
        {
            Parent = parent;
            Name = name;
            DataFile = dataFile;
        }

        public string Name { get; }

        public Server Parent { get; }

        // The stand-in's database version number.
        public int Version
        {
            get { return 661; }
        }

        public DateTime CreateDate
        {
            get { return File.GetCreationTime(DataFile); }
        }

        /// <summary>
        /// Collation, Status, Owner and IndexSpaceUsage return fixed values in this stub, and
        /// DataSpaceUsage is the data file's size in KB, while SMO reads each of these from the
        /// server.
        /// </summary>
        public string Collation
        {
            get { return "SQL_Latin1_General_CP1_CI_AS"; }
        }

        public DatabaseStatus Status
        {
            get { return DatabaseStatus.Normal; }
        }

        public bool ReadOnly
        {
            get { return (File.GetAttributes(DataFile) & FileAttributes.ReadOnly) != 0; }
        }

        public string Owner
        {
            get { return "sa"; }
        }

        public double DataSpaceUsage
        {
            get { return new FileInfo(DataFile).Length / 1024.0; }
        }

        public double IndexSpaceUsage
        {
            get { return 0; }
        }

        public string PrimaryFilePath
        {
            get { return Path.GetDirectoryName(DataFile); }
        }

        public DataSet ExecuteWithResults(string batch)
        {
            try
            {
                return new SqlBatch(this).Run(batch, true);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("ExecuteWithResults failed for Database '" + Name + "'.", ex);
            }
        }

        public void ExecuteNonQuery(string batch)
        {
            try
            {
                new SqlBatch(this).Run(batch, false);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("ExecuteNonQuery failed for Database '" + Name + "'.", ex);
            }
        }

        public void Drop()
        {
            File.Delete(DataFile);
            File.Delete(JournalFile);
            string location = Parent.LocationFileOf(Name);
            if (File.Exists(location))
                File.Delete(location);
        }

        internal string DataFile { get; }

        internal string JournalFile
        {
            get { return Path.Combine(Path.GetDirectoryName(DataFile), Path.GetFileNameWithoutExtension(DataFile) + ".journal"); }
        }

        internal DataSet Load()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(DataFile);
            return ds;
        }
    }
}
