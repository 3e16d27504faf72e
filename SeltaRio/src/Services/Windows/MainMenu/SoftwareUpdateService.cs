/*
 * Backs the software update screen. The constructor fills static message and icon tables keyed by
 * check status, seeds the view model from the Initial entry, wires the toggle and check commands
 * and builds a SoftwareUpdateManager from meta-file data. A check first shows InProgress, then
 * subscribes NewerVersionAvailableCallback on the manager and starts the query. The callback
 * queues SetModelProgress through AppRunner.BeginInvoke to show the resulting status text, icon
 * and download URL. The toggle command saves the model's CurrentStatus to application settings.
 */
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Services.Modals.Base;
using
SeltaRio.Models.Commands;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Properties;
using DotNetPLog;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System;

namespace SeltaRio.Services.Windows.MainMenu
{

    public class SoftwareUpdateService : BaseModalService
    {
        private SoftwareUpdateViewModel viewModel;
        private System.Action<object> SoftwareUpdateToggled;
        private System.Action<object> CheckNewerVersionCommand;

        /// <summary>
        /// These tables are static, so each construction rebuilds both and every instance reads the
        /// most recently built strings. SetModelProgress looks statuses up here, and a status
        /// missing from a table throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string> PossibleStatus;
        public static Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string> StatusIcon;

        SoftwareUpdateManager softUpdateManager;

        public SoftwareUpdateService()
        {
            viewModel = new SoftwareUpdateViewModel();
            SoftwareUpdateToggled = new System.Action<object>(x => SoftwareUpdateChanged());
            CheckNewerVersionCommand = new System.Action<object>(x => CheckNewerVersionAsync());

            bool isPersonal = MetaFileHelper.IsUnregisteredUser;
            // For unregistered users the LatestVersion entry uses the PE text resource, and for
            // everyone else the regular latest-version text. Either one is formatted with the
            // current version number when the table is built.
            var newVersionMessage = isPersonal ? Strings.GetString(Strings.StringIndex.softwareUpdateMessageNewerVersionAvailablePE) : Strings.GetString(Strings.StringIndex.softwareUpdateMessageLatestVersion);

            PossibleStatus = new Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string>
            {
                {SoftwareUpdateManagerResponse.CheckStatus.Initial, Strings.GetString(Strings.StringIndex.softwareUpdateHint) },
                {SoftwareUpdateManagerResponse.CheckStatus.InProgress, Strings.GetString(Strings.StringIndex.softwareUpdateHintSearching) },
                {SoftwareUpdateManagerResponse.CheckStatus.NewVersion, Strings.GetString(Strings.StringIndex.softwareUpdateMessageNewerVersionAvailable) },
                {SoftwareUpdateManagerResponse.CheckStatus.LatestVersion, string.Format(newVersionMessage, MetaFileHelper.VersionNumber)},
                {SoftwareUpdateManagerResponse.CheckStatus.Failed, Strings.GetString(Strings.StringIndex.softwareUpdateMessageNewVersionCheckFailed) }
            };

            StatusIcon = new Dictionary<SoftwareUpdateManagerResponse.CheckStatus, string>
            {
                {SoftwareUpdateManagerResponse.CheckStatus.Initial, "" },
                {SoftwareUpdateManagerResponse.CheckStatus.InProgress, "" },
                {SoftwareUpdateManagerResponse.CheckStatus.NewVersion, "/SeltaRio;component/Resources/softwareupdate_newversion.png" },
                {SoftwareUpdateManagerResponse.CheckStatus.LatestVersion, "/SeltaRio;component/Resources/softwareupdate_latestversion.png"},
                {SoftwareUpdateManagerResponse.CheckStatus.Failed, "/SeltaRio;component/Resources/softwareupdate_failed.png" }
            };

            var initialStatus = SoftwareUpdateManagerResponse.CheckStatus.Initial;

            viewModel.Title = Strings.GetString(Strings.StringIndex.softwareUpdateTitle);
            viewModel.Intro = isPersonal ? Strings.GetString(Strings.StringIndex.softwareUpdateIntroPE) : Strings.GetString(Strings.StringIndex.softwareUpdateIntro);

            viewModel.CheckUpdate = Strings.GetString(Strings.StringIndex.softwareUpdateLabelOperation);
            viewModel.CheckUpdateTitle = Strings.GetString(Strings.StringIndex.softwareUpdateLabelOperationCheck);
            viewModel.StatusInfoMessage = PossibleStatus[initialStatus].ToString();
            viewModel.StatusInfoMessageIcon = StatusIcon[initialStatus].ToString();
            viewModel.NewVersionDownloadURL = string.Empty;
            viewModel.DownloadNow = Strings.GetString(Strings.StringIndex.softwareUpdateButtonDownload);

            viewModel.SoftwareUpdateToggle = new RelayCommand(SoftwareUpdateToggled);
            viewModel.CheckNewerVersion = new RelayCommand(CheckNewerVersionCommand);

            // Each backup flag needs a detected meta file as well as its own feature toggle, so
            // without a meta file the manager receives false for both.
            bool backupNewExe = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_EXE");
            bool backupLogFolder = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_LOGS");

            softUpdateManager = new SoftwareUpdateManager(MetaFileHelper.AppUrl, MetaFileHelper.IsUnregisteredUser, MetaFileHelper.VersionNumber, MetaFileHelper.CollectorId, backupNewExe, backupLogFolder);
        }

