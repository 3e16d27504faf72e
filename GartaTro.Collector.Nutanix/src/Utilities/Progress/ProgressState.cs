/*
 * Holds a completed/total pair shared between the code doing the work and an IProgress subscriber,
 * plus optional Source and Message labels. ProgressPercentage uses integer division, so 3 of 7
 * gives 42 rather than 42.86. For a total of 2 or less it returns the total itself, which also
 * avoids dividing by zero.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Progress;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Wrapper for state of the progress component.
/// This object will be given to the subscribed progress event on GetFeatureInfos
/// </summary>
[ExcludeFromCodeCoverage]
public class ProgressState : IProgressDetails
{
    /// <summary>
    /// Volatile, so a reader on another thread sees each written value rather than a cached copy.
    /// </summary>
    private volatile int _total;

    private volatile int _completed;

    /// <summary/>
    public ProgressState()
    {
        /*
        This class is to declare to external users
        no arguments required additional wont needed
        but
       .NET Framework Design Guideline "DoNotRemoveParameterlessConstructors"
        */
    }

    /// <summary>
    /// Current amount of items already read
    /// </summary>
    public int Completed
    {
        get => _completed;
        set => _completed = value;
    }

    /// <summary>
    /// Total amount of items to read.
    /// </summary>
    public int Total
    {
        get => _total;
        set => _total = value;
    }

    /// <summary>
    /// Optional property with label to report progress for each particular category
    /// </summary>
    public string? Source { get; set; }

    /// <summary>
    /// Optional property to display message to the users
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// Progress percentage
    /// ( Completed * 100 / Total ). 
    /// If the total is on or less than 2 then percentage will return a number from 0 to 2 in terms
    /// of the item reported by the subscriber
    /// </summary>
    public double ProgressPercentage => _total > 2 ? _completed * 100 / _total : _total;
}
