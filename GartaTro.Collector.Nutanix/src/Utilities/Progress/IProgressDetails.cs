/*
 * Describes one progress report: where it comes from, a message and a percentage.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Progress
{
    public interface IProgressDetails
    {
        string Source { get; }
        string Message { get; }
        double ProgressPercentage { get; }
    }
}
