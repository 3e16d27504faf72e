/*
 * View model for an information dialog. The constructor stores the message, then builds two
 * buttons, labels them and wires their commands to the dialog events. OK raises YesClicked and
 * Quit raises CancelClicked. The title is fixed text about a duplicate server.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InfoMessage.Impl
{
    public class InfoModalViewModel : IInfoModalViewModel, IModalViewModel
    {
        public InfoModalViewModel(string infoMessage)
        {
            Info = infoMessage;
            Initialize();
        }

        public string Title { get; set; }
        
        public string Info { get; set; }

        public ButtonObject PrimaryButton { get; set; }

        public ButtonObject QuitButton { get; set; }

        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both buttons must exist before InitializeLabels runs, because it writes
        /// PrimaryButton.Text.
        /// </summary>
        public void Initialize()
        {
            PrimaryButton = new ButtonObject();
            QuitButton = new ButtonObject();

            InitializeLabels();

            // Invoking a null event does nothing, so pressing a button after Dispose has no
            // effect.
            PrimaryButton.SetCommand(execute =>
            {
                YesClicked?.Invoke(this, EventArgs.Empty);
            }, null);

            QuitButton.SetCommand(execute =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            }, null);
        }

        private void InitializeLabels()
        {
            Title = "Duplicate Server Detected";

            PrimaryButton.Text = "OK";
        }

        /// <summary>
        /// Drops every subscriber so the dialog no longer reacts to its button commands.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