        public SoftwareUpdateViewModel GetViewModel()
        {
            return viewModel;
        }

        #region SoftwareUpdateToggle
        private void SoftwareUpdateChanged()
        {
            SoftwareUpdateViewModel currentViewModel = GetViewModel();

            // The value is converted with Convert.ToInt32 and saved on every toggle, so the choice
            // persists without a separate save step.
            Settings.Default.SoftwareUpdateEnabled = System.Convert.ToInt32(currentViewModel.CurrentStatus);
            Settings.Default.Save();
        }
        #endregion SoftwareUpdateToggle

        #region CheckNewerVersion
        public void SetModelProgress(bool starting, SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus = SoftwareUpdateManagerResponse.CheckStatus.InProgress, string downloadUrl = null)
        {
            // A null or empty URL becomes an empty string, so NewVersionDownloadURL is never set
            // to null.
            string downloadUrlNonNull = "";
            
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                downloadUrlNonNull = downloadUrl;
            }

            viewModel.NewVersionDownloadURL = downloadUrlNonNull;
            // starting is true when a check begins and false when its result arrives, so
            // CheckUpdateRunning marks an outstanding check.
            viewModel.CheckUpdateRunning = starting;
            viewModel.StatusInfoMessage = PossibleStatus[VersionCheckStatus].ToString();
            viewModel.StatusInfoMessageIcon = StatusIcon[VersionCheckStatus].ToString();
        }

        public void CheckNewerVersionAsync()
        {
            // The searching message is set before the manager is called, so it is visible while
            // the request is outstanding.
            SetModelProgress(true, SoftwareUpdateManagerResponse.CheckStatus.InProgress);

            // The callback is detached before it is attached, so repeated checks leave one
            // subscription and the handler runs once per result.
            softUpdateManager.Callback -= NewerVersionAvailableCallback;
            softUpdateManager.Callback += NewerVersionAvailableCallback;
            softUpdateManager.IsSoftwareVersionAvailable(true);
        }

        private void NewerVersionAvailableCallback(bool newVersionAvailable, SoftwareUpdateManagerResponse.CheckStatus VersionCheckStatus, string downloadUrl)
        {
            // The view model change runs inside an action queued through AppRunner.BeginInvoke,
            // not directly in the callback. It passes false so the running flag clears alongside
            // the final status.
            AppRunner.BeginInvoke((new System.Action(() =>
            {
                SetModelProgress(false, VersionCheckStatus, downloadUrl);
            })));
        }
        #endregion CheckNewerVersion
    }
}
