/*
 * Writes each log line to Console, to Debug output and to a stream opened on standard output. Each
 * line is prefixed with a local timestamp, the level and the header. The stream is not opened when
 * a debugger is attached or the process name matches the one tested in the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    internal class StdoutLoggingProvider : ILoggingProvider, IDisposable
    {
        private const string BASE_HEADER = "Well Child Growth Charts";

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        
        private readonly StreamWriter _stdoutWriter;

        public StdoutLoggingProvider()
        {
            if (Debugger.IsAttached || Process.GetCurrentProcess().ProcessName.ToLower() == "vim") return;
            
            var console = Console.OpenStandardOutput();
            // AutoFlush sends each line out as soon as it is written. AttachConsole(-1) asks
            // Windows to attach the parent process's console.
            _stdoutWriter = new StreamWriter(console) { AutoFlush = true };

            AttachConsole(-1);
        }

        /// <summary>
        /// Uses hyphens, not colons, between the time parts.
        /// </summary>
        private static string Timestamp => DateTime.Now.ToString("yyyy-MM-ddTHH-mm-ss.fff");

        public void Dispose()
        {
            _stdoutWriter?.Dispose();
        }

        public void LogDebug(string message)
        {
            var toLog = $"{Timestamp} [DEBUG]  {BASE_HEADER} - {message}";
            Console.WriteLine(toLog);
            Debug.WriteLine(toLog);
            // The null check covers the case where the constructor returned early without opening
            // the stream.
            _stdoutWriter?.WriteLine(toLog);
        }

        public void LogError(string message)
        {
            var toLog = $"{Timestamp} [ERROR]  {BASE_HEADER} - {message}";
            Console.WriteLine(toLog);
            Debug.WriteLine(toLog);
            _stdoutWriter?.WriteLine(toLog);
        }

        public void LogInfo(string message)
        {
            var toLog = $"{Timestamp} [INFO]  {BASE_HEADER} - {message}";
            Console.WriteLine(toLog);
            Debug.WriteLine(toLog);
            _stdoutWriter?.WriteLine(toLog);
        }
    }
}
