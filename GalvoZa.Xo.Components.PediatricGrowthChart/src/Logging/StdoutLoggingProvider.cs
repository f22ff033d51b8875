using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    /// <summary>
    ///     This is console logger provider that can register with the LogService to send all messages
    ///     to the console output console.
    /// </summary>
    public class StdoutLoggingProvider : ILoggingProvider, IDisposable
    {
        private readonly StreamWriter _stdoutWriter;

        /// <summary>
        ///     Constructor just sets up a log stream no the log service stdout writer.
        /// </summary>
        public StdoutLoggingProvider()
        {
            // When a debugger is attached, or the process name is "vim", no writer is created and
            // no console is attached. Messages still go through Console and Debug output.
            if (Debugger.IsAttached || Process.GetCurrentProcess().ProcessName.ToLower() == "vim") return; // is debug/VIM

            var stdout = Console.OpenStandardOutput();
            _stdoutWriter = new StreamWriter(stdout);
            // AutoFlush writes out each line immediately, so nothing waits in the buffer if the
            // process ends without Dispose.
            _stdoutWriter.AutoFlush = true;

            // -1 attaches to the parent process's console, so a Windows Forms process started from
            // a command prompt can show its output there. The result is ignored. Only Windows has it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) AttachConsole(-1);
        }

        /// <summary>
        ///     Builds a timestamp string for local console time format.
        /// </summary>
        private static string Timestamp => DateTime.Now.ToString("yyyy-MM-ddTHH-mm-ss.fff");

        /// <summary>
        ///     Disposes of the console I/O streams.
        /// </summary>
        public void Dispose()
        {
            _stdoutWriter?.Dispose();
        }

        /// <summary>
        ///     Processes a message against the debug output pipeline.
        /// </summary>
        public void LogDebug(string message)
        {
            var logMsg = Timestamp + " [DEBUG]  Well Child Growth Charts - " + message;
            Console.WriteLine(logMsg);
            // Debug.WriteLine is conditional on the DEBUG symbol, so this line only produces
            // output in builds that define it.
            Debug.WriteLine(logMsg);
            _stdoutWriter?.WriteLine(logMsg);
        }

        /// <summary>
        ///     Processes a message against the debug output pipeline.
        /// </summary>
        public void LogError(string message)
        {
            var logMsg = Timestamp + " [ERROR]  Well Child Growth Charts - " + message;
            Console.WriteLine(logMsg);
            Debug.WriteLine(logMsg);
            _stdoutWriter?.WriteLine(logMsg);
        }

        /// <summary>
        ///     Processes a message against the debug output pipeline.
        /// </summary>
        public void LogInfo(string message)
        {
            var logMsg = Timestamp + " [INFO]  Well Child Growth Charts - " + message;
            Console.WriteLine(logMsg);
            Debug.WriteLine(logMsg);
            _stdoutWriter?.WriteLine(logMsg);
        }


        /// <summary>
        ///     Brings in the Win32 AttachConsole native option.  -1 will be the parent process.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
    }
}
