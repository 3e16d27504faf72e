/*
 * Runs the software-update and telemetry step of the discovery flow. The constructor creates a
 * SoftwareUpdateService, whose view model supplies the update-check texts and status, and a
 * SoftwareUpdateManager configured from meta file data and two backup toggles. It then builds the
 * step view model once and copies the service model's fields into it. Checking for a newer version
 * marks the service model as in progress, asks the manager, and copies the result across when the
 * manager calls back. Continue saves the update and telemetry choices and proceeds to the main
 * menu.
 */
using DotNetPLog;
using SeltaRio.Controllers.DiscoveryPhaseControllers;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Properties;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Services.Windows.MainMenu;
using SeltaRio.Utility.Handler;

namespace SeltaRio.Services.DiscoveryPhaseSteps
{
    public class SoftwareUpdateStepService : ServiceBase<SoftwareUpdateStepController, SoftwareUpdateStepViewModel>
    {
        // dependency on other services
        private SoftwareUpdateService softwareUpdateService;

        // command actions
        private System.Action<object> executeGoBack = null, executeContinue = null, executeCheckNewerVersion;

        private SoftwareUpdateStepViewModel viewStepModel;
        private SoftwareUpdateManager softUpdateManager;

        public SoftwareUpdateStepService(SoftwareUpdateStepController controller) : base(controller)
        {
            softwareUpdateService = new SoftwareUpdateService();

            // Backups of the executable and logs are requested only when a meta file was detected
            // and the matching toggle is on.
            bool backupExe = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_EXE");
            bool backupLogs = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_LOGS");
            softUpdateManager = new SoftwareUpdateManager(MetaFileHelper.AppUrl, MetaFileHelper.IsUnregisteredUser, MetaFileHelper.VersionNumber, MetaFileHelper.CollectorId, backupExe, backupLogs);

            //set commands
            executeGoBack = x => GoToBack();
            executeContinue = x => Continue();
            executeCheckNewerVersion = x => CheckNewerVersionAsync();
            softwareUpdateService.GetViewModel();
            // The update option starts ticked when updates are Enabled or NotSpecified, and
            // unticked for any other status.
            viewStepModel = new SoftwareUpdateStepViewModel()
            {
                ConfirmButtonText = Strings.GetString(Strings.StringIndex.CONTINUE),
                DownloadNow = Strings.GetString(Strings.StringIndex.DOWNLOAD_NOW),
                CheckNewerVersion = new RelayCommand(executeCheckNewerVersion),
                GoBack = new RelayCommand(executeGoBack),
                Continue = new RelayCommand(executeContinue),
                CanGoBack = _controller.CanGoBack,
                ShowCustomerExperienceImprovementProgramPopupCommand = new RelayCommand(x => ShowCustomerExperienceImprovementProgramPopup()),
                CurrentStatus = AppRunner.SoftwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.Enabled || AppRunner.SoftwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified
            };

            // With the telemetry toggle on, the improvement-program option is both shown and
            // pre-ticked.
            if (AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"))
            {
                viewStepModel.CustomerExperienceImprovementProgram.Value = true;
                viewStepModel.ShowCustomerExperienceImprovementProgram.Value = true;
            }

            CopyServiceModelInfo();
        }

        public override SoftwareUpdateStepViewModel GetViewModel()
        {
            return viewStepModel;
        }

        public void SetCanGoBack(bool canGoBack)
        {
            viewStepModel.CanGoBack = canGoBack;
        }

        /// <summary>
        /// The step view model holds copies rather than sharing the service's model, so this must
        /// run again after each change to the service model for the view to reflect it.
        /// </summary>
        private void CopyServiceModelInfo()
        {
            SoftwareUpdateViewModel model = softwareUpdateService.GetViewModel();
            viewStepModel.Title = model.Title;
            viewStepModel.CheckUpdate = model.CheckUpdate;
            viewStepModel.CheckUpdateTitle = model.CheckUpdateTitle;
            viewStepModel.Intro = model.Intro;
            viewStepModel.NewVersionDownloadURL = model.NewVersionDownloadURL;
            viewStepModel.CheckUpdateRunning = model.CheckUpdateRunning;
            viewStepModel.StatusInfoMessage = model.StatusInfoMessage;
            viewStepModel.StatusInfoMessageIcon = model.StatusInfoMessageIcon;
        }

        /// <summary>
        /// Checks the newer version asynchronous.
        /// </summary>
        public void CheckNewerVersionAsync()
        {
            // The in-progress state is copied to the step view model before the check starts, so
            // the view shows it while waiting.
            softwareUpdateService.SetModelProgress(true, SoftwareUpdateManagerResponse.CheckStatus.InProgress, null);
            CopyServiceModelInfo();

            // The handler is detached before it is attached, so repeated checks leave one handler
            // subscribed and the callback runs once per result.
            softUpdateManager.Callback -= new SoftwareUpdateManager.CallbackEventHandler(NewerVersionAvailableCallback);
            softUpdateManager.Callback += new SoftwareUpdateManager.CallbackEventHandler(NewerVersionAvailableCallback);
            softUpdateManager.IsSoftwareVersionAvailable(true);
        }

        /// <summary>
        /// Update the view model
        /// </summary>
        private void NewerVersionAvailableCallback(bool newVersionAvailable, SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus, string downloadUrl)
        {
            // The result is queued through AppRunner.BeginInvoke rather than applied directly
            // inside the manager's callback.
            AppRunner.BeginInvoke(() =>
            {
                softwareUpdateService.SetModelProgress(false, VersionCheckStatus, downloadUrl);
                CopyServiceModelInfo();
            });
        }

        private void Continue()
        {
            // The checkbox is turned into 1 or 0, cast to the update status and also saved as that
            // number; for example, ticked gives 1 both in AppRunner.SoftwareUpdate and in the
            // setting.
            int status = GetViewModel().CurrentStatus ? 1 : 0;
            AppRunner.SoftwareUpdate = (SoftwareUpdateManager.SoftwareUpdateStatus)status;
            Settings.Default.SoftwareUpdateEnabled = status;
            // TelemetryAccepted is set to true whatever the user chose, which ends the EULA step's
            // telemetry condition; the actual choice goes to TelemetryEnabled.
            if (AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"))
            {
                AppRunner.TelemetryEnabled = viewStepModel.CustomerExperienceImprovementProgram.Value;
                Settings.Default.TelemetryAccepted = true;
            }

            Settings.Default.Save();
            AppRunner.ProceedToMainMenu();
        }

        private void GoToBack()
        {
            _controller.GoBack();
        }

        private void ShowCustomerExperienceImprovementProgramPopup()
        {
            MessageModalHandler.ShowMessage(new Models.MessageDisplaySettings.Settings.MessageDisplaySettings(Strings.GetString(Strings.StringIndex.TELEMETRY_IMPROVE), Strings.GetString(Strings.StringIndex.TELEMETRY_IMPROVE_DESC)));
        }
    }
}
