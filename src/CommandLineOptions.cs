/*
 * Parses the program's arguments into option flags and values, either from an argument array or
 * from one command-line string split on spaces. Both setters first reset most parsed fields, then
 * walk the tokens, trimming each and matching options case-insensitively; an option that takes a
 * value consumes the next token. The array form turns a missing value or a second file name into a
 * help request and takes any unmatched token as the input file. The string form rejoins quoted
 * values that the split broke apart, ignores unmatched tokens and never forces console mode.
 * Callers read the results through the properties with private setters.
 */
using System;

namespace ImportCommServDB
{
    public class CommandLineOptions
    {
        /// <summary>
        /// Holds the array last assigned; the getter returns that same array reference.
        /// </summary>
        private string[] args_;
        public string[] CommandLineArgs
        {
            get { return args_; }
            set
            {
                // init parameters
                ImmediateExecution = false;
                FileName = string.Empty;
                RestorePath = string.Empty;
                ConsoleMode = false;
                Hidden = false;
                Silent = false;
                LogFile = string.Empty;

                // Index 0 is skipped because Program passes Environment.GetCommandLineArgs, whose
                // first element is the executable path rather than an argument.
                args_ = value;
                for (int i = 1; i < args_.Length; ++i)
                {
                    // Empty or all-blank tokens are ignored rather than being taken as a file
                    // name.
                    if (args_[i].Trim().Length == 0) continue;
                    if (string.Compare(args_[i].Trim(), "-h", true) == 0 || string.Compare(args_[i].Trim(), "--help", true) == 0)
                    {
                        // Help and version also force ConsoleMode so that Main takes the console
                        // branch and prints to a console instead of opening the GUI.
                        ShowHelp = true;
                        ConsoleMode = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-v", true) == 0 || string.Compare(args_[i].Trim(), "--version", true) == 0)
                    {
                        ShowVersion = true;
                        ConsoleMode = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-console", true) == 0)
                    {
                        ConsoleMode = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-hidden", true) == 0)
                    {
                        Hidden = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-silent", true) == 0)
                    {
                        Silent = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-r", true) == 0)
                    {
                        // The value is the next token. For example "-r D:\stage" sets RestorePath
                        // to "D:\stage", and the extra ++i keeps that token from being parsed as
                        // an option. If nothing follows, the call becomes a help request.
                        if (i + 1 < args_.Length)
                        {
                            ++i;
                            RestorePath = args_[i].Trim();
                        }
                        else
                        {
                            ShowHelp = true;
                            ConsoleMode = true;
                        }
                    }
                    else if (string.Compare(args_[i].Trim(), "-log", true) == 0)
                    {
                        // Same rule as -r: the next token becomes the log file name, and a
                        // trailing "-log" with no value turns into a help request.
                        if (i + 1 < args_.Length)
                        {
                            ++i;
                            LogFile = args_[i].Trim();
                        }
                        else
                        {
                            ShowHelp = true;
                            ConsoleMode = true;
                        }
                    }
                    else if (string.Compare(args_[i].Trim(), "-e", true) == 0)
                    {
                        ImmediateExecution = true;
                    }
                    else if (string.Compare(args_[i].Trim(), "-i", true) == 0 || string.Compare(args_[i].Trim(), "-f", true) == 0)
                    {
                        // Only one input file is accepted. If a name has already been taken, from
                        // an earlier -i/-f or from a bare token, a second one produces help
                        // instead of replacing it.
                        if (FileName.Length > 0)
                        {
                            ShowHelp = true;
                            ConsoleMode = true;
                        }
                        else if (i + 1 < args_.Length)
                        {
                            ++i;
                            FileName = args_[i].Trim();
                        }
                        else
                        {
                            ShowHelp = true;
                            ConsoleMode = true;
                        }
                    }
                    else
                    {
                        // Any unmatched token becomes the input file, so "app.exe data.xml" and
                        // "app.exe -f data.xml" give the same FileName. An unknown switch such as
                        // "-x" is also taken as a file name.
                        if (FileName.Length > 0)
                        {
                            ShowHelp = true;
                            ConsoleMode = true;
                        }
                        else
                        {
                            FileName = args_[i].Trim();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Write-only. It parses a single string in which arguments are separated by spaces. The
        /// constructors use it to reset state, and it has no getter.
        /// </summary>
        public string CommandLine
        {
            set
            {
                // init parameters
                ImmediateExecution = false;
                FileName = string.Empty;
                RestorePath = string.Empty;
                ConsoleMode = false;
                Hidden = false;
                Silent = false;
                LogFile = string.Empty;

                // An empty string leaves only the reset values. The parameterless constructor
                // relies on this to start from defaults.
                if (value.Length > 0)
                {
                    // Splitting on single spaces breaks quoted paths that contain spaces into
                    // pieces, and runs of spaces produce empty tokens, which the loop skips.
                    string[] args = value.Split(new char[]{' '});
                    // Unlike the array form, the loop starts at 0, so every token, including the
                    // first, is treated as an argument.
                    for (int i = 0; i < args.Length; ++i)
                    {
                        if (args[i].Trim().Length == 0) continue;
                        if (string.Compare(args[i].Trim(), "-h", true) == 0 || string.Compare(args[i].Trim(), "--help", true) == 0)
                        {
                            // Here help and version leave ConsoleMode untouched.
                            ShowHelp = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-v", true) == 0 || string.Compare(args[i].Trim(), "--version", true) == 0)
                        {
                            ShowVersion = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-console", true) == 0)
                        {
                            ConsoleMode = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-hidden", true) == 0)
                        {
                            Hidden = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-silent", true) == 0)
                        {
                            Silent = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-r", true) == 0)
                        {
                            // A missing value after -r or -log is silently ignored, leaving the
                            // property empty, with no help request.
                            if (i + 1 < args.Length)
                            {
                                RestorePath = QuotedValue(args, ref i);
                            }
                        }
                        else if (string.Compare(args[i].Trim(), "-log", true) == 0)
                        {
                            if (i + 1 < args.Length)
                            {
                                LogFile = QuotedValue(args, ref i);
                            }
                        }
                        else if (string.Compare(args[i].Trim(), "-e", true) == 0)
                        {
                            ImmediateExecution = true;
                        }
                        else if (string.Compare(args[i].Trim(), "-i", true) == 0 || string.Compare(args[i].Trim(), "-f", true) == 0)
                        {
                            if (i + 1 < args.Length)
                            {
                                // Example: -f "My Data.xml" splits into the tokens "My and
                                // Data.xml". The loop joins them with a space into "My Data.xml"
                                // including the quotes, and the quotes are stripped afterwards.
                                if (args[i + 1].TrimStart(new char[] { ' ' }).StartsWith("\""))
                                {
                                    FileName = string.Empty; // start from the begining
                                    bool firstPart = false;
                                    do
                                    {
                                        ++i;
                                        if (firstPart)
                                        {
                                            FileName = string.Format("{0} {1}", FileName, args[i]);
                                        }
                                        else
                                        {
                                            FileName = args[i];
                                        }
                                        firstPart = true;
                                    }
                                    while (!args[i].TrimEnd(new char[] { ' ' }).EndsWith("\"") && i + 1 < args.Length);
                                    FileName = FileName.TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                                }
                                else
                                {
                                    // An unquoted name is appended to FileName, which starts empty
                                    // after the reset, and its token is skipped. Bare tokens
                                    // without -i/-f are never taken as a file name in this form.
                                    FileName += args[i + 1];
                                    ++i;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value after args[i], with the parts after it up to its closing quote when it starts with a quote
        /// </summary>
        private static string QuotedValue(string[] args, ref int i)
        {
            // The pre-increment leaves i on the last token consumed, so the caller's ++i continues
            // at the next option.
            string value = args[++i];
            // Tokens are joined only while the value opened with a quote and has not closed yet.
            // For example, "C:\My and Logs\run.html" become "C:\My Logs\run.html" once the quotes
            // are stripped.
            while (value.TrimStart(' ').StartsWith("\"") && !value.TrimEnd(' ').EndsWith("\"") && i + 1 < args.Length)
            {
                value = string.Format("{0} {1}", value, args[++i]);
            }
            // Spaces are trimmed before quotes, so an unquoted single token comes back trimmed,
            // and a quoted one without its quotes.
            return value.Trim().Trim('"');
        }

        public CommandLineOptions()
        {
            CommandLine = string.Empty;
        }

        public CommandLineOptions(string commandline)
        {
            // A null string throws NullReferenceException at value.Length in the setter.
            CommandLine = commandline;
        }

        public CommandLineOptions(string[] args)
        {
            // The array form skips element 0, so pass the array in the
            // Environment.GetCommandLineArgs layout.
            CommandLineArgs = args;
        }

        public bool ImmediateExecution { get; private set; }
        public string FileName { get; private set; }
        public string RestorePath { get; private set; }
        public bool ConsoleMode { get; private set; }
        /// <summary>
        /// Derived, with no state of its own: exactly one of GuiMode and ConsoleMode is true.
        /// </summary>
        public bool GuiMode { get { return !ConsoleMode; } }
        public bool Hidden { get; private set; }
        public bool Silent { get; private set; }
        public string LogFile { get; private set; }
        public bool ShowHelp { get; private set; }
        public bool ShowVersion { get; private set; }
    }
}
