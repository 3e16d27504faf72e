/*
 * Builds and drives the view model for the header's settings content: software updates and the
 * customer experience opt in. The constructor sets the update toggle, wires the opt-in commands
 * when a feature toggle is on, and rebuilds the static maps from check status to message text and
 * icon path. GetViewModel refreshes all texts and commands and creates a new
 * SoftwareUpdateManager. CheckNewerVersionAsync needs that manager, so GetViewModel must run
 * first. Check results return through a callback that AppRunner.BeginInvoke posts into
 * SetModelProgress, which looks up the status in both maps.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Windows.MainMenu;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Properties;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Handler;

namespace SeltaRio.Services.Windows.MainMenu
{
    public class HeaderTabContentService : BaseModalService<HeaderTabContentController, HeaderTabContentViewModel>
    {
        /// <summary>
        /// These maps are static but are rebuilt by each constructor, so all instances share
        /// whatever the last construction built. Every status passed to SetModelProgress must be a
        /// key in both maps, or the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string> PossibleStatus;
        public static Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string> StatusIcon;
        private SoftwareUpdateManager softUpdateManager;
        private System.Action<object> executeCustomerExperienceImprovementProgram;

        public HeaderTabContentService(HeaderTabContentController controller)
        {
            _viewModel = new HeaderTabContentViewModel();
            _controller = controller;
            // The update toggle counts as on when the setting is Enabled or NotSpecified, so an
            // unspecified setting shows as enabled.
            _viewModel.CurrentStatus = AppRunner.SoftwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.Enabled ||
                                       AppRunner.SoftwareUpdate ==
                                       SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified;
            // When this toggle is off, none of the opt-in members are set here.
            if (AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"))
            {
                executeCustomerExperienceImprovementProgram = x => CustomerExperienceImprovementProgramChanged();
                _viewModel.CustomerExperienceImprovementProgram.Value = AppRunner.TelemetryEnabled;
                _viewModel.ShowCustomerExperienceImprovementProgram.Value = true;
                _viewModel.CustomerExperienceImprovementProgramCommand
                    = new RelayCommand(executeCustomerExperienceImprovementProgram);
                _viewModel.ShowCustomerExperienceImprovementProgramPopupCommand
                    = new RelayCommand(x => ShowCustomerExperienceImprovementProgramPopup());
            }
            // This is a format string. It is filled only for the LatestVersion message, with the
            // version number read when the service is constructed.
            var registrationText = MetaFileHelper.IsUnregisteredUser
                ? Strings.GetString((Strings.StringIndex) 670)
                : Strings.GetString((Strings.StringIndex) 671);

            PossibleStatus = new Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string>
            {
                {SoftwareUpdateManagerResponse.CheckStatus.Initial, 
                    Strings.GetString((Strings.StringIndex) 668)},
                {SoftwareUpdateManagerResponse.CheckStatus.InProgress,
                    Strings.GetString((Strings.StringIndex) 665)},
                {SoftwareUpdateManagerResponse.CheckStatus.NewVersion,
                    Strings.GetString((Strings.StringIndex) 669)},
                {SoftwareUpdateManagerResponse.CheckStatus.LatestVersion,
                    string.Format(registrationText, MetaFileHelper.VersionNumber)},
                {SoftwareUpdateManagerResponse.CheckStatus.Failed,
                    Strings.GetString((Strings.StringIndex) 667)}
            };

            // Initial and InProgress map to empty strings, so those states show no icon path.
            StatusIcon = new Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string>
            {
                {SoftwareUpdateManagerResponse.CheckStatus.Initial, ""},
                {SoftwareUpdateManagerResponse.CheckStatus.InProgress, ""},
                {SoftwareUpdateManagerResponse.CheckStatus.NewVersion,
                    "/SeltaRio;component/Resources/softwareupdate_newversion.png"},
                {SoftwareUpdateManagerResponse.CheckStatus.LatestVersion,
                    "/SeltaRio;component/Resources/softwareupdate_latestversion.png"},
                {SoftwareUpdateManagerResponse.CheckStatus.Failed,
                    "/SeltaRio;component/Resources/softwareupdate_failed.png"}
            };
        }


        public HeaderTabContentViewModel GetViewModel()
        {
            // Registration is read again on each call, so the texts below follow the current
            // state.
            var isUnregistered = MetaFileHelper.IsUnregisteredUser;
            _viewModel.IsUnregistered = isUnregistered;
            UpdateViewModel();
            return _viewModel;
        }

        private void UpdateViewModel()
        {
            var isUnregistered = _viewModel.IsUnregistered;
            if (!AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"))
            {
                _viewModel.ParagraphOneText = isUnregistered
                    ? Strings.GetString((Strings.StringIndex) 6)
                    : Strings.GetString((Strings.StringIndex) 0);
            }
            else
            {
                // With the telemetry toggle on, the text is the same for registered and
                // unregistered users.
                _viewModel.ParagraphOneText = Strings.GetString((Strings.StringIndex) 1);
                
            }

            _viewModel.IsUnregistered = isUnregistered;
            // Each refresh resets the display to the Initial status with an empty download link,
            // which clears any earlier check result.
            var checkStatus = SoftwareUpdateManagerResponse.CheckStatus.Initial;
            _viewModel.SoftwareUpdateTitle = Strings.GetString((Strings.StringIndex) 672);
            if (!AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI"))
            {
                _viewModel.SoftwareUpdateIntro = isUnregistered
                    ? Strings.GetString((Strings.StringIndex) 5)
                    : Strings.GetString((Strings.StringIndex) 663);
            }
            else
            {
                _viewModel.SoftwareUpdateIntro = Strings.GetString((Strings.StringIndex) 664);
            }
            
            _viewModel.CheckUpdateTitle = Strings.GetString((Strings.StringIndex) 658);
            _viewModel.StatusInfoMessage.Value = PossibleStatus[checkStatus].ToString();
            _viewModel.StatusInfoMessageIcon.Value = StatusIcon[checkStatus].ToString();
            _viewModel.NewVersionDownloadURL.Value = string.Empty;
            _viewModel.DownloadNow = Strings.GetString((Strings.StringIndex) 666);
            _viewModel.SoftwareUpdateToggle.SetCommand(x => SoftwareUpdateChanged());
            _viewModel.CheckUpdateButton.SetCommand(x => CheckNewerVersionAsync());
            _viewModel.CheckUpdateButton.Text = Strings.GetString((Strings.StringIndex) 657);

            // Each backup flag is true only when a meta file was detected and its own feature
            // toggle is on.
            var localBackupEXE = MetaFileHelper.MetaFileDetected &&
                                 AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_EXE");
            var localBackupLogs = MetaFileHelper.MetaFileDetected &&
                                  AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_LOGS");
            // A new manager is created on every refresh. CheckNewerVersionAsync subscribes to
            // whichever manager is current when it runs.
            softUpdateManager = new SoftwareUpdateManager(MetaFileHelper.AppUrl, MetaFileHelper.IsUnregisteredUser,
                MetaFileHelper.VersionNumber, MetaFileHelper.CollectorId, localBackupEXE, localBackupLogs);
        }

        /// <summary>
        /// Shows the in-progress state first, then subscribes, then starts the check, so the
        /// callback cannot fire before the handler is attached. The handler is detached first,
        /// so repeated checks on the same manager leave one subscription.
        /// </summary>
        public void CheckNewerVersionAsync()
        {
            SetModelProgress(true);
            softUpdateManager.Callback -= NewerVersionAvailableCallback;
            softUpdateManager.Callback += NewerVersionAvailableCallback;
            softUpdateManager.IsSoftwareVersionAvailable(true);
        }

        //This method is called with every little switch changing, cannot delay the status checking as 
        //a toggle control wont hold user interaction
        private void SoftwareUpdateChanged()
        {
            // Convert.ToInt32 stores true as 1 and false as 0, and Save writes the setting at
            // once. AppRunner.SoftwareUpdate is left unchanged.
            Settings.Default.SoftwareUpdateEnabled = System.Convert.ToInt32(_viewModel.CurrentStatus);
            Settings.Default.Save();
        }

        //This is a Model for the modal, so pass data and set, it will update if shown
        public void SetModelProgress(bool starting,
            SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus =
                SoftwareUpdateManagerResponse.CheckStatus.InProgress,
            string downloadUrl = null)
        {
            // A null or empty downloadUrl becomes an empty string, so the view never receives
            // null.
            var url = "";
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                url = downloadUrl;
            }

            _viewModel.NewVersionDownloadURL.Value = url;
            // With the default status of InProgress, SetModelProgress(true) shows the running
            // state and the in-progress message.
            _viewModel.CheckUpdateRunning.Value = starting;
            _viewModel.StatusInfoMessage.Value = PossibleStatus[VersionCheckStatus].ToString();
            _viewModel.StatusInfoMessageIcon.Value = StatusIcon[VersionCheckStatus].ToString();
        }

        private void NewerVersionAvailableCallback(bool newVersionAvailable, SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus, string downloadUrl)
        {
            // The result isn't applied inline; it is posted through AppRunner.BeginInvoke. The
            // status alone chooses the message and icon.
            AppRunner.BeginInvoke(() => SetModelProgress(false, VersionCheckStatus, downloadUrl));
        }

        private void CustomerExperienceImprovementProgramChanged()
        {
            // Copies the checkbox value on the view model into the application-wide telemetry
            // switch.
            AppRunner.TelemetryEnabled = _viewModel.CustomerExperienceImprovementProgram.Value;
        }

        private void ShowCustomerExperienceImprovementProgramPopup()
        {
            // Shows a message modal built from two localized strings; its result isn't read.
            MessageModalHandler.ShowMessage(new Models.MessageDisplaySettings.Settings.MessageDisplaySettings(
                Strings.GetString((Strings.StringIndex) 169),
                Strings.GetString((Strings.StringIndex) 168)));
        }
    }
}
