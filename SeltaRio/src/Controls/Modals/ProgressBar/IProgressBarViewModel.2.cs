/*
 * Progress-bar view model with an IProgress sink, observable progress, message and style flag, and
 * a settable cancel button.
 */
using System;
using System.Windows;
using SeltaRio.Utility.CustomObjects;
using GartaTro.Collector.Common.Interfaces;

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
