/*
 * View model for the retry dialog. The constructor stores the message and creates three buttons.
 * Two of them are labeled Retry and Cancel and get commands. Retry raises YesClicked and Cancel
 * raises CancelClicked, which RetryErrorModal turns into DialogResult true or false. The title is
 * fixed text.
 */
using SeltaRio.Controls.Modals;
using System;
using System.ComponentModel;
using System.Windows;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RetryErrorMessage.Impl
{
    public class RetryErrorMessageViewModel : IRetryErrorMessageViewModel, IModalViewModel
    {
        public RetryErrorMessageViewModel(string errorMessage)
        {
            Error = errorMessage;
            Initialize();
        }

        public string Title { get; set; }
        
        public string Error { get; set; }

        public Utility.CustomObjects.ButtonObject YesButton { get; set; }
        public Utility.CustomObjects.ButtonObject CancelButton { get; set; }
        public Utility.CustomObjects.ButtonObject QuitButton { get; set; }

        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Initialize()
        {
            // All buttons exist before InitializeLabels writes their Text.
            YesButton = new Utility.CustomObjects.ButtonObject();
            CancelButton = new Utility.CustomObjects.ButtonObject();
            QuitButton = new Utility.CustomObjects.ButtonObject();

            InitializeLabels();

            // The window binds each button's Visibility.Value, so both are set visible and enabled
            // explicitly rather than relying on ButtonObject defaults.
            YesButton.Visibility.Value = Visibility.Visible;
            YesButton.IsDisabled.Value = false;
            YesButton.SetCommand(execute =>
            {
                YesClicked?.Invoke(this, EventArgs.Empty);
            }, null);

            CancelButton.Visibility.Value = Visibility.Visible;
            CancelButton.IsDisabled.Value = false;
            CancelButton.SetCommand(execute =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            }, null);
        }

        private void InitializeLabels()
        {
            Title = "Error!";

            YesButton.Text = "Retry";
            CancelButton.Text = "Cancel";
        }

        /// <summary>
        /// Clearing the handlers means pressing Retry or Cancel afterwards no longer sets
        /// DialogResult.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
