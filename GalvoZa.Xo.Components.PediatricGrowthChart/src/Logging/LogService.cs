using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GalvoZa.BMXNet;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    /// <summary>
    ///     A complete log management service that allows all log messages to be sent to ALL
    ///     registered loggers, no matter their destination in case multiple log providers are
    ///     enabled at once.
    /// </summary>
    public class LogService : ILoggingProvider, IDisposable
    {
        /// <summary>
        ///     Lazy-loads the default instance here instead of initializing in the static initializer
        ///     so methods here can use the Instance safely the first time through.
        /// </summary>
        private static LogService _instance;

        /// <summary>
        ///     Keeps track of the additional loggers that have been registered since the last time
        ///     the Handlers list was cleared or reinitialized.
        /// </summary>
        private readonly List<ILoggingProvider> _loggers = new List<ILoggingProvider>();

        /// <summary>
        ///     This private constructor ensures that only this class can create new leg services.
        /// </summary>
        private LogService()
        {
        }

        /// <summary>
        ///     This static instance of LogService provides access to the log service everywhere.
        /// </summary>
        public static LogService Instance
        {
            // The first read builds a service holding only the console provider; session logging
            // is added later through RegisterSession. Assigning null makes the next read build a
            // fresh default service.
            get => _instance ?? (_instance = _buildDefaultService());
            set
            {
                // The replaced instance is disposed first, which disposes its providers and
                // empties its list. Any reference still held to it will log nothing afterwards.
                if (_instance != null)
                    try
                    {
                        _instance.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Disposal failures go straight to the console, because the service being
                        // replaced is the one that failed.
                        Console.WriteLine("Well Child Growth Charts - Error disposing logger: " + ex.Message +
                                          "\n" + ex.StackTrace);
                    }


                _instance = value;
            }
        }

        /// <summary>
        ///     Indicates whether or not we are in debug mode
        /// </summary>
        private static bool IsDebug
        {
            // Evaluated once per process and cached in _isDebug.
            get
            {
                if (!_isDebug.HasValue)
                {
                    // Skip(1) drops the executable path, so a path containing "debug" does not
                    // turn debug mode on. Any remaining argument containing "debug" in any letter
                    // case does, e.g. "-Debug" or "nodebug".
                    var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
                    _isDebug = args.Any(x => x.ToLower().Contains("debug"));
                }

                return _isDebug.Value;
            }
        }

        private static bool? _isDebug;

        /// <summary>
        ///     Calls the <see cref="LogDebug(string)">LogDebug</see> method on all registered logging
        ///     loggers to log a debug message to whatever logging outputs are activated.
        ///     <para>
        ///         <see cref="LogDebug(string)" /> is only called on the logging service if running in
        ///         Debug mode.  It will not log anything out when in Release mode.
        ///     </para>
        ///     <para>
        ///         This method ensures that a failure in any one of the <see cref="ILoggingProvider">Logging
        ///             Providers</see>
        ///         will not disrupt the main thread.
        ///     </para>
        /// </summary>
        public void LogDebug(string message)
        {
            // Debug messages are dropped before any provider sees them unless debug mode was set
            // on the command line.
            if (!IsDebug) return;
            foreach (var logger in _loggers)
            {
                if (logger == null) continue;
                try
                {
                    logger.LogDebug(message);
                }
                catch (Exception ex)
                {
                    // Provider failures go to Console rather than through this service, so a
                    // failing provider is not called again to report its own failure. The
                    // remaining providers still receive the message.
                    Console.WriteLine("{0} - Error calling '{1}(message)' method on logger of type '{2}': {3}\n{4}",
                        "Well Child Growth Charts", nameof(LogDebug), logger.GetType(), ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.LogDebug(string)">Debug(string)</see>
        ///     method that is declared locally on the LogService here to make it work more the way
        ///     most other logging services work.
        /// </summary>
        public static void Debug(string message)
        {
            Instance.LogDebug(message);
        }

        /// <summary>
        ///     Disposes of the <see cref="LogService.Instance">Log Service singleton instance</see>
        ///     if one has been created.
        /// </summary>
        public static void DisposeService()
        {
            try
            {
                _instance?.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Well Child Growth Charts - Error disposing LogService.Instance: " + ex.Message +
                                  "\n" + ex.StackTrace);
            }

            // Clearing the field makes the next Instance read build a new default service. Calling
            // Dispose on the instance alone would leave an empty service in place that logs
            // nothing.
            _instance = null;
        }

        /// <summary>
        ///     Calls the <see cref="LogError(string)">LogError</see> method on all registered
        ///     logging loggers to log an error message to whatever logging outputs are activated.
        ///     <para>
        ///         This method ensures that a failure in any one of the <see cref="ILoggingProvider">Logging
        ///             Providers</see>
        ///         will not disrupt the main thread.
        ///     </para>
        /// </summary>
        public void LogError(string message)
        {
            try
            {
                foreach (var logger in _loggers)
                {
                    if (logger == null) continue;
                    try
                    {
                        logger.LogError(message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} - Error calling '{1}(message)' method on logger of type '{2}': {3}\n{4}",
                            "Well Child Growth Charts", nameof(LogError), logger.GetType(), ex.Message, ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Well Child Growth Charts - Error in LogService.Error(): " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.LogError(string)">Error(string)</see>
        ///     method that is declared locally on the LogService here to make it work more the way
        ///     most other logging services work.
        /// </summary>
        public static void Error(string message)
        {
            Instance.LogError(message);
        }

        /// <summary>
        ///     This overload of the <see cref="LogService.LogError(string)">Error(string)</see> method
        ///     takes an exception object as its parameter instead of a string-based error message.  This
        ///     method introspects on the exception to derive a logging error message from its contents,
        ///     which is then logged into all registered loggers.
        /// </summary>
        /// <param name="ex">The exception that is the source for the error that will be logged.</param>
        public void LogError(Exception ex)
        {
            // Walks up past every frame declared in LogService, so neither the static
            // Error(Exception) alias nor this overload is reported as the caller.
            var framesToSkip = 1;
            var frame = new StackFrame(framesToSkip);
            while (frame != null && frame.GetMethod().DeclaringType == typeof(LogService))
            {
                framesToSkip++;
                frame = new StackFrame(framesToSkip);
            }

            if (frame == null)
            {
                LogError("Error reported, but caller method could not be established outside of the LogService class. " +
                         ex.Message + "\n" + ex.StackTrace);
                return;
            } 

            // The message names the first method outside LogService, and the exception's own stack
            // trace is appended to show the throw site.
            var caller = frame.GetMethod();
            LogError("Error reported in method '" + caller.DeclaringType.FullName + "." + caller.Name + "': " +
                     ex.Message + "\n" + ex.StackTrace);
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.LogError(Exception)">Error(Exception)</see>
        ///     method that is declared locally on the LogService here to make it work more the way
        ///     most other logging services work.
        /// </summary>
        public static void Error(Exception error)
        {
            Instance.LogError(error);
        }

        /// <summary>
        ///     Calls the <see cref="LogInfo(string)">LogInfo</see> method on all registered
        ///     logging loggers to log an info message to whatever logging outputs are activated.
        ///     <para>
        ///         This method ensures that a failure in any one of the <see cref="ILoggingProvider">Logging
        ///             Providers</see>
        ///         will not disrupt the main thread.
        ///     </para>
        /// </summary>
        public void LogInfo(string message)
        {
            try
            {
                foreach (var logger in _loggers)
                {
                    if (logger == null) continue;
                    try
                    {
                        logger.LogInfo(message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} - Error calling '{1}(message)' method on logger of type '{2}': {3}\n{4}",
                            "Well Child Growth Charts", nameof(LogInfo), logger.GetType(), ex.Message, ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Well Child Growth Charts - Error in LogService.Info(): " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.LogInfo(string)">Info(string)</see> method
        ///     that is declared locally on the LogService here to make it work more the way most
        ///     other logging services work.
        /// </summary>
        public static void Info(string message)
        {
            Instance.LogInfo(message);
        }

        /// <summary>
        ///     Removes all prior extra loggers (session logger) and registers a session
        ///     logger with the new session instance into the local logger service.
        /// </summary>
        public void RegisterSession(LocalSession session)
        {
            // Unregistering first keeps at most one session provider registered; a null session
            // simply leaves none.
            UnregisterSession();
            try
            {
                if (session != null) _loggers.Add(new SessionLoggingProvider(session));
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Well Child Growth Charts - Error in LogService.RegisterSessionLogging(session): " +
                                  ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.RegisterSession(LocalSession)">Instance.RegisterSession</see>
        ///     method that is declared locally on the LogService here to make it work more the way
        ///     most other logging services work.
        /// </summary>
        public static void RegisterSessionLogging(LocalSession session)
        {
            Instance.RegisterSession(session);
        }

        /// <summary>
        ///     Looks at all of the loggers currently associated with this LogService instance
        ///     and unregisters and removes any SessionLoggingProvider instances it finds.
        /// </summary>
        public void UnregisterSession()
        {
            try
            {
                // Iterates a copy because providers are removed from _loggers inside the loop.
                foreach (var item in _loggers.ToArray())
                    if (item is SessionLoggingProvider sessionLogger)
                    {
                        // Disposing clears the provider's session reference before the provider is
                        // dropped.
                        sessionLogger.Dispose();
                        _loggers.Remove(item);
                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    @"Well Child Growth Charts - Error in LogService.UnregisterSessionLogging(): " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        /// <summary>
        ///     This is an alias for the <see cref="LogService.UnregisterSession()">Instance.UnregisterSession</see>
        ///     method that is declared locally on the LogService here to make it work more the way
        ///     most other logging services work.
        /// </summary>
        public static void UnregisterSessionLogging()
        {
            Instance.UnregisterSession();
        }

        /// <summary>
        ///     Builds and returns a LogService with the default console logger pre-registered.
        /// </summary>
        /// <returns></returns>
        private static LogService _buildDefaultService()
        {
            var service = new LogService();
            service._loggers.Add(new StdoutLoggingProvider());
            return service;
        }

        /// <summary>
        /// Disposes every provider that implements IDisposable and reports individual failures to
        /// the console. The instance stays usable afterwards, but it has no providers until
        /// RegisterSession adds one.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (var provider in _loggers)
                {
                    if (provider == null) continue;
                    if (!(provider is IDisposable dp)) continue;
                    try
                    {
                        dp.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Well Child Growth Charts - Error disposing logger of type '" +
                                          provider.GetType().FullName + "': " + ex.Message +
                                          "\n" + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    "Well Child Growth Charts - Error in LogService.Dispose(): " + ex.Message + "\n" +
                    ex.StackTrace);
            }

            // Cleared even if a provider failed, so no disposed provider is called again.
            _loggers.Clear();
        }
    }
}
