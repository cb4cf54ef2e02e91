/*
 * Checks three things: how ProcessLog turns progress events into entries, how it saves itself by
 * file extension, and how a TaskList survives a save and load. Each ProgressEventHandler call
 * carries flags naming the fields it sets. Newevent appends an entry, and events without it change
 * only the latest one. The log is saved as XML for an .XML name and as escaped HTML for .txt. A
 * task list saved to a temporary file comes back with its server settings and task fields, but its
 * status is reset.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ImportCommServDB.Tests
{
    public class LogAndTaskFileTests
    {
        [Fact]
        public void ProgressEventsStartAnEntryOrSetTheLatestOne()
        {
            ProcessLog log = new ProcessLog();
            DataTable details = new DataTable();
            // Newevent starts the only entry, taking the message "Step", the status and bold;
            // severity is settled by the later event that carries the severity flag.
            log.ProgressEventHandler(ProgressEventAction.newevent | ProgressEventAction.message | ProgressEventAction.status | ProgressEventAction.bold,
                                     ProcessLogEntry.EntrySeverity.warning, "Step", "Processing...");
            // Only the status flag is set, so the status text replaces "Processing..." while the
            // message stays "Step", as asserted below.
            log.ProgressEventHandler(ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, "not set", "Processing : 50% complete");
            // Details attaches the same DataTable object, not a copy, as Assert.Same shows.
            log.ProgressEventHandler(ProgressEventAction.details, ProcessLogEntry.EntrySeverity.info, "", "", details);
            // Both flags apply to the latest entry, giving it status "Failure" and severity error
            // while bold stays on.
            log.ProgressEventHandler(ProgressEventAction.severity | ProgressEventAction.status, ProcessLogEntry.EntrySeverity.error, "", "Failure");

            ProcessLogEntry entry = Assert.Single(log);
            Assert.Equal("Step", entry.Message);
            Assert.Equal("Failure", entry.Status);
            Assert.Equal(ProcessLogEntry.EntrySeverity.error, entry.Severity);
            Assert.True(entry.Bold);
            Assert.Same(details, entry.Details);

            // Error is passed without the severity flag, so the new entry keeps the default info
            // severity and is not bold.
            log.ProgressEventHandler(ProgressEventAction.newevent | ProgressEventAction.message, ProcessLogEntry.EntrySeverity.error, "Next", "");
            Assert.Equal(2, log.Count);
            Assert.Equal(ProcessLogEntry.EntrySeverity.info, log[1].Severity);
            Assert.False(log[1].Bold);
        }

        [Fact]
        public void TheLogIsSavedAsXmlOrHtmlByItsExtension()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            ProcessLog log = new ProcessLog();
            DataTable details = new DataTable();
            details.Columns.Add("File Name");
            details.Rows.Add("a<b>.xml");
            log.ProgressEventHandler(ProgressEventAction.newevent | ProgressEventAction.message | ProgressEventAction.status | ProgressEventAction.details,
                                     ProcessLogEntry.EntrySeverity.info, "Collect <data>", "Success", details);

            // The upper-case .XML name still produces an XML file, while the .txt name below
            // produces HTML.
            log.Save(Path.Combine(folder, "log.XML"));
            log.Save(Path.Combine(folder, "log.txt"));

            // Each entry is written as an Entry element holding Message, and its details as Row
            // elements with a Value per cell.
            XElement entry = XDocument.Load(Path.Combine(folder, "log.XML")).Root.Element("Entry");
            Assert.Equal("Collect <data>", (string)entry.Element("Message"));
            Assert.Equal("a<b>.xml", (string)entry.Element("Details").Element("Row").Element("Value"));
            string html = File.ReadAllText(Path.Combine(folder, "log.txt"));
            Assert.StartsWith("<html>", html);
            // In the HTML form, angle brackets in messages and detail cells are escaped, so
            // "a<b>.xml" appears as a table cell and not as markup.
            Assert.Contains("Collect &lt;data&gt;", html);
            Assert.Contains("<td>a&lt;b&gt;.xml</td>", html);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheTaskFileIsReadBack()
        {
            string file = Path.GetTempFileName();
            TaskList tasks = new TaskList { ServerName = "COMMNET", InstanceName = "SQL2008" };
            Task task = new Task(7, "Cell", "cell.example.com", "Branch", "cs.bak", "srm.bak", "stage");
            task.CommServBackupset = 2;
            task.CommServBackupsetName = "second";
            task.OnErrorStop = false;
            // The status is set to done here, yet the loaded task reads back as waiting.
            task.Status = Task.TaskStatus.done;
            tasks.Add(task);
            tasks.Save(file);

            TaskList read = new TaskList();
            read.Load(file);

            Assert.Equal("COMMNET", read.ServerName);
            Assert.Equal("SQL2008", read.InstanceName);
            // Load remembers the file it read, so the list can later be saved back to that same
            // path.
            Assert.Equal(file, read.FileName);
            Task back = Assert.Single(read);
            // All ten fields are compared as one array, so a failing field shows up next to all
            // the others.
            Assert.Equal(new object[] { 7, "Cell", "cell.example.com", "Branch", "cs.bak", "srm.bak", "stage", 2, "second", false },
                         new object[] { back.ChildId, back.CommServDisplayName, back.CommServInterfaceName, back.CommServDescription, back.CommServDBDump,
                                        back.SRMDBDump, back.StagingPath, back.CommServBackupset, back.CommServBackupsetName, back.OnErrorStop });
            Assert.Equal(Task.TaskStatus.waiting, back.Status);
            File.Delete(file);
        }
    }
}
