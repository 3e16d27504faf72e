namespace GartaTro.Collector.Cohesity.Utilities.Progress
{
    /// <summary>
    /// Interface that defines what kind of details should be reported
    /// </summary>
    public interface IProgressDetails
    {
        /// <summary>
        /// What resource is being collected
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Message to user
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Percentage
        /// </summary>
        double ProgressPercentage { get; }
    }
}
