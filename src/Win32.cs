using System;
using System.Runtime.InteropServices;

namespace ImportCommServDB
{
    /// <summary>
    /// Native calls the program needs. The console calls go to kernel32 on Windows only; on other
    /// systems the process already has its terminal, so they do nothing.
    /// </summary>
    static class Win32
    {
        private static bool IsWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

        [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        private static extern bool NativeAttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
        private static extern bool NativeAllocConsole();

        [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
        private static extern bool NativeFreeConsole();

        public static bool AttachConsole(int process_id)
        {
            return IsWindows ? NativeAttachConsole(process_id) : true;
        }

        public static bool AllocConsole()
        {
            return IsWindows ? NativeAllocConsole() : true;
        }

        public static bool FreeConsole()
        {
            return IsWindows ? NativeFreeConsole() : true;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC
        /// </summary>
        public static int GetUnixTime()
        {
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// The operating system's id of the calling thread
        /// </summary>
        public static int GetCurrentWin32ThreadId()
        {
#pragma warning disable 618
            return AppDomain.GetCurrentThreadId();
#pragma warning restore 618
        }
    }
}
