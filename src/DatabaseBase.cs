using System;
using System.Data;
using System.Text;
using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
    /// <summary>
    /// A database on the CommNet SQL server, reached through its SMO object
    /// </summary>
    public abstract class DatabaseBase
    {
        protected DatabaseBase(Database db)
        {
            SMODatabase = db;
        }

        public Database SMODatabase { get; private set; }

        public string Name { get { return SMODatabase.Name; } }

        public DataSet ExecuteWithResults(string cmd)
        {
            return SMODatabase.ExecuteWithResults(cmd);
        }

        public void ExecuteNonQuery(string cmd)
        {
            SMODatabase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Runs cmd through sp_executesql with the values as its parameters @p0, @p1, ...
        /// </summary>
        public DataSet ExecuteWithResults(string cmd, params object[] values)
        {
            return ExecuteWithResults(ExecuteSql(cmd, values));
        }

        /// <summary>
        /// Runs cmd through sp_executesql with the values as its parameters @p0, @p1, ...
        /// </summary>
        public void ExecuteNonQuery(string cmd, params object[] values)
        {
            ExecuteNonQuery(ExecuteSql(cmd, values));
        }

        private static string ExecuteSql(string cmd, object[] values)
        {
            StringBuilder declarations = new StringBuilder();
            StringBuilder arguments = new StringBuilder();
            for (int i = 0; i < values.Length; ++i)
            {
                bool number = values[i] is int;
                declarations.AppendFormat("{0}@p{1} {2}", i == 0 ? "" : ", ", i, number ? "int" : "nvarchar(max)");
                arguments.AppendFormat(number ? ", @p{0} = {1}" : ", @p{0} = N'{1}'", i, Convert.ToString(values[i]).Replace("'", "''"));
            }
            return string.Format("EXEC sp_executesql N'{0}', N'{1}'{2}", cmd.Replace("'", "''"), declarations, arguments);
        }
    }

    /// <summary>
    /// A database that an import reads: the CommServ database or the SRM database
    /// </summary>
    public abstract class SourceDataBase : DatabaseBase
    {
        public enum ScriptsType
        {
            Schema,
            StoredProc,
            createscripts,
            registration
        };

        public delegate void collect_data_stored_proc(ref Task task, DataTable dt);

        protected SourceDataBase(Database db) : base(db)
        {
        }

        public abstract int ReleaseId { get; }
        public abstract string ReleaseBuild { get; }
        public abstract string[] GetSchemaScripts(ScriptsType script_type);
        public abstract collect_data_stored_proc[] GetCollectionProcs();
    }

    /// <summary>
    /// A staged CommServ database of any release
    /// </summary>
    public abstract class CommServDatabase : SourceDataBase
    {
        protected CommServDatabase(Database db) : base(db)
        {
        }

        public abstract void UpdateRegistration(ref Task task);

        // The times from which CommNet still needs updates, kept in the CommServ's registration record
        protected int GetCommNetJobHistoryUpdateStartTime() { return read_update_start_time("LastHistoryJobUpdateTime"); }
        protected int GetCommNetMMHistoryUpdateStartTime() { return read_update_start_time("LastHistoryMMUpdateTime"); }
        protected int GetCommNetSRMUpdateStartTime() { return read_update_start_time("LastSRMUpdateTime"); }
        protected int GetCommNetMediaVTUpdateStartTime() { return read_update_start_time("LastMediaVTUpdateTime"); }
        protected int GetCommNetActionVTUpdateStartTime() { return read_update_start_time("LastActionVTUpdateTime"); }

        private int read_update_start_time(string column)
        {
            using (DataSet ds = ExecuteWithResults(string.Format("SELECT TOP 1 {0} FROM QNetReg ORDER BY ID DESC", column)))
            {
                if (ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0][0] is DBNull) return 0;
                DateTime time = Convert.ToDateTime(ds.Tables[0].Rows[0][0]);
                return (int)(time - new DateTime(1970, 1, 1)).TotalSeconds;
            }
        }
    }
}
