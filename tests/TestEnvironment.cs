using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Xunit;

// The program keeps its state in static members, so the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImportCommServDB.Tests
{
    /// <summary>
    /// A fresh copy of the sample CommNet server under a temporary SQLSERVER_STANDIN_ROOT, with a
    /// staging folder, and the program's static state reset
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string RepoRoot = FindRepoRoot();

        public TestEnvironment()
        {
            Root = Path.Combine(Path.GetTempPath(), "icsdb-" + Guid.NewGuid().ToString("N"));
            Stage = Path.Combine(Root, "stage");
            Directory.CreateDirectory(Path.Combine(Root, "COMMNET"));
            Directory.CreateDirectory(Stage);
            File.Copy(Sample("servers/COMMNET/QNet.xml"), QNetFile);
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_ROOT", Root);
            Environment.CurrentDirectory = RepoRoot;
            Program.Tasks.Clear();
            Program.Log.Clear();
            Program.CommNetDatabase = null;
            Program.CommandLineOptions.CommandLineArgs = new[] { "ImportCommServDBGui.exe" };
        }

        public string Root { get; private set; }
        public string Stage { get; private set; }
        public string QNetFile { get { return Path.Combine(Root, "COMMNET", "QNet.xml"); } }
        public string Journal { get { return File.Exists(Path.Combine(Root, "COMMNET", "QNet.journal")) ? File.ReadAllText(Path.Combine(Root, "COMMNET", "QNet.journal")) : string.Empty; } }

        public static string Sample(string name)
        {
            return Path.Combine(RepoRoot, "stubs", "sample", name);
        }

        private static string FindRepoRoot()
        {
            string dir = BinFolder;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "sample"))) dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
            return dir;
        }

        /// <summary>
        /// Connects the program to the sample CommNet server, as the console import and the window do
        /// </summary>
        public void Connect()
        {
            Program.SQLServerConnection.Connect("COMMNET", "");
            Program.CommNetDatabase = Program.SQLServerConnection.GetCommNetDatabase();
            Program.CommNetDatabase.Backup.ProgressEventData = Program.Log.ProgressEventHandler;
        }

        /// <summary>
        /// A task on one of the sample dumps, with the program's defaults and the test's staging folder
        /// </summary>
        public Task NewTask(string dump, string srm_dump)
        {
            Task task = new Task(0, "", "", "Test task", dump, srm_dump, Stage);
            task.ScriptLocation = Path.Combine(BinFolder, "ImportScripts");
            task.ProgressEventData = Program.Log.ProgressEventHandler;
            return task;
        }

        /// <summary>
        /// Makes a dump of one backup set for every sample dump given: each is restored on the
        /// server, edited, and backed up into the same file
        /// </summary>
        public string MakeDump(string name, Action<DataSet> edit, params string[] sample_dumps)
        {
            string dump = Path.Combine(Root, name + ".bak");
            Server server = new Server("COMMNET");
            foreach (string sample in sample_dumps)
            {
                Restore restore = new Restore();
                restore.Database = "Source";
                restore.Devices.AddDevice(Sample(sample), DeviceType.File);
                restore.SqlRestore(server);
                string file = Path.Combine(Root, "COMMNET", "Source.xml");
                DataSet ds = new DataSet();
                ds.ReadXml(file);
                if (edit != null) edit(ds);
                ds.WriteXml(file, XmlWriteMode.WriteSchema);
                Backup backup = new Backup();
                backup.Database = "Source";
                backup.BackupSetName = sample;
                backup.Devices.AddDevice(dump, DeviceType.File);
                backup.SqlBackup(server);
                server.Databases["Source"].Drop();
            }
            return dump;
        }

        /// <summary>
        /// Keeps only the releases up to the given one in a CommServ database
        /// </summary>
        public static Action<DataSet> Release(int release)
        {
            return delegate(DataSet ds)
            {
                DataTable releases = ds.Tables["simAllGalaxyRel"];
                releases.Rows.Clear();
                releases.Rows.Add(release, "0");
            };
        }

        /// <summary>
        /// Runs the built program under the same runtime and returns its exit code and output
        /// </summary>
        public static int RunProgram(string arguments, out string output)
        {
            string exe = Path.Combine(BinFolder, "ImportCommServDBGui.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo info = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arguments : arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = RepoRoot;
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static Control window_thread_;

        /// <summary>
        /// Shows a new main window and waits until it closes. All windows share one thread with
        /// one message loop, since Mono's Windows Forms keeps to the first such thread.
        /// </summary>
        public static void ShowWindow(Action<WizzardForm> when_shown)
        {
            if (window_thread_ == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(delegate()
                {
                    window_thread_ = new Control();
                    window_thread_.CreateControl();
                    ready.Set();
                    Application.Run();
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne();
            }
            Exception error = null;
            ManualResetEvent closed = new ManualResetEvent(false);
            window_thread_.BeginInvoke((MethodInvoker)delegate
            {
                try
                {
                    WizzardForm window = new WizzardForm();
                    window.FormClosed += delegate { closed.Set(); };
                    window.Shown += delegate
                    {
                        try { if (when_shown != null) when_shown(window); }
                        catch (Exception ex) { error = ex; window.Close(); }
                    };
                    window.Show();
                }
                catch (Exception ex)
                {
                    error = ex;
                    closed.Set();
                }
            });
            Assert.True(closed.WaitOne(TimeSpan.FromMinutes(2)), "the window did not close");
            if (error != null) throw new Exception("the window failed", error);
        }

        /// <summary>
        /// Acts once on the first open window that matches, as a user would on a dialog
        /// </summary>
        public static void WhenFormOpen(Func<Form, bool> match, Action<Form> action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible && match(form))
                    {
                        timer.Stop();
                        timer.Dispose();
                        action(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        public static void Click(Form window, string button)
        {
            ((ToolStrip)window.Controls.Find("toolStrip", true)[0]).Items[button].PerformClick();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = RepoRoot;
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
