/*
 * Runs the software update modal. The constructor builds an update manager from MetaFileHelper
 * settings and two feature toggles, creates the view model with both buttons wired, and creates a
 * cancellation token source. Start runs the orchestrated upgrade, feeds percent progress into the
 * view model and, when the run ends, marks it finished with a success or failure message. Cancel
 * signals the token and closes the modal. Continue, after a successful upgrade, shuts the
 * application down with the upgrade exit code and the path of the downloaded executable.
 */
using SeltaRio.Controllers.Modals.SoftwareUpdate;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.SoftwareUpdateViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using System.Threading;
using DotNetPLog;

namespace SeltaRio.Services.Modals.SoftwareUpdateServices
{
    public class DownloadNewVersionService : BaseModalService<DownloadSoftwareUpdateController, DownloadNewVersionViewModel>
    { 
        private Action<object> executeContinue;
        private Action<object> executeCancel;
        private SoftwareUpdateManager _softwareUpdateManager;
        private DownloadNewVersionViewModel viewModel;
        private CancellationTokenSource tokenSource;
        private CancellationToken cancellationToken;

        public DownloadNewVersionService(DownloadSoftwareUpdateController controller)
        {
            _controller = controller;

            // Each backup option needs both a detected meta file and its own feature toggle;
            // without a meta file both are off, whatever the toggles say.
            var isBackupExeEnabled = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_EXE");
            var isBackupLogsEnabled = MetaFileHelper.MetaFileDetected && AppRunner.IsFeatureToggleEnabled("09-19-COLLECTOR_SOFT_UPDATE_BACKUP_LOGS");


            _softwareUpdateManager = new SoftwareUpdateManager(MetaFileHelper.AppUrl,
                MetaFileHelper.IsUnregisteredUser,
                MetaFileHelper.VersionNumber,
                MetaFileHelper.CollectorId,
                isBackupExeEnabled,
                isBackupLogsEnabled);

            executeContinue = new Action<object>((x) => Continue());
            executeCancel = new Action<object>((x) => Cancel());

            viewModel = new DownloadNewVersionViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.UPDATESTATUS),
                StatusInfoMessage = Strings.GetString(Strings.StringIndex.DOWNLOADINGUPDATEPROGRESSMESSAGE),
                ContinueButton = Strings.GetString(Strings.StringIndex.DOWNLOADUPDATECONTINUE),
                CancelButton = Strings.GetString(Strings.StringIndex.CANCEL),
                Progress = 0,
                Finished = false,
                Continue = new RelayCommand(executeContinue),
                Cancel = new RelayCommand(executeCancel)
            };


            // The token is taken once here. Start passes it to the upgrade, and Cancel signals it
            // through tokenSource.
            tokenSource = new CancellationTokenSource();
            cancellationToken = tokenSource.Token;

        }


        private void Cancel()
        {
            // If Start's last continuation has already disposed the source, Cancel throws
            // ObjectDisposedException. It is swallowed so that the modal still closes.
            try { tokenSource.Cancel(); } catch (ObjectDisposedException) { }
            _controller.CloseModal();
        }

        public DownloadNewVersionViewModel GetViewModel()
        {
            return viewModel;
        }

        /// <summary>
        /// Because this is async void, the caller cannot await Start or catch its exceptions. The
        /// outcome is visible only through Finished, Succeeded and StatusInfoMessage on the view
        /// model.
        /// </summary>
        public async void Start()
        {
            // Progress<double> posts each report to the synchronization context captured when it
            // is created here, and the view model's Progress is updated there.
            var progressHandler = new Progress<double>(percent => viewModel.Progress = percent);


            // The first continuation runs however the upgrade ends, and the second then disposes
            // tokenSource. Its && chain reads t.Result only after faults and cancellation are
            // ruled out, so a failed task does not throw there.
            await _softwareUpdateManager.OrchestratedUpgradeCollectorAsync(progressHandler, cancellationToken)
                .ContinueWith((t) =>
                {
                     // A faulted or cancelled upgrade is reported as a failure; the second
                     // continuation then disposes the token source.
                     var success = !t.IsFaulted && !t.IsCanceled && t.Result;
                     var message = success ? Strings.GetString(Strings.StringIndex.DOWNLOADUPDATESUCCESSPROGRESSMESSAGE) : 
                                             Strings.GetString(Strings.StringIndex.DOWNLOADUPDATEFAILUREPROGRESSMESSAGE);

                     viewModel.Finished = true;
                     viewModel.Succeeded = success;
                     viewModel.StatusInfoMessage = message;
                }).ContinueWith(t => { tokenSource.Dispose(); });

        }


        private void Continue()
        {
            // If Succeeded is not set, Continue only closes the modal.
            if (viewModel.Succeeded)
            {
                var newExecutablePath = _softwareUpdateManager.GetDownloadedExecutable();
                // Shutdown is requested before CloseModal and is given the path that
                // GetDownloadedExecutable returns.
                AppRunner.ShutdownApplication(ExitCodes.UPGRADE_COLLECTOR_VERSION, newExecutablePath);
                _controller.CloseModal();
            }
            else
            {
                _controller.CloseModal();
            }

        }
    }
}
