/*
 * Provides one process-wide logger that passes each message to a list of providers. The list holds
 * a stdout provider, added when the default instance is built, plus at most one session provider,
 * added by RegisterSession. The static methods forward to Instance. Each provider call is wrapped,
 * so a failing provider neither stops the others nor throws to the caller; the problem is written
 * to the console instead. Debug messages pass only when a command-line argument contains "debug".
 * DisposeService disposes the providers and drops the instance, so the next call builds a fresh
 * default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GalvoZa.BMXNet;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    internal class LogService : ILoggingProvider, IDisposable
    {
        private const string BASE_HEADER = "Well Child Growth Charts";

        private static LogService _instance;
        private static bool? _isDebug;
        private readonly List<ILoggingProvider> _loggers = new List<ILoggingProvider>();

        private LogService() { }

        public static LogService Instance
        {
            // Built on first use, holding only the stdout provider.
            get => _instance ?? (_instance = _buildDefaultService());
            set
            {
                // The outgoing instance is disposed before being replaced, which releases its
                // providers. An error during disposal is printed, and the new value is still set.
                if (_instance is IDisposable disp)
                {
                    try { disp.Dispose(); }
                    catch (Exception disposeEx) { Console.WriteLine($"Well Child Growth Charts - Error disposing logger: {disposeEx.Message}\n{disposeEx.StackTrace}"); }
                }

                _instance = value;
            }
        }

        private static bool IsDebug
        {
            get
            {
                if (_isDebug == null)
                {
                    var args = Environment.GetCommandLineArgs();
                    // Evaluated once and cached. Skip(1) ignores the program path, and any later
                    // argument containing "debug" in any letter case, such as "/DEBUG", turns
                    // debug logging on.
                    _isDebug = args.Skip(1).Any(x => x.ToLower().Contains("debug"));
                }

                return _isDebug.Value;
            }
        }

        public static void Debug(string message) => Instance.LogDebug(message);

        public static void DisposeService()
        {
            try
            {
                _instance?.Dispose();
            }
            catch (Exception disposeEx) { Console.WriteLine($"Well Child Growth Charts - Error disposing LogService.Instance: {disposeEx.Message}\n{disposeEx.StackTrace}"); }

            // Cleared even when Dispose throws, so the next Instance access rebuilds the default.
            _instance = null;
        }

        public static void Error(string message) => Instance.LogError(message);
        public static void Error(Exception error) => Instance.LogError(error);
        public static void Info(string message) => Instance.LogInfo(message);

        public static void RegisterSessionLogging(LocalSession session) => Instance.RegisterSession(session);
        public static void UnregisterSessionLogging() => Instance.UnregisterSession();

        public void Dispose()
        {
            try
            {
                foreach (var logger in _loggers)
                {
                    if (logger is IDisposable disp)
                    {
                        try { disp.Dispose(); }
                        catch (Exception disposeEx) { Console.WriteLine($"Well Child Growth Charts - Error disposing logger of type '{logger.GetType().FullName}': {disposeEx.Message}\n{disposeEx.StackTrace}"); }
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine($"Well Child Growth Charts - Error in LogService.Dispose(): {ex.Message}\n{ex.StackTrace}"); }

            // Cleared after disposal, so a disposed instance that is still used logs to nothing.
            _loggers.Clear();
        }

        public void LogDebug(string message)
        {
            if (!IsDebug) return;

            foreach (var logger in _loggers)
            {
                if (logger == null) continue;

                try { logger.LogDebug(message); }
                catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error calling '{nameof(LogDebug)}(message)' method on logger of type '{logger.GetType()}': {ex.Message}\n{ex.StackTrace}"); }
            }
        }

        public void LogError(string message)
        {
            try
            {
                foreach (var logger in _loggers)
                {
                    if (logger == null) continue;

                    try { logger.LogError(message); }
                    catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error calling '{nameof(LogError)}(message)' method on logger of type '{logger.GetType()}': {ex.Message}\n{ex.StackTrace}"); }
                }
            }
            catch (Exception ex) { Console.WriteLine($"Well Child Growth Charts - Error in LogService.Error(): {ex.Message}\n{ex.StackTrace}"); }
        }

        public void LogError(Exception ex)
        {
            // Walks outward from the caller past every frame declared in LogService, both this
            // method and the static Error wrapper. The message then names the method that reported
            // the error, such as BMI.GeneratePoints.
            var skip = 1;
            var frame = new StackFrame(skip);
            while (frame != null && frame.GetMethod().DeclaringType == typeof(LogService)) frame = new StackFrame(++skip);

            if (frame == null) { LogError($"Error reported, but caller method could not be established outside of the LogService class. {ex.Message}\n{ex.StackTrace}"); }
            else
            {
                var method = frame.GetMethod();
                LogError($"Error reported in method '{method.DeclaringType.FullName}.{method.Name}': {ex.Message}\n{ex.StackTrace}");
            }
        }

        public void LogInfo(string message)
        {
            try
            {
                foreach (var logger in _loggers)
                {
                    if (logger == null) continue;

                    try { logger.LogInfo(message); }
                    catch (Exception ex) { Console.WriteLine($"{BASE_HEADER} - Error calling '{nameof(LogInfo)}(message)' method on logger of type '{logger.GetType()}': {ex.Message}\n{ex.StackTrace}"); }
                }
            }
            catch (Exception ex) { Console.WriteLine($"Well Child Growth Charts - Error in LogService.Info(): {ex.Message}\n{ex.StackTrace}"); }
        }

        public void RegisterSession(LocalSession session)
        {
            // Removing any earlier session provider first keeps at most one in the list.
            UnregisterSession();
            try
            {
                // A null session only removes the previous provider.
                if (session != null) _loggers.Add(new SessionLoggingProvider(session));
            }
            catch (Exception ex) { Console.WriteLine($"Well Child Growth Charts - Error in LogService.RegisterSessionLogging(session): {ex.Message}\n{ex.StackTrace}"); }
        }

        public void UnregisterSession()
        {
            try
            {
                // Iterates over a copy, because the loop removes items from _loggers and that
                // would break enumeration of the list itself.
                foreach (var logger in _loggers.ToArray())
                {
                    if (logger is SessionLoggingProvider ses)
                    {
                        ses.Dispose();
                        _loggers.Remove(logger);
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine($"Well Child Growth Charts - Error in LogService.UnregisterSessionLogging(): {ex.Message}\n{ex.StackTrace}"); }
        }

        private static LogService _buildDefaultService()
        {
            var svc = new LogService();

            svc._loggers.Add(new StdoutLoggingProvider());

            return svc;
        }
    }
}
