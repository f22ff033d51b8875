using System;
using GalvoZa.BMXNet;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    /// <summary>
    ///     This is a wrapped for RPMS native session logging.  It implements ILoggingProvider and delegates
    ///     the logging calls to the root session <see creds="LocalSession.Log">Log method</see> just like
    ///     native RPMS applications do.
    /// </summary>
    public class SessionLoggingProvider : ILoggingProvider, IDisposable
    {
        /// <summary>
        ///     Once the session is set to null this provider is basically null and void as far as the
        ///     log service is concerned, and should be removed from the collection of registered logging
        ///     providers.
        /// </summary>
        private LocalSession _session;

        /// <summary>
        ///     The only way to put this logger into action is to pass it a local session object.
        /// </summary>
        public SessionLoggingProvider(LocalSession session)
        {
            // A null session is accepted; every call would then fail into the console fallback.
            _session = session;
        }

        /// <summary>
        ///     Calls the LocalSession.Log method with the debug flag so that it is displayed in the
        ///     debug panel.
        /// </summary>
        public void LogDebug(string message)
        {
            // Each line of the message becomes its own element of the array passed to the session
            // log.
            try
            {
                ((Log)_session).Log("Debug", "Well Child Growth Charts", message.Split('\n'));
            }
            catch (Exception ex)
            {
                // After Dispose the session is null, so calls fail here and reach only the
                // console. A null message fails the same way.
                Console.WriteLine("Well Child Growth Charts - Error accessing LocalSession: " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        /// <summary>
        ///     Calls the LocalSession.Log method with the error flag so that it is displayed in the
        ///     debug panel.
        /// </summary>
        public void LogError(string message)
        {
            try
            {
                ((Log)_session).Log("Error", "Well Child Growth Charts", message.Split('\n'));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Well Child Growth Charts - Error accessing LocalSession: " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        /// <summary>
        ///     Calls the LocalSession.Log method with the information level flag so that it is displayed in the
        ///     debug panel.
        /// </summary>
        public void LogInfo(string message)
        {
            try
            {
                ((Log)_session).Log("Info", "Well Child Growth Charts", message.Split('\n'));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Well Child Growth Charts - Error accessing LocalSession: " + ex.Message + "\n" +
                                  ex.StackTrace);
            }
        }

        public void Dispose()
        {
            // Dropping the reference leaves the provider inert; LogService removes it from its
            // list when unregistering.
            _session = null;
        }
    }
}
