/*
 * Read-only progress report: origin, message text and a percentage.
 */
namespace GartaTro.Collector.Rubrik.Utilities.Progress
{
    public interface IProgressDetails
    {
        string Source { get; }
        string Message { get; }
        double ProgressPercentage { get; }
    }
}
