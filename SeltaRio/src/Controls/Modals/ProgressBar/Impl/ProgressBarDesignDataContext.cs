/*
 * Fixed sample data for the visual designer: progress at 50, a sample message, the old style and a
 * Cancel button whose command does nothing. Its events are never raised and Dispose does nothing,
 * so it holds no state beyond these values.
 */
using System;
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Controls.Modals.ProgressBar.Impl {
    public class ProgressBarDesignDataContext : IProgressBarViewModel {

        public ProgressBarDesignDataContext()
        {
            // Nothing subscribes to this reporter, so any report posted to it leaves the displayed
            // values unchanged.
            ProgressReport = new Progress<IProgressDetails>();
            this.Progress = new NotifyObject<double> {Value = 50};
            this.Message = new NotifyObject<string> { Value = "half way there!" };
            this.ShowNewStyle = new NotifyObject<bool> {Value = false};
            // Only the title matters to the designer; the empty command makes the button look
            // enabled without any effect.
            this.CancelButton = new ButtonObject {
                Command = new RelayCommand((command) => {
                }), Title = "Cancel"
            };

        }
        public IProgress<IProgressDetails> ProgressReport { get; }
        public NotifyObject<double> Progress { get; }
        public NotifyObject<string> Message { get; }
        public NotifyObject<bool> ShowNewStyle { get; set; }
        public ButtonObject CancelButton { get; set; }

        /// <inheritdoc/>
        public void Dispose()
        {
        }

        /// <inheritdoc/>
        public event EventHandler YesClicked;

        /// <inheritdoc/>
        public event EventHandler NoClicked;

        /// <inheritdoc/>
        public event EventHandler CancelClicked;

    }
}
