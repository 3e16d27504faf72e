/*
 * Backs the prompt shown when a saved collector configuration exists, letting the user resume with
 * it or start over. Keeping the settings and discarding them both raise NextClicked, but
 * discarding first deletes the saved settings through the controller. The Cancel command goes back
 * by raising BackClicked, not CancelClicked.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using GartaTro.SyvoVel.Controllers;
using DotNetPLog;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.SavedSettings.Impl
{
    public class SavedSettingsViewModel : ISavedSettingsViewModel
    {
        private readonly ISavedSettingsController _settingsController;

        public SavedSettingsViewModel(ISavedSettingsController settingsController)
        {
            _settingsController = settingsController;
            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public ICommand Cancel { get; set; }
        public ICommand UseSavedConfig  { get; set; }
        public ICommand DoNotUseSavedConfig { get; set; }

        public string HeaderText { get; set; }
        public string Instructions { get; set; }
        public string CancelButtonText { get; set; }
        public string NoButtonText { get; set; }
        public string ConfirmButtonText { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The prompt has nothing to refresh when it is shown or hidden, so this returns an already
        /// completed task.
        /// </summary>
        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            BackClicked = null;
            NextClicked = null;
            CancelClicked = null;
        }

        private void Initialize()
        {
            InitializeLabels();
            this.Cancel = new RelayCommand(execute =>
            {
                BackClicked?.Invoke(this, EventArgs.Empty);
            });

            this.UseSavedConfig = new RelayCommand(execute =>
            {
                NextClicked?.Invoke(this, EventArgs.Empty);
            });

            this.DoNotUseSavedConfig = new RelayCommand(execute =>
            {
                OnNoResetButtonClicked();
            });
        }

        private void InitializeLabels()
        {
            Strings.Initialize();
            this.HeaderText = Strings.GetString(Strings.StringIndex.RESUME_PREVIOUS_GARTATRO_COLLECTOR_SESSION);
            this.Instructions = Strings.GetString(Strings.StringIndex.SAVED_CONFIGURATION_FOUND_MESSAGE);
            // NoButtonText receives the NO_RESTART_BUTTON string and ConfirmButtonText the
            // YES_BUTTON string, whatever the local variables are called; the back label is a
            // fixed literal, not a looked-up string.
            var confirmButtonLabel = Strings.GetString(Strings.StringIndex.NO_RESTART_BUTTON);
            var declineButtonLabel = Strings.GetString(Strings.StringIndex.YES_BUTTON);
            this.NoButtonText = confirmButtonLabel;
            this.ConfirmButtonText = declineButtonLabel;
            this.CancelButtonText ="< Back";
        }

        /// <summary>
        /// NextClicked is raised only after Delete completes, so the wizard moves on with the saved
        /// settings already removed; if Delete throws, the event is not raised. The token is None,
        /// so the delete cannot be cancelled.
        /// </summary>
        private async void OnNoResetButtonClicked()
        {
            await _settingsController.Delete(CancellationToken.None);
            NextClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
