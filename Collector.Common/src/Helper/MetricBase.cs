namespace Collector.Common.Helper
{
    /// <summary>
    /// Represents the base of the metric used by sizes.
    /// </summary>
    public enum MetricBase
    {
        /// <summary>
        /// Uses the base of 2 (Bi) which is the most common representation of a metric.
        /// </summary>
        Base2,

        /// <summary>
        /// Uses the base of 10 (M) which is a power of 10 and used primarily in Microsoft operating systems.
        /// </summary>
        Base10
    }
}
