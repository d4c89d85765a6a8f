namespace Welrotec.Common.Logging
{
    /// <summary>
    /// Helpers that the loggers' callers use.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Starts timing a stretch of work; its time is logged at debug level when it is stopped or disposed.
        /// </summary>
        public static DebugStopwatch StartDebugStopwatch(this ILogger logger, string name)
        {
            return new DebugStopwatch(logger, name);
        }
    }
}
