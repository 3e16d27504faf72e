/*
 * View model behind the progress-bar modal. Reports come in through ProgressReport, alongside
 * bindable Progress and Message values, a ShowNewStyle switch and a settable cancel button.
 */
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Interfaces;
using System;

namespace SeltaRio.Controls.Modals.ProgressBar
{
    public interface IProgressBarViewModel : IModalViewModel
    {
        IProgress<IProgressDetails> ProgressReport { get; }
        NotifyObject<double> Progress { get; }
        NotifyObject<string> Message { get; }
        NotifyObject<bool> ShowNewStyle { get; }
        ButtonObject CancelButton { get; set; }
    }
}
