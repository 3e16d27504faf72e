namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    /// <summary>
    /// Types of logs
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Used for logging information used for debugging
        /// </summary>
        Debug = 0,

        /// <summary>
        /// Used for logging infomational messages, such us progress
        /// </summary>
        Info,

        /// <summary>
        /// Warnings
        /// </summary>
        Warning,

        /// <summary>
        /// Errors
        /// </summary>
        Error
    }
}
