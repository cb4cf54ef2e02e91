/*
 * Drives the main WizzardForm through TestEnvironment.ShowWindow. ShowWindow opens each window on
 * one shared message-loop thread, runs the callback once the window is shown, and blocks until the
 * window closes. WhenFormOpen checks open forms every 100 ms. It is used to answer dialogs, or to
 * close the window once a log condition holds. The tests cover running tasks from the command
 * line, connecting and editing a task, saving default settings, restoring CommNet after a failed
 * run, and stopping a run. Afterwards they check the state in Program's static members, the server
 * journal, log files and the staging folder.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImportCommServDB.Tests
{
    public class WindowTests
    {
        [Fact]
        public void TheWindowRunsTheSampleTasksFromItsCommandLine()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string log = Path.Combine(env.Root, "window.xml");
                // The window reads these arguments itself. No callback is passed, so ShowWindow
                // returns only if the window closes on its own once the tasks in the sample list
                // have run.
                Program.CommandLineOptions.CommandLineArgs = new[] { "exe", "-e", "-hidden", "-log", log, "-r", env.Stage, "stubs/sample/tasks.xml" };

                TestEnvironment.ShowWindow(null);

                Assert.Equal(2, Program.Tasks.Count);
                Assert.All(Program.Tasks, t => Assert.Equal(Task.TaskStatus.done, t.Status));
                // The journal holds the registration call made on COMMNET while the sample tasks
                // run.
                Assert.Contains("EXEC rg_PerformCommCellRegistration 1, 'commnet.example.com', 20, 'Branch R9'", env.Journal);
                Assert.Contains("<Status>Finished</Status>", File.ReadAllText(log));
            }
        }

        [Fact]
        public void TheConnectedWindowShowsCommNetAndFillsInEditedTasks()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // The dump holds two backup sets, so choosing a set means choosing between the two
                // samples.
                string dump = env.MakeDump("two", null, "CommServ80.bak", "CommServ90.bak");
                Task task = env.NewTask("", "");
                string commnet = null;
                int commcells = 0;
                string size = null;
                TestEnvironment.ShowWindow(delegate(WizzardForm window)
                {
                    window.Controls.Find("txtServer", true)[0].Text = "COMMNET";
                    // The CommNet label and CommCell grid are read straight after the click, so
                    // they show what the connect filled in.
                    TestEnvironment.Click(window, "tsbConnect");
                    commnet = window.Controls.Find("lblCommNet", true)[0].Text;
                    commcells = ((DataGridView)window.Controls.Find("dgvCommCells", true)[0]).Rows.Count;
                    Program.Tasks.Add(task);
                    // The handler is armed before the dump is set, so a backup-set dialog opened
                    // while the task is edited gets answered. It picks the second row, and its
                    // fifth column gives the size shown.
                    TestEnvironment.WhenFormOpen(f => f is wndChooseBackupSet, delegate(Form dialog)
                    {
                        ListView sets = (ListView)dialog.Controls.Find("lvBackupsets", true)[0];
                        size = sets.Items[1].SubItems[4].Text;
                        sets.Items[1].Selected = true;
                        dialog.DialogResult = DialogResult.OK;
                    });
                    // The asserts below expect this dump to give set 2, named CommServ90.bak, and
                    // the display and interface names read from that set.
                    task.CommServDBDump = dump;
                    task.ChildId = 1;
                    window.Close();
                });

                // The label text comes from the sample QNet data on COMMNET.
                Assert.Equal("QNet Id : 1     Interface : commnet.example.com     Version : 9.0.0(BUILD84)", commnet);
                Assert.Equal(1, commcells);
                Assert.Equal("0.01 MB", size);
                Assert.Equal(2, task.CommServBackupset);
                Assert.Equal("CommServ90.bak", task.CommServBackupsetName);
                Assert.Equal("Head office", task.CommServDisplayName);
                Assert.Equal("cs-head.example.com", task.CommServInterfaceName);
            }
        }

        [Fact]
        public void DefaultTaskValuesAreSavedOnlyWhenChanged()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string defaults = Program.DefaultTaskProps.HomeFolder() + "ImportCommServDBGui.defaults";
                string staging = Program.DefaultTaskProps.StagingPath;
                // The file is deleted first, so its existence after the first settings dialog
                // shows whether an unchanged dialog saves.
                File.Delete(defaults);
                bool saved_unchanged = true;
                TestEnvironment.ShowWindow(delegate(WizzardForm window)
                {
                    // The first settings dialog is closed without edits, and the defaults file
                    // must not appear.
                    TestEnvironment.WhenFormOpen(f => f is wndDetailsNative, f => f.Close());
                    TestEnvironment.Click(window, "tsbSettings");
                    saved_unchanged = File.Exists(defaults);
                    // The second dialog changes the staging path through its property grid. That
                    // change must be saved into the defaults file between semicolons.
                    TestEnvironment.WhenFormOpen(f => f is wndDetailsNative, delegate(Form dialog)
                    {
                        ((DefaultTaskProps)((PropertyGrid)dialog.Controls.Find("pgDetails", true)[0]).SelectedObject).StagingPath = env.Stage;
                        dialog.Close();
                    });
                    TestEnvironment.Click(window, "tsbSettings");
                    window.Close();
                });

                Assert.False(saved_unchanged);
                Assert.Equal(env.Stage, Program.DefaultTaskProps.StagingPath);
                Assert.Contains(";" + env.Stage + ";", File.ReadAllText(defaults));
                // The static default and the file are put back, so later tests start from the same
                // settings.
                Program.DefaultTaskProps.StagingPath = staging;
                File.Delete(defaults);
            }
        }

        [Fact]
        public void AfterAFailedImportTheBackupIsOfferedAndRestored()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                string tasks = Path.Combine(env.Root, "tasks.xml");
                TaskList list = new TaskList { ServerName = "COMMNET" };
                // The task points at a dump that does not exist, so running it fails.
                list.Add(env.NewTask(Path.Combine(env.Root, "missing.bak"), ""));
                list.Save(tasks);
                Program.CommandLineOptions.CommandLineArgs = new[] { "exe", tasks };
                bool asked = false;
                TestEnvironment.ShowWindow(delegate(WizzardForm window)
                {
                    // CommNet is backed up first, then QNet.xml is edited to "Changed office".
                    // "Head office" coming back later proves the backup was restored.
                    Program.CommNetDatabase.Backup.DumpFileName = Path.Combine(env.Root, "qnet.bak");
                    Program.CommNetDatabase.Backup.ExecuteBackup();
                    File.WriteAllText(env.QNetFile, File.ReadAllText(env.QNetFile).Replace("Head office", "Changed office"));
                    // Any form other than the main window is taken as the restore question and
                    // answered Yes.
                    TestEnvironment.WhenFormOpen(f => f != window, delegate(Form question)
                    {
                        asked = true;
                        question.DialogResult = DialogResult.Yes;
                    });
                    // WhenFormOpen acts here as a poller: the match ignores the form and waits for
                    // a successful restore entry in the log, then closes the window.
                    TestEnvironment.WhenFormOpen(f => Program.Log.Any(e => e.Message.StartsWith("Restore CommNet database") && e.Status == "Success"), f => window.Close());
                    TestEnvironment.Click(window, "tsbRunAll");
                });

                Assert.True(asked);
                Assert.Equal(Task.TaskStatus.error, Program.Tasks[0].Status);
                Assert.Contains("Head office", File.ReadAllText(env.QNetFile));
                // The run itself also made a CommNet backup before the task failed.
                Assert.Contains(Program.Log, e => e.Message.StartsWith("Create CommNet database backup") && e.Status == "Success");
            }
        }

        [Fact]
        public void StopCancelsTheRun()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                // Unlike the first test, this command line does not make the tasks run at once;
                // the run starts only when Run All is clicked.
                Program.CommandLineOptions.CommandLineArgs = new[] { "exe", "-r", env.Stage, "stubs/sample/tasks.xml" };
                TestEnvironment.ShowWindow(delegate(WizzardForm window)
                {
                    ToolStrip toolbar = (ToolStrip)window.Controls.Find("toolStrip", true)[0];
                    // The window closes only once Run All is enabled again and a Canceled entry is
                    // in the log, so the stop has finished.
                    TestEnvironment.WhenFormOpen(f => toolbar.Items["tsbRunAll"].Enabled && Program.Log.Any(e => e.Status == "Canceled"), f => window.Close());
                    TestEnvironment.Click(window, "tsbRunAll");
                    // Stop is clicked right after Run All, in the same callback, so the first task
                    // is stopped before it can finish.
                    TestEnvironment.Click(window, "tsbStop");
                });

                // The first task's entry ends Canceled and bold, and its status goes back to
                // waiting. The second task never starts, the staging folder stays empty and
                // nothing is registered.
                Assert.Contains(Program.Log, e => e.Message == "Processing Task 'Branch office R8.0 with SRM'" && e.Status == "Canceled" && e.Bold);
                Assert.Equal(Task.TaskStatus.waiting, Program.Tasks[0].Status);
                Assert.DoesNotContain(Program.Log, e => e.Message == "Processing Task 'Branch office R9.0'");
                Assert.Empty(Directory.GetFileSystemEntries(env.Stage));
                Assert.DoesNotContain("rg_PerformCommCellRegistration", env.Journal);
            }
        }
    }
}
