// Part of the stand-in for SQL Server / SMO, used because SQL Server can't run here.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Smo
{
    // Runs a T-SQL batch against a database: SELECTs and procedure calls read the
    // database's tables, everything else is written to its journal.
    internal class SqlBatch
    {
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ALTER", "BACKUP", "BEGIN", "BREAK", "BULK", "CHECKPOINT", "CLOSE", "COMMIT", "CONTINUE", "CREATE",
            "DBCC", "DEALLOCATE", "DECLARE", "DELETE", "DENY", "DISABLE", "DROP", "ELSE", "ENABLE", "END",
            "EXEC", "EXECUTE", "FETCH", "GOTO", "GRANT", "IF", "INSERT", "KILL", "MERGE", "OPEN", "PRINT",
            "RAISERROR", "RECONFIGURE", "RESTORE", "RETURN", "REVERT", "REVOKE", "ROLLBACK", "SAVE", "SELECT",
            "SET", "SETUSER", "SHUTDOWN", "THROW", "TRUNCATE", "UPDATE", "USE", "WAITFOR", "WHILE", "WITH"
        };

        private static readonly Regex SelectRe = new Regex(
            @"^SELECT\s+(?:TOP\s*\(?\s*(?<top>\d+)\s*\)?\s+)?(?<cols>.+?)\s+FROM\s+(?<table>\S+)" +
            @"(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>.+?))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex MaxRe = new Regex(@"^MAX\s*\(\s*\[?(?<col>[^\]\)]+?)\]?\s*\)$", RegexOptions.IgnoreCase);

        private static readonly Regex BulkRe = new Regex(
            @"OPENROWSET\s*\(\s*BULK\s+N?'(?<file>(?:[^']|'')*)'\s*,\s*SINGLE_CLOB\s*\)", RegexOptions.IgnoreCase);

        private readonly Database db;
        private DataSet data;

        public SqlBatch(Database db)
        {
            this.db = db;
        }

        /// <summary>
        /// Only the last SELECT or procedure call of the batch becomes the returned table, named
        /// Table, whereas SQL Server returns every result set. With withResults false, SELECTs are
        /// skipped and procedure calls are journaled. Other statements are only appended to the
        /// journal and never change the data the SELECTs read.
        /// </summary>
        public DataSet Run(string batch, bool withResults)
        {
            DataTable result = null;
            foreach (string statement in Split(batch))
            {
                string first = Regex.Match(statement, @"^[^\s(;]+").Value;
                string word = first.Split('.')[0].Trim('[', ']');
                if (word.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    if (withResults)
                        result = Select(statement);
                }
                else if (word.Equals("EXEC", StringComparison.OrdinalIgnoreCase) || word.Equals("EXECUTE", StringComparison.OrdinalIgnoreCase))
                {
                    if (statement.Count(c => c == '\'') % 2 != 0)
                        throw new InvalidOperationException("Unclosed quotation mark after the character string.");
                    string name = Regex.Match(statement.Substring(first.Length).TrimStart(), @"^[^\s(;]+").Value;
                    // sp_executesql runs the statement of its first argument: the procedure called is the one in it
                    Match inner = Regex.Match(statement, @"^EXEC\s+sp_executesql\s+N'\s*EXEC\s+(?<name>[^\s(;']+)", RegexOptions.IgnoreCase);
                    if (inner.Success)
                        name = inner.Groups["name"].Value;
                    if (withResults)
                        result = Call(name);
                    else
                        Journal(statement);
                }
                else if (Regex.IsMatch(first, @"^[A-Za-z_\[]") && !Keywords.Contains(word))
                {
                    if (withResults)
                        result = Call(first);
                    else
                        Journal(statement);
                }
                else
                {
                    Journal(statement);
                }
            }

            DataSet ds = new DataSet();
            if (result != null)
            {
                result.TableName = "Table";
                ds.Tables.Add(result);
            }
            return ds;
        }

        // A statement starts at each line that doesn't begin with whitespace.
        private static List<string> Split(string batch)
        {
            List<string> statements = new List<string>();
            StringBuilder current = null;
            foreach (string raw in (batch ?? "").Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                // An indented line after a GO still continues the statement before it, whereas GO
                // ends the batch in SQL Server tools.
                if (line.Trim().Length == 0 || line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (current == null || !char.IsWhiteSpace(line[0]))
                {
                    if (current != null)
                        statements.Add(current.ToString());
                    current = new StringBuilder(line.TrimStart());
                }
                else
                {
                    current.Append(Environment.NewLine).Append(line);
                }
            }
            if (current != null)
                statements.Add(current.ToString());
            return statements;
        }

        private DataSet Data
        {
            get { return data ?? (data = db.Load()); }
        }

        /// <summary>
        /// WHERE and ORDER BY text goes unchanged to DataTable.Compute and Select, so it is read as
        /// a DataColumn expression, not as T-SQL.
        /// </summary>
        private DataTable Select(string statement)
        {
            Match m = SelectRe.Match(statement);
            if (!m.Success)
                throw new InvalidOperationException("Unsupported SELECT statement: " + statement);

            string tableRef = m.Groups["table"].Value;
            string[] parts = tableRef.Split('.').Select(p => p.Trim('[', ']')).ToArray();
            string tableName = parts[parts.Length - 1];
            DataSet source = Data;
            if (parts.Length == 3 && parts[0].Length > 0 && !parts[0].Equals(db.Name, StringComparison.OrdinalIgnoreCase))
            {
                Database other = db.Parent.Databases[parts[0]];
                if (other == null)
                    throw new InvalidOperationException("Database '" + parts[0] + "' does not exist.");
                source = other.Load();
            }
            DataTable table = source.Tables[tableName];
            if (table == null)
                throw new InvalidOperationException("Invalid object name '" + tableName + "'.");

            string filter = m.Groups["where"].Success ? m.Groups["where"].Value : "";
            string sort = m.Groups["order"].Success ? m.Groups["order"].Value : "";
            string cols = m.Groups["cols"].Value.Trim();

            Match max = MaxRe.Match(cols);
            if (max.Success)
            {
                DataColumn col = Column(table, max.Groups["col"].Value.Trim());
                DataTable maxResult = new DataTable();
                maxResult.Columns.Add("Column1", col.DataType);
                maxResult.Rows.Add(table.Compute("MAX([" + col.ColumnName + "])", filter));
                return maxResult;
            }

            List<DataColumn> columns = cols == "*"
                ? table.Columns.Cast<DataColumn>().ToList()
                : cols.Split(',').Select(c => Column(table, c.Trim().Trim('[', ']'))).ToList();

            DataTable result = new DataTable();
            foreach (DataColumn c in columns)
                result.Columns.Add(c.ColumnName, c.DataType);

            DataRow[] rows = table.Select(filter, sort);
            int top = m.Groups["top"].Success ? int.Parse(m.Groups["top"].Value) : rows.Length;
            foreach (DataRow row in rows.Take(top))
                result.Rows.Add(columns.Select(c => row[c]).ToArray());
            return result;
        }

        private static DataColumn Column(DataTable table, string name)
        {
            DataColumn col = table.Columns[name];
            if (col == null)
                throw new InvalidOperationException("Invalid column name '" + name + "'.");
            return col;
        }

        // The stand-in's stored result of a procedure is the table of that name.
        private DataTable Call(string name)
        {
            string plain = name.Replace("[", "").Replace("]", "");
            DataTable table = Data.Tables[plain.Split('.').Last()];
            if (table == null)
                throw new InvalidOperationException("Could not find stored procedure '" + plain + "'.");
            return table.Copy();
        }

        /// <summary>
        /// Files named in OPENROWSET BULK are copied into the entry instead of being loaded as
        /// rows, and a missing file throws before the entry is written.
        /// </summary>
        private void Journal(string statement)
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendLine("-- " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            entry.AppendLine(statement);
            foreach (Match m in BulkRe.Matches(statement))
            {
                string file = m.Groups["file"].Value.Replace("''", "'");
                string path = MapPath(file);
                if (!File.Exists(path))
                    throw new InvalidOperationException("Cannot bulk load. The file \"" + file + "\" does not exist.");
                entry.AppendLine("-- BULK '" + file + "':");
                entry.AppendLine(File.ReadAllText(path));
            }
            entry.AppendLine();
            File.AppendAllText(db.JournalFile, entry.ToString());
        }

        internal static string MapPath(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
