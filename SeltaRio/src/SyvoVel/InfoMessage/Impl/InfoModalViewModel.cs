/*
 * Backs a one-button information pop-up. It stores the title and message, wires the OK button to
 * raise YesClicked, and wires the quit button to raise CancelClicked.
 */
using SeltaRio.Controls.Modals;
using System;
using System.ComponentModel;

namespace SeltaRio.SyvoVel.InfoMessage.Impl
{
    public class InfoModalViewModel : IInfoModalViewModel
    {
        public InfoModalViewModel(string title, string infoMessage)
        {
            Info = infoMessage;
            Title = title;
            Initialize();
        }

        public string Title { get; set; }
        public string Info { get; set; }

        #region ICommands

        public Utility.CustomObjects.ButtonObject PrimaryButton { get; set; }
        public Utility.CustomObjects.ButtonObject QuitButton { get; set; }

        #endregion

        #region EventHandlers
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// The buttons must exist before InitializeLabels, because it writes PrimaryButton.Text.
        /// Calling this public method again replaces both buttons, and their setters raise no
        /// change notification.
        /// </summary>
        public void Initialize()
        {
            PrimaryButton = new Utility.CustomObjects.ButtonObject();
            QuitButton = new Utility.CustomObjects.ButtonObject();

            InitializeLabels();

            PrimaryButton.SetCommand(
                execute =>
                {
                    YesClicked?.Invoke(this, EventArgs.Empty);
                }, null);

            QuitButton.SetCommand(
               execute =>
               {
                   CancelClicked?.Invoke(this, EventArgs.Empty);
               }, null);
        }

        private void InitializeLabels()
        {
            PrimaryButton.Text = "OK";
        }

        /// <summary>
        /// Detaches the Yes, No and Cancel subscribers so that later clicks reach no handler;
        /// PropertyChanged subscribers are kept.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
