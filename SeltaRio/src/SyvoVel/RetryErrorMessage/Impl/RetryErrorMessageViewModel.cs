/*
 * Holds the error text, a fixed title and the Retry and Cancel buttons of the retry prompt. Each
 * button's command raises YesClicked or CancelClicked, and the window turns that event into a
 * dialog result.
 */
using System;
using System.ComponentModel;
using System.Windows;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.SyvoVel.RetryErrorMessage.Impl
{
    public class RetryErrorMessageViewModel : IRetryErrorMessageViewModel
    {
        public RetryErrorMessageViewModel(string errorMessage)
        {
            Error = errorMessage;
            Initialize();
        }

        public string Title { get; set; }
        public string Error { get; set; }
        public ButtonObject YesButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject QuitButton { get; set; }

        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The ButtonObject instances must exist before InitializeLabels runs, because it writes
        /// their Text; calling it first would throw a NullReferenceException. Both buttons are made
        /// visible and enabled before their commands are attached.
        /// </summary>
        public void Initialize()
        {
            YesButton = new ButtonObject();
            CancelButton = new ButtonObject();
            QuitButton = new ButtonObject();

            InitializeLabels();

            YesButton.Visibility.Value = Visibility.Visible;
            YesButton.IsDisabled.Value = false;
            YesButton.SetCommand(execute =>
            {
                YesClicked?.Invoke(this, EventArgs.Empty);
            });

            CancelButton.Visibility.Value = Visibility.Visible;
            CancelButton.IsDisabled.Value = false;
            CancelButton.SetCommand(execute =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });
        }

        private void InitializeLabels()
        {
            Title = "Error!";
            YesButton.Text = "Retry";
            CancelButton.Text = "Cancel";
        }

        /// <summary>
        /// Clearing the events also removes the window's DialogResult handlers, so button presses
        /// after disposal do nothing.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
