/*
 * Read-only snapshot of a progress report: source, message, percentage.
 */
#pragma warning disable CS8632
namespace GartaTro.Collector.Nutanix.Utilities.Progress
{
    public interface IProgressDetails
    {
        string Source { get; }
        string Message { get; }
        double ProgressPercentage { get; }
    }
}
