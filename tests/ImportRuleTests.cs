/*
 * Checks how the import handles CommServ databases. It picks a CommServ database class from the
 * rows of the staged database's simAllGalaxyRel table, runs that class's own procedures, restores
 * the backup set the task names, and cleans up after a failure as the task's flags say. Each test
 * builds a fresh TestEnvironment and connects to the sample COMMNET server. It then writes release
 * tables straight into the server folder, or makes dumps from sample backups with MakeDump.
 * Results are read from the task status, the server's QNet journal, the program log and the
 * staging folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DatabaseHelper;
using Xunit;

namespace ImportCommServDB.Tests
{
    public class ImportRuleTests
    {
        [Fact]
        public void TheReleaseChoosesTheCommServClass()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                env.Connect();
                // Each pass writes a database named RelN whose simAllGalaxyRel ids run from 8 to
                // N, so Rel12 holds 8, 9, 10, 11 and 12, and Rel11 holds 8 to 11.
                foreach (int release in new[] { 11, 12, 13, 14, 15 })
                {
                    DataSet ds = new DataSet();
                    DataTable releases = ds.Tables.Add("simAllGalaxyRel");
                    releases.Columns.Add("id", typeof(int));
                    for (int id = 8; id <= release; ++id) releases.Rows.Add(id);
                    // The file sits beside QNet.xml in the server folder, so GetCommServDatabase
                    // can open it by the name RelN. WriteSchema keeps the id column typed as int
                    // when the file is read back.
                    ds.WriteXml(Path.Combine(env.Root, "COMMNET", "Rel" + release + ".xml"), XmlWriteMode.WriteSchema);
                }

                Assert.IsType<CommServDatabase70>(Program.SQLServerConnection.GetCommServDatabase("Rel12"));
                Assert.IsType<CommServDatabase80>(Program.SQLServerConnection.GetCommServDatabase("Rel13"));
                Assert.IsType<CommServDatabase90>(Program.SQLServerConnection.GetCommServDatabase("Rel14"));
                Assert.IsType<CommServDatabase100>(Program.SQLServerConnection.GetCommServDatabase("Rel15"));
                // Rel11 matches no class, so asking for it throws instead of returning a database.
                Assert.Throws<SimpanaReleaseNotSupportedException>(() => Program.SQLServerConnection.GetCommServDatabase("Rel11"));
            }
        }

        /// <summary>
        /// The trailing space in the SRM name keeps "ch_SRMUpdate " from matching "ch_SRMUpdate100"
        /// in the journal, so each row proves its own procedure was called.
        /// </summary>
        [Theory]
        [InlineData(12, "CommServ80.bak", "ch_CommCellUpdate70", "ch_SRMUpdate ", "ch_HistoryMMUpdate")]
        [InlineData(15, "CommServ90.bak", "ch_CommCellUpdate100", "ch_SRMUpdate100 ", "ch_HistoryMMDrvUpdate")]
        public void AReleaseImportsThroughItsOwnClass(int release, string sample, string config_proc, string srm_proc, string mm_proc)
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                env.Connect();
                // Release replaces the sample's simAllGalaxyRel rows with the single given
                // release, so the dump reports that release whatever sample it came from.
                string dump = env.MakeDump("cs", TestEnvironment.Release(release), sample);
                Task task = env.NewTask(dump, TestEnvironment.Sample("SRM.bak"));
                // The test checks that an interface name containing an apostrophe still lets the
                // import finish as done.
                task.CommServInterfaceName = "o'neil.example.com";

                new Executor(task, null).DoImport();

                Assert.Equal(Task.TaskStatus.done, task.Status);
                // The space after the name stops a longer procedure name with the same prefix from
                // satisfying the check.
                Assert.Contains("EXEC " + config_proc + " ", env.Journal);
                Assert.Contains("EXEC " + srm_proc, env.Journal);
                Assert.Contains("EXEC " + mm_proc + " @xml_data", env.Journal);
            }
        }

        [Fact]
        public void TheTasksBackupSetIsTheOneRestored()
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                env.Connect();
                // Both samples go into one file, so the device lists two backup sets, at positions
                // 1 and 2, in the order given.
                string dump = env.MakeDump("two", null, "CommServ80.bak", "CommServ90.bak");
                DBBackupDevice device = new DBBackupDevice(Program.SQLServerConnection, dump);
                Assert.Equal(new[] { 1, 2 }, device.BackupSets.Select(s => s.Position));

                // Position 2 came from CommServ90.bak and must restore as CommServDatabase90;
                // position 1 came from CommServ80.bak and must give CommServDatabase80.
                foreach (Tuple<int, Type> choice in new[] { Tuple.Create(2, typeof(CommServDatabase90)), Tuple.Create(1, typeof(CommServDatabase80)) })
                {
                    Task task = env.NewTask(dump, "");
                    task.CommServBackupset = choice.Item1;
                    Stage stage = new Stage(device, env.Stage);
                    // StageDatabase restores the set chosen by CommServBackupset, with its files
                    // placed under the Stage's folder.
                    Program.SQLServerConnection.StageDatabase(task, stage);
                    CommServDatabase db = Program.SQLServerConnection.GetCommServDatabase(stage.StagedDBName);

                    Assert.IsType(choice.Item2, db);
                    Assert.Equal(env.Stage, db.SMODatabase.PrimaryFilePath);
                    // DropDatabase takes the database by ref and leaves the variable null, as the
                    // next line checks.
                    Program.SQLServerConnection.DropDatabase(ref db, false);
                    Assert.Null(db);
                }
                // Once both staged copies are dropped, no file of theirs is left in the staging
                // folder.
                Assert.Empty(Directory.GetFiles(env.Stage));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AFailedImportCleansUpAsTheTaskSays(bool cleanup)
        {
            using (TestEnvironment env = new TestEnvironment())
            {
                env.Connect();
                // The edit removes cn_GetEventsSince from the restored data. The import's call to
                // it then fails with the message checked below.
                string dump = env.MakeDump("broken", ds => ds.Tables.Remove("cn_GetEventsSince"), "CommServ80.bak");
                Task task = env.NewTask(dump, "");
                task.OnErrorDropDB = cleanup;
                task.OnErrorDeleteFiles = cleanup;

                new Executor(task, null).DoImport();

                Assert.Equal(Task.TaskStatus.error, task.Status);
                // Even when the task fails, a restore of the CommNet backup is requested.
                Assert.True(Program.CommNetDatabase.Backup.RestoreRequested);
                Assert.Contains(Program.Log, e => e.Message == "Could not find stored procedure 'cn_GetEventsSince'.");
                string[] left = Directory.GetFiles(env.Stage).Select(Path.GetFileName).ToArray();
                // With both cleanup flags set the staging folder ends empty; without them, the
                // staged XML files such as commcellupdate.xml stay behind.
                if (cleanup)
                {
                    Assert.Empty(left);
                }
                else
                {
                    Assert.Contains("commcellupdate.xml", left);
                    Assert.Contains(left, f => f.EndsWith("_Source.xml"));
                }
            }
        }
    }
}
