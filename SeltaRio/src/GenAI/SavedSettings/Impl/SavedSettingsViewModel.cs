/*
 * Drives the step that asks whether to keep earlier saved settings. Both answers move the wizard
 * forward. The yes command raises NextClicked at once. The no/reset command first deletes the
 * configuration JSON file in the application's base directory, through the file system facade, and
 * raises NextClicked only after that delete completes. Labels are looked up once at construction,
 * and the back command raises BackClicked.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using GartaTro.GenAI.Facades;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.GenAI.SavedSettings.Impl
{
    public class SavedSettingsViewModel : ISavedSettingsViewModel
    {
        /// <summary>
        /// Bare file name only; GetConfigFilePath joins it to
        /// AppDomain.CurrentDomain.BaseDirectory, so the file is looked for in the application's
        /// base directory rather than the current working directory.
        /// </summary>
        private const string ConfigFileName = "GartaTro_GenAI_Configuration.json";

        private readonly IFileSystemFacade _fileSystemFacade;

        public SavedSettingsViewModel(IFileSystemFacade fileSystemFacade)
        {
            _fileSystemFacade = fileSystemFacade;

            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand UseSavedConfig { get; set; }
        public ICommand DoNotUseSavedConfig { get; set; }
        public ICommand BackButtonAction { get; set; }

        public string Title { get; set; }
        public string SupportLinkText { get; set; }
        public string HeaderText { get; set; }
        public string InstructionsText { get; set; }
        public string YesButtonText { get; set; }
        public string NoResetButtonText { get; set; }
        public string BackButtonText { get; set; }

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Drops the back and next subscribers so this instance no longer holds references to the
        /// handlers that listened to it.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            NextClicked = null;
        }

        private void Initialize()
        {
            InitializeLabels();

            // Keeping the saved settings leaves the configuration file untouched and goes straight
            // to the next step.
            UseSavedConfig = new RelayCommand(
                execute: (x) =>
                {
                    NextClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            DoNotUseSavedConfig = new RelayCommand(
                execute: (x) =>
                {
                    OnNoResetButtonClicked();
                }
            );

            BackButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    BackClicked?.Invoke(this, EventArgs.Empty);
                }
            );
        }

        private void InitializeLabels()
        {
            Strings.Initialize();

            Title = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_TITLE);
            SupportLinkText = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_TITLE) + " Support";
            HeaderText = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_LABEL);
            InstructionsText = Strings.GetString(Strings.StringIndex.GAI_SAVED_SETTINGS_INSTRUCTIONS);
            YesButtonText = Strings.GetString(Strings.StringIndex.YESBUTTON);
            NoResetButtonText = Strings.GetString(Strings.StringIndex.NO_RESET_CONFIG);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACKBUTTON);
        }

        /// <summary>
        /// The command's execute returns at the first await; NextClicked is raised later, only once
        /// Delete has completed or failed, so the following step starts after the saved file has
        /// been removed or could not be.
        /// </summary>
        private async void OnNoResetButtonClicked()
        {
            var configFilePath = GetConfigFilePath();

            try
            {
                await _fileSystemFacade.Delete(configFilePath);
            }
            catch (Exception)
            {
                // The wizard still moves forward when the file cannot be removed.
            }

            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        private static string GetConfigFilePath()
        {
            // Combines the application base directory with the constant file name to give a full
            // path to the saved configuration.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when a setter calls
        /// this without an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
