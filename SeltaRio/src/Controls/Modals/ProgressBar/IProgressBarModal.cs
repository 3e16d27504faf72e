/*
 * Progress-bar modal that exposes an IProgress sink for callers to report progress details into.
 */
using GartaTro.Collector.Common.Interfaces;
using System;

namespace SeltaRio.Controls.Modals.ProgressBar
{
    /// <summary>
    ///  Interface for window
    /// </summary>
    public interface IProgressBarModal : IModalWindow
    {
        /// <summary>
        ///  Progress reporting
        /// </summary>
        IProgress<IProgressDetails> ProgressReport { get; }

    }

    /// <summary>
    /// Factory for progress-bar modals; Get takes a newStyle flag that defaults to false.
    /// </summary>
    public interface IProgressBarModalFactory
    {
        IProgressBarModal Get(bool newStyle = false);
    }
}
