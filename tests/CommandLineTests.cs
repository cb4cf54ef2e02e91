/*
 * Checks command-line handling in two ways. Some tests run the program through
 * TestEnvironment.RunProgram with -h, -console or -v and check its exit code and printed text.
 * Others build CommandLineOptions directly from an argument array or a single string and read back
 * its flags and paths. The Theory covers lines the parser must answer by asking for help, and
 * OptionsChooseConsoleOrWindowMode covers the accepted forms of both modes.
 */
using Xunit;

namespace ImportCommServDB.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void HelpPrintsTheUsage()
        {
            string output;
            Assert.Equal(0, TestEnvironment.RunProgram("-h", out output));
            Assert.Contains("Usage :", output);
            Assert.Contains(" -console : Runs the application in console mode.", output);
        }

        [Fact]
        public void ConsoleModeWithoutInputFilePrintsTheUsage()
        {
            string output;
            Assert.Equal(0, TestEnvironment.RunProgram("-console", out output));
            Assert.Contains("Usage :", output);
            // The usage is shown without the 'Exit code' line that a console import prints (see
            // ConsoleImportTests).
            Assert.DoesNotContain("Exit code", output);
        }

        [Fact]
        public void VersionPrintsCompanyTitleAndVersion()
        {
            string output;
            Assert.Equal(0, TestEnvironment.RunProgram("-v", out output));
            // Equal on the trimmed output means nothing else may be printed besides this one line.
            Assert.Equal("PelveVel. ImportCommServDB 1.0.0.0", output.Trim());
        }

        [Theory]
        [InlineData("a.xml b.xml")]
        [InlineData("-i a.xml -f b.xml")]
        [InlineData("a.xml -r")]
        [InlineData("a.xml -log")]
        [InlineData("-f")]
        public void UnusableCommandLineAsksForHelp(string line)
        {
            // The line is split on spaces and its first element is the program name. The cases
            // give two file names, both -i and -f, or -r, -log or -f with no value after it. Each
            // must ask for help, and asking for help also sets console mode.
            CommandLineOptions options = new CommandLineOptions(("ImportCommServDBGui.exe " + line).Split(' '));
            Assert.True(options.ShowHelp);
            Assert.True(options.ConsoleMode);
        }

        [Fact]
        public void OptionsChooseConsoleOrWindowMode()
        {
            // In console mode the task file follows -f, while the window-mode arguments below give
            // it bare.
            CommandLineOptions console = new CommandLineOptions(new[] { "exe", "-console", "-silent", "-log", "log.xml", "-r", "stage", "-f", "tasks.xml" });
            Assert.True(console.ConsoleMode);
            Assert.False(console.ShowHelp);
            Assert.True(console.Silent);
            Assert.Equal("log.xml", console.LogFile);
            Assert.Equal("stage", console.RestorePath);
            Assert.Equal("tasks.xml", console.FileName);

            // Without -console the options choose window mode, and -e and -hidden set
            // ImmediateExecution and Hidden.
            CommandLineOptions window = new CommandLineOptions(new[] { "exe", "-e", "-hidden", "tasks.xml" });
            Assert.True(window.GuiMode);
            Assert.False(window.ShowHelp);
            Assert.True(window.ImmediateExecution);
            Assert.True(window.Hidden);
            Assert.Equal("tasks.xml", window.FileName);

            // The string holds no program name, and its double quotes keep paths with spaces whole
            // and are removed from the values. -i is one more way to name the task file.
            CommandLineOptions quoted = new CommandLineOptions("-console -r \"C:\\My Stage\" -log \"C:\\My Logs\\log.xml\" -i \"C:\\My Tasks\\tasks.xml\"");
            Assert.Equal("C:\\My Stage", quoted.RestorePath);
            Assert.Equal("C:\\My Logs\\log.xml", quoted.LogFile);
            Assert.Equal("C:\\My Tasks\\tasks.xml", quoted.FileName);
        }
    }
}
