namespace GartaTro.Collector.Nutanix.Utilities.Progress;

using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Parameters for reporting progress updates to a callback
/// </summary>
[ExcludeFromCodeCoverage]
public class ProgressParameters
{
    /// <summary> Gets or sets the callback to be used for reporting progress </summary>
    public IProgress<ProgressState>? ProgressProvider { get; set; }

    /// <summary>
    /// Gets or sets the state to pass in the callback when reporting progress
    /// ({current} / {total}, ...)
    /// </summary>
    public ProgressState? ProgressState { get; set; }

    /// <summary>
    /// Gets or sets the amount of items to report as processed when emitting progress
    /// </summary>
    public int Count { set; get; }
}
