/*
 * Chooses between a console run and the wizard GUI from the parsed command-line options, and holds
 * the objects shared across the application. The static fields are created before Main's body
 * runs, so the options have already been parsed from Environment.GetCommandLineArgs when Main
 * checks them. Other code reaches the connection, task list, log, default task settings and
 * current database through the static properties. In console mode the process ends through
 * Environment.Exit with the run's exit code; otherwise a WizzardForm runs as the main window.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace ImportCommServDB
{
    static class Program
    {
        private static SimpanaServerConnection connection_ = new SimpanaServerConnection();
        /// <summary>
        /// Starts as null and is only filled through the CommNetDatabase setter, so readers must
        /// allow for null until something assigns it.
        /// </summary>
        private static CommNetDatabase database_ = null;
        private static TaskList tasks_ = new TaskList();
        private static ProcessLog log_ = new ProcessLog();
        private static DefaultTaskProps props_ = new DefaultTaskProps();
        private static CommandLineOptions cmdlineopts_ = new CommandLineOptions(Environment.GetCommandLineArgs());
        public static CommandLineOptions CommandLineOptions { get { return cmdlineopts_; } }
        public static SimpanaServerConnection SQLServerConnection { get { return connection_; } }
        public static TaskList Tasks { get { return tasks_; } }
        public static ProcessLog Log { get { return log_; } }
        public static DefaultTaskProps DefaultTaskProps { get { return props_; } }
        public static CommNetDatabase CommNetDatabase { get { return database_; } set { database_ = value; } }
        /// <summary>
        /// Main records this value only on the console branch; on the GUI branch it keeps the
        /// default for ConsoleColor.
        /// </summary>
        public static ConsoleColor DefaultConsoleForeColor { get; set; }
        public static bool ShowSettingsDialog { get; set; }

        /// <summary>
        /// Writes the usage text to the console one line per array entry. Main calls it for -h, for
        /// a parse error, and for console mode without an input file.
        /// </summary>
        private static void ShowHelp()
        {
            string[] help = 
            {
                string.Empty,
                "Simpana ImportCommServDb utility.",
                "---------------------------------",
                "Usage :",
                string.Empty,
                " ImportCommservDBGui [-console] [-silent] [-log <log_file_name.(xml|html)>",
                "                     [-r <stage_dir_name>] [-e] [[-f|-i] input_file]",
                string.Empty,
                " -console : Runs the application in console mode. ",
                "            If not specified the GUI appears.",
                "            Input file must be specified. Application start processing the",
                "            file automatically.",
                string.Empty,
                " -silent  : Does not allow printing of log messages while importing data.",
                string.Empty,
                " -log     : Saves execution log to a file. Log output format is determined",
                "            by  file  extension  that is either XML or HTML. If nothing is",
                "            specified, log file will be saved in HTML format.",
                string.Empty,
                " -r       : Sets staging directory for the CommServe Database. ",
                "            This overrides the staging path specified in the input file.",
                string.Empty,
                " -e       : Immediately executes import tasks from input file.",
                string.Empty,
                " -i or -f : Specifies the input file",
                string.Empty,
                " -v       : version",
                string.Empty,
                "Copyright PelveVel 1998-2011. All rights reseved."
            };

            for (int i = 0; i < help.Length; ++i) Console.WriteLine(help[i]);
        }

        public static void ShowVersion()
        {
            // The about box is created only to read its assembly company, title and version, and
            // the using block disposes it straight after.
            using (wndAboutBox dlgAbout = new wndAboutBox())
            {
                Console.WriteLine("{0}. {1} {2}", dlgAbout.AssemblyCompany, dlgAbout.AssemblyTitle, dlgAbout.AssemblyVersion);
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Becomes the process exit code on the console branch: 0 unless ProcessCommandLine
            // returns something else or throws.
            int rv = 0;
            if (Program.CommandLineOptions.ConsoleMode || Program.CommandLineOptions.ShowHelp || Program.CommandLineOptions.ShowVersion)
            {
                // The foreground colour is captured before a console is attached or allocated.
                Program.DefaultConsoleForeColor = Console.ForegroundColor;
                // Attaches to the console of the parent process (-1) so output appears in the
                // launching window. If that fails, a new console is allocated.
                if (!Win32.AttachConsole(-1)) Win32.AllocConsole();

                // Priority order: help, then version, then help again when no input file was
                // given, and only then the actual run.
                if (Program.CommandLineOptions.ShowHelp)
                {
                    ShowHelp();
                }
                else if (Program.CommandLineOptions.ShowVersion)
                {
                    ShowVersion();
                }
                else if (Program.CommandLineOptions.FileName.Length == 0)
                {
                    ShowHelp();
                }
                else
                {
                    try
                    {
                        // The form is constructed but not passed to Application.Run;
                        // ProcessCommandLine's return value becomes the exit code.
                        WizzardForm prog = new WizzardForm();
                        rv = prog.ProcessCommandLine();
                    }
                    catch (Exception exc)
                    {
                        // Any exception maps to exit code 1. With -silent, neither the message nor
                        // the exit-code line is printed.
                        rv = 1;
                        if (!Program.CommandLineOptions.Silent) Console.WriteLine("Error : {0}", exc.Message);
                    }
                    if (!Program.CommandLineOptions.Silent)
                    {
                        Console.WriteLine("\nExit code : {0}\n\n", rv);
                    }
                }

                Win32.FreeConsole();
                // Environment.Exit ends the process, so the return below is never reached and the
                // GUI start-up is never run in console mode.
                Environment.Exit(rv);
                return;
            }

            // The GUI branch detaches from any console before starting the WizzardForm message
            // loop.
            Win32.FreeConsole();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WizzardForm());
        }
    }
}
