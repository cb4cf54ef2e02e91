/*
 * Records the progress of an import as a list of log entries built up from progress events, and
 * writes the list to the console, an XML file or an HTML page. ProgressEventHandler matches the
 * ProgressEvent delegate. Depending on the flags it receives, it either starts a new entry or
 * updates fields of the latest one, then raises Changed. With EchoToConsole set, an entry is
 * printed only when the next one starts, so the latest entry stays unprinted until then. Save
 * picks the file format from the file name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace ImportCommServDB
{
    /// <summary>
    /// Which parts of the log a progress event sets: newevent starts a new entry, every other flag
    /// sets that field of the latest entry
    /// </summary>
    [Flags]
    public enum ProgressEventAction
    {
        /// <summary>
        /// Flags combine: newevent | message | severity starts an entry and fills both fields in
        /// one call, while a later call with status alone only changes that entry's status.
        /// </summary>
        newevent = 1,
        severity = 2,
        message = 4,
        status = 8,
        bold = 16,
        details = 32
    };

    public delegate void ProgressEvent(ProgressEventAction action, ProcessLogEntry.EntrySeverity severity,
                                       string message, string status, DataTable details = null);

    public class ProcessLogEntry
    {
        public enum EntrySeverity
        {
            info,
            warning,
            error
        };

        public ProcessLogEntry()
        {
            Time = DateTime.Now;
            Message = string.Empty;
            Status = string.Empty;
        }

        public DateTime Time { get; set; }
        public EntrySeverity Severity { get; set; }
        public string Message { get; set; }
        public string Status { get; set; }
        public bool Bold { get; set; }
        public DataTable Details { get; set; }
    }

    public class ProcessLog : List<ProcessLogEntry>
    {
        /// <summary>
        /// Raised after every progress event, with the entry it changed
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// When set, each entry is printed to the console once the next one starts
        /// </summary>
        public bool EchoToConsole { get; set; }

        /// <summary>
        /// The severity, message, status and details arguments are read only when their flag is
        /// set, so callers can leave the others empty.
        /// </summary>
        public void ProgressEventHandler(ProgressEventAction action, ProcessLogEntry.EntrySeverity severity,
                                         string message, string status, DataTable details = null)
        {
            // An empty log gets an entry for any event, so a first call without newevent still has
            // an entry to update.
            if ((action & ProgressEventAction.newevent) != 0 || Count == 0)
            {
                // Printing comes before Add, so the entry being closed is echoed.
                if (EchoToConsole && Count > 0) Print(this[Count - 1]);
                Add(new ProcessLogEntry());
            }
            ProcessLogEntry entry = this[Count - 1];
            if ((action & ProgressEventAction.severity) != 0) entry.Severity = severity;
            if ((action & ProgressEventAction.message) != 0) entry.Message = message;
            if ((action & ProgressEventAction.status) != 0) entry.Status = status;
            // The bold flag can only set Bold to true, and no flag clears it again.
            if ((action & ProgressEventAction.bold) != 0) entry.Bold = true;
            if ((action & ProgressEventAction.details) != 0) entry.Details = details;
            // Listeners receive the changed entry as sender, not the log itself.
            if (Changed != null) Changed(entry, EventArgs.Empty);
        }

        /// <summary>
        /// Prints an entry in the colour of its severity, then restores the default colour
        /// </summary>
        public static void Print(ProcessLogEntry entry)
        {
            switch (entry.Severity)
            {
                case ProcessLogEntry.EntrySeverity.error: Console.ForegroundColor = ConsoleColor.Red; break;
                case ProcessLogEntry.EntrySeverity.warning: Console.ForegroundColor = ConsoleColor.Yellow; break;
                // Info entries change colour only when bold; otherwise the current colour is kept.
                default: if (entry.Bold) Console.ForegroundColor = ConsoleColor.White; break;
            }
            Console.WriteLine("{0:T} {1} : {2}", entry.Time, entry.Message, entry.Status);
            Console.ForegroundColor = Program.DefaultConsoleForeColor;
        }

        /// <summary>
        /// Saves the log as XML when the file name ends in .xml, as HTML otherwise
        /// </summary>
        public void Save(string file_name)
        {
            // The check ignores case, so "log.XML" is written as XML, while any other name, with
            // or without an extension, is written as HTML.
            if (file_name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                SaveXml(file_name);
            else
                SaveHtml(file_name);
        }

        public void SaveXml(string file_name)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter xml = XmlWriter.Create(file_name, settings))
            {
                xml.WriteStartElement("ProcessLog");
                foreach (ProcessLogEntry entry in this)
                {
                    xml.WriteStartElement("Entry");
                    // The "s" format writes a sortable local time with no zone.
                    xml.WriteAttributeString("Time", entry.Time.ToString("s"));
                    xml.WriteAttributeString("Severity", entry.Severity.ToString());
                    xml.WriteAttributeString("Bold", entry.Bold.ToString());
                    xml.WriteElementString("Message", entry.Message);
                    xml.WriteElementString("Status", entry.Status);
                    if (entry.Details != null)
                    {
                        xml.WriteStartElement("Details");
                        // Each details row becomes a Row of Value elements named after their
                        // columns, with every value stored as text.
                        foreach (DataRow row in entry.Details.Rows)
                        {
                            xml.WriteStartElement("Row");
                            foreach (DataColumn column in entry.Details.Columns)
                            {
                                xml.WriteStartElement("Value");
                                xml.WriteAttributeString("Name", column.ColumnName);
                                xml.WriteString(row[column].ToString());
                                xml.WriteEndElement();
                            }
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        public void SaveHtml(string file_name)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>ImportCommServDB log</title></head><body>\n<table border=\"1\">\n");
            html.Append("<tr><th>Time</th><th>Severity</th><th>Message</th><th>Status</th></tr>\n");
            foreach (ProcessLogEntry entry in this)
            {
                // Warnings are orange here but yellow on the console.
                string color = entry.Severity == ProcessLogEntry.EntrySeverity.error ? "red" :
                               entry.Severity == ProcessLogEntry.EntrySeverity.warning ? "orange" : "black";
                // Message, status and details text are HTML-encoded so they cannot break the
                // markup, while Time uses the current culture's default format.
                html.AppendFormat("<tr style=\"color:{0};font-weight:{1}\"><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td></tr>\n",
                                  color, entry.Bold ? "bold" : "normal", entry.Time, entry.Severity,
                                  WebUtility.HtmlEncode(entry.Message), WebUtility.HtmlEncode(entry.Status));
                if (entry.Details == null) continue;
                // Details go into a nested table inside an extra row, whose empty first cell and
                // three-column span place it under the Severity, Message and Status columns.
                html.Append("<tr><td></td><td colspan=\"3\"><table border=\"1\"><tr>");
                foreach (DataColumn column in entry.Details.Columns)
                    html.AppendFormat("<th>{0}</th>", WebUtility.HtmlEncode(column.ColumnName));
                html.Append("</tr>");
                foreach (DataRow row in entry.Details.Rows)
                {
                    html.Append("<tr>");
                    foreach (object value in row.ItemArray)
                        html.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(value.ToString()));
                    html.Append("</tr>");
                }
                html.Append("</table></td></tr>\n");
            }
            html.Append("</table>\n</body></html>\n");
            // The page is built whole in memory and written in one step, replacing any existing
            // file.
            File.WriteAllText(file_name, html.ToString());
        }
    }
}
