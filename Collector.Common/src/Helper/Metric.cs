namespace Collector.Common.Helper
{
    /// <summary>
    /// Represents the size of a metric.
    /// </summary>
    public enum Metric
    {
        /// <summary>
        /// A byte (8 bits).
        /// </summary>
        B,

        /// <summary>
        /// A Kilobyte (1024 B).
        /// </summary>
        KB,

        /// <summary>
        /// A Megabyte (1024 KB).
        /// </summary>
        MB,

        /// <summary>
        /// A Gigabyte (1024 MB)
        /// </summary>
        GB,

        /// <summary>
        /// A Terabyte (1024 GB)
        /// </summary>
        TB
    }
}
