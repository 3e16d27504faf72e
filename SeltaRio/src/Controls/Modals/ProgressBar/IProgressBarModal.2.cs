/*
 * Modal window that accepts progress details through an IProgress sink.
 */
using System;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controls.Modals.ProgressBar
{
    public interface IProgressBarModal : IModalWindow
    {
        IProgress<IProgressDetails> ProgressReport { get; }
    }
}
