/*
 * Turns progress reports into bindable values for the progress window and exposes a Cancel
 * command. A reporter supplied at construction is subscribed; each report copies its percentage
 * and message into notify objects that the window binds to. Cancel only raises CancelClicked, and
 * callers decide what stopping means. Dispose ends the subscription and drops all event handlers.
 * A small factory builds the window, view model and reporter together.
 */
using System;
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
namespace SeltaRio.Controls.Modals.ProgressBar.Impl {
    /// <summary>
    ///     A view model for the progress bar window
    /// </summary>
    public class ProgressBarViewModel : IProgressBarViewModel {
        private readonly Progress<IProgressDetails> _progressDetails;

        /// <summary>
        ///     Constructor that takes the progress reporter to listen to
        /// </summary>
        public ProgressBarViewModel( Progress<IProgressDetails> progressDetails)
        {
            // Progress<T> posts its callbacks to the synchronization context that was current when
            // it was created, so a reporter built on the UI thread lets background reports update
            // bound values safely.
            _progressDetails = progressDetails;

            Initialize();
        }

        /// <inheritdoc />
        public event EventHandler YesClicked;

        /// <inheritdoc />
        public event EventHandler NoClicked;

        /// <inheritdoc />
        public event EventHandler CancelClicked;
        public ButtonObject CancelButton { get; set; }

        #region Properties
        /// <inheritdoc />
        public IProgress<IProgressDetails> ProgressReport => _progressDetails;

        public NotifyObject<double> Progress { get; private set; }

        public NotifyObject<string> Message { get; private set; }

        public NotifyObject<bool> ShowNewStyle { get; private set; }

        #endregion

        /// <summary>
        ///     Releases the progress subscription and the event handlers
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing stops later reports from touching this object, and clearing the events
            // releases handlers such as the window's lambdas.
            if (_progressDetails != null) _progressDetails.ProgressChanged -= OnProgressDetails;

            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }

        private void OnProgressDetails(object sender, IProgressDetails progressDetails)
        {
            // Each report replaces both values, so a report with a null message blanks the label.
            Progress.Value = progressDetails.ProgressPercentage;
            Message.Value = progressDetails.Message;
        }

        private void Initialize()
        {
            Progress = new NotifyObject<double> { Value = 0 };
            Message = new NotifyObject<string>();
            ShowNewStyle = new NotifyObject<bool>();
            // The command only raises CancelClicked; with no subscriber, pressing Cancel does
            // nothing.
            CancelButton = new ButtonObject {
                Command = new RelayCommand((execute) => { CancelClicked?.Invoke(this, EventArgs.Empty); })
            };
            InitializeLabels();

            // Removing the handler before adding it keeps exactly one subscription, even if
            // Initialize runs more than once.
            _progressDetails.ProgressChanged -= OnProgressDetails;
            _progressDetails.ProgressChanged += OnProgressDetails;
        }

        private void InitializeLabels()
        {
            Message.Value = "Discovery starting...";
            CancelButton.Title = "Cancel";
        }


    }

    public class ProgressBarModalFactory : IProgressBarModalFactory
    {
        /// <summary>
        /// Each call builds a fresh reporter, view model and window. The newStyle flag is set
        /// through a nested object initializer, which works because the constructor's Initialize
        /// has already created ShowNewStyle before the initializer assigns its Value.
        /// </summary>
        public IProgressBarModal Get(bool newStyle = false)
        {
            return new ProgressBarModal(
                new ProgressBarViewModel(
                    new Progress<IProgressDetails>())
                    { ShowNewStyle = { Value = newStyle } });
        }
    }
}
