namespace GartaTro.Cloud.Azure.Collector.Utilities.Progress
{
    /// <summary>
    /// One progress report of a collection: the percentage of the collectors that have finished.
    /// </summary>
    public interface IProgressDetails
    {
        double ProgressPercentage { get; }
    }

    public class ProgressDetails : IProgressDetails
    {
        public ProgressDetails(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public double ProgressPercentage { get; }
    }
}
