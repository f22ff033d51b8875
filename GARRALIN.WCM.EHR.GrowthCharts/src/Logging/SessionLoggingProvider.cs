/*
 * Forwards log messages to a LocalSession's log, split into lines and tagged with a level and the
 * fixed header. Any exception from the cast or the call is printed to the console rather than
 * thrown.
 */
using System;
using GalvoZa.BMXNet;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    internal class SessionLoggingProvider : ILoggingProvider, IDisposable
    {
        private const string BASE_HEADER = "Well Child Growth Charts";

        private LocalSession _session;

        public SessionLoggingProvider(LocalSession session) => _session = session;

        public void Dispose()
        {
            // Only drops the reference; the session itself is not disposed here.
            _session = null;
        }

        public void LogDebug(string message)
        {
            // Splitting on '\n' passes a multi-line message, such as one with a stack trace, as
            // separate lines.
            try { ((Log)_session).Log("Debug", BASE_HEADER, message.Split('\n')); }
            catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error accessing LocalSession: {ex.Message}\n{ex.StackTrace}"); }
        }

        public void LogError(string message)
        {
            try { ((Log)_session).Log("Error", BASE_HEADER, message.Split('\n')); }
            catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error accessing LocalSession: {ex.Message}\n{ex.StackTrace}"); }
        }

        public void LogInfo(string message)
        {
            try { ((Log)_session).Log("Info", BASE_HEADER, message.Split('\n')); }
            catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error accessing LocalSession: {ex.Message}\n{ex.StackTrace}"); }
        }
    }
}
