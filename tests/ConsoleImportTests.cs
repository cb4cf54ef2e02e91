using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ImportCommServDB.Tests
{
    public class ConsoleImportTests
    {
        [Fact]
        public void SampleTasksImportIntoCommNet()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string log = Path.Combine(env.Root, "log.xml");
                string output;
                // -r sends staged files to env.Stage, which must be empty once the import ends,
                // and the task file is a relative path to the sample.
                int code = TestEnvironment.RunProgram(string.Format("-console -log \"{0}\" -r \"{1}\" stubs/sample/tasks.xml", log, env.Stage), out output);

                Assert.Equal(0, code);
                Assert.Contains("Exit code : 0", output);
                Assert.Contains("Processing Task 'Branch office R8.0 with SRM' : Finished", output);
                XElement[] entries = XDocument.Load(log).Root.Elements("Entry").ToArray();
                // Every log entry must have info severity, and exactly two must report Finished,
                // matching the two registrations checked in the journal below.
                Assert.All(entries, e => Assert.Equal("info", (string)e.Attribute("Severity")));
                Assert.Equal(2, entries.Count(e => (string)e.Element("Status") == "Finished"));

                // The journal is checked as text: for each branch the registration call with its
                // exact arguments, then each update procedure. The trailing space after each name
                // keeps it from matching as the start of a longer name.
                string journal = env.Journal;
                Assert.Contains("EXEC rg_PerformCommCellRegistration 1, 'commnet.example.com', 2, 'Branch R8', 'cs80.example.com'", journal);
                Assert.Contains("EXEC rg_PerformCommCellRegistration 1, 'commnet.example.com', 20, 'Branch R9', 'cs90.example.com'", journal);
                foreach (string proc in new[] { "ch_CommCellUpdate80", "ch_HistoryJobUpdate80", "ch_HistoryMMUpdate", "ch_SRMUpdate",
                                                "ch_CommCellUpdate90", "ch_HistoryJobBLUpdate90", "ch_HistoryJobAuxUpdate90", "ch_HistoryJobUpdate90",
                                                "ch_HistoryMMCoreUpdate", "ch_HistoryMMLibUpdate", "ch_HistoryMMStateUpdate", "ch_HistoryMMDrvUpdate",
                                                "ch_MediaVTUpdate", "ch_VTActionUpdate", "ch_EventUpdate" })
                {
                    Assert.Contains("EXEC " + proc + " ", journal);
                }
                // every file handed to CommNet was read whole, with its XML
                int reads = Regex.Matches(journal, @"OPENROWSET \( BULK '").Count;
                // The backreference \1 requires each OPENROWSET, written with the program's
                // spacing, to be followed on the next line by a '-- BULK' header naming the same
                // file and then an XML start tag. The two counts are equal only if every bulk file
                // existed and its text was copied in.
                Assert.Equal(reads, Regex.Matches(journal, @"OPENROWSET \( BULK '([^']+)'[^\n]*\n-- BULK '\1':\r?\n<\w+").Count);
                // Content of the sample's generated files must appear verbatim, attribute order
                // and self-closing tags included.
                Assert.Contains("<CommCellUpdate CommCell=\"Branch R8\"><Client id=\"2\" name=\"cs80\"/></CommCellUpdate>", journal);
                Assert.Contains("<SRMUpdate><Volume name=\"C:\" free=\"1024\"/></SRMUpdate>", journal);
                // staged databases and files are gone
                Assert.Empty(Directory.GetFileSystemEntries(env.Stage));
                // Only the CommNet database's own data and journal files may remain in the COMMNET
                // folder, so no other database file or .location file is left there.
                Assert.Equal(new[] { "QNet.journal", "QNet.xml" }, Directory.GetFiles(Path.Combine(env.Root, "COMMNET")).Select(Path.GetFileName).OrderBy(f => f));
            }
        }

        [Fact]
        public void MissingDumpEndsTheTaskWithItsErrorAndANonZeroExitCode()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string tasks = Path.Combine(env.Root, "tasks.xml");
                TaskList list = new TaskList { ServerName = "COMMNET" };
                // The dump path names a file that is never created, so the restore fails and its
                // error text must reach the HTML log.
                list.Add(env.NewTask(Path.Combine(env.Root, "missing.bak"), ""));
                list.Save(tasks);
                string log = Path.Combine(env.Root, "log.html");
                string output;

                Assert.Equal(1, TestEnvironment.RunProgram(string.Format("-console -log \"{0}\" \"{1}\"", log, tasks), out output));
                Assert.Contains("Exit code : 1", output);
                Assert.Contains("Processing Task 'Test task' : Failed", output);
                Assert.Contains("Cannot open backup device", File.ReadAllText(log));
            }
        }

        [Fact]
        public void LogThatCannotBeSavedGivesANonZeroExitCode()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string tasks = Path.Combine(env.Root, "tasks.xml");
                new TaskList { ServerName = "COMMNET" }.Save(tasks);
                string output;

                // The log path lies in a folder 'no' that is never created, so saving the log
                // fails. Even with no tasks to run, this alone must give exit code 1 and an 'Error
                // : ' line.
                Assert.Equal(1, TestEnvironment.RunProgram(string.Format("-console -log \"{0}\" \"{1}\"", Path.Combine(env.Root, "no", "log.html"), tasks), out output));
                Assert.Contains("Error : ", output);
            }
        }

        [Fact]
        public void TaskWithoutDumpIsNotStartedWhileTheOthersRun()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string tasks = Path.Combine(env.Root, "tasks.xml");
                TaskList list = new TaskList { ServerName = "COMMNET" };
                // The first task has an empty dump path and the second uses the sample dump. Both
                // are named 'Test task', so the Finished line comes from the second.
                list.Add(env.NewTask("", ""));
                list.Add(env.NewTask(TestEnvironment.Sample("CommServ80.bak"), ""));
                list.Save(tasks);
                string output;

                // The skipped task alone makes the exit code 1, even though the other task
                // finishes.
                Assert.Equal(1, TestEnvironment.RunProgram(string.Format("-console \"{0}\"", tasks), out output));
                Assert.Contains("Task 'Test task' is not started, it needs a CommServ database dump", output);
                Assert.Contains("Processing Task 'Test task' : Finished", output);
                Assert.Contains("Exit code : 1", output);
            }
        }

        [Theory]
        [InlineData("NOSUCH", "Connection to NOSUCH\\ is not estableshed.")]
        [InlineData("EMPTY", "Database QNet not found on EMPTY\\")]
        public void ServerWithoutCommNetEndsTheConsoleImportWithItsError(string server, string error)
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // NOSUCH has no folder under env.Root, so connecting fails, while EMPTY gets a
                // folder with no QNet database, so the connection succeeds but the lookup finds
                // nothing.
                Directory.CreateDirectory(Path.Combine(env.Root, "EMPTY"));
                string tasks = Path.Combine(env.Root, "tasks.xml");
                TaskList list = new TaskList { ServerName = server };
                list.Add(env.NewTask(TestEnvironment.Sample("CommServ80.bak"), ""));
                list.Save(tasks);
                string output;

                Assert.Equal(1, TestEnvironment.RunProgram(string.Format("-console \"{0}\"", tasks), out output));
                Assert.Contains(" " + error, output);
                Assert.Contains("Exit code : 1", output);
            }
        }
    }
}
