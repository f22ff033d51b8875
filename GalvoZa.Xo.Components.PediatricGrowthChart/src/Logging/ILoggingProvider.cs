namespace GalvoZa.Xo.Components.PediatricGrowthChart.Logging
{
    /// <summary>
    ///     A destination for log messages that the LogService forwards to.
    /// </summary>
    public interface ILoggingProvider
    {
        void LogDebug(string message);
        void LogError(string message);
        void LogInfo(string message);
    }
}
