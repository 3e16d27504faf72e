namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// One progress report; ProgressPercentage carries the completion value.
/// </summary>
public interface IProgressDetails
{
    public string Source { get; }
    public string Message { get; }
    
    public double ProgressPercentage { get; }
}
