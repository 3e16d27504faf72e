/*
 * Shows a loading modal while targets from a pre-configured connection are connected one after
 * another. GetViewModel must run first, because status updates write to the view model it creates.
 * After each successful connection the modal is hidden and reset, and the pre-configured
 * connection is asked for the next target. The close button cancels the current target and shuts
 * the application down.
 */
using DotNetPLog;
using SeltaRio.Helper;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using System;

using SeltaRio.Models.ViewModels.Modals;
namespace SeltaRio.Services.Windows
{
    public class AutomateService : ConnectionServiceBase<AutomateController, GenericLoadingViewModel>, ICredentialsProvider
    {
        private PreConfigConnection _configConnection;
        private CredentialsHelper CredentialsInstsance => Utility.Enums.SingeltonBase<CredentialsHelper>.Instance;
        public AutomateService(AutomateController controller) : base(controller)
        {
            _configConnection = new PreConfigConnection();
            _targetManager.ToggleConfigFile(false);
        }

        public GenericLoadingViewModel GetViewModel()
        {
            _viewModel = new GenericLoadingViewModel()
            {
                CancelButtonText = DotNetPLog.Strings.GetString(Strings.StringIndex.stringEnumClose),
                CancelButtonAction = new Models.Commands.RelayCommand(_ => Cancel()),
            };
            return _viewModel;
        }

        public void Cancel()
        {
            _targetManager.CancelTargetConnection(this._target);
            _controller.CloseModal();
            // Closing exits the whole application with the app-closed code, not just the modal.
            AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED, null);
        }

        /// <summary>
        /// A null target is ignored. Statuses other than in progress and success only record the
        /// target, which Cancel later uses.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, Utility.Enums.ConnectionStatusType connectionStatusType)
        {
            if (target is null)
                return;

            this._target = target;
            if (connectionStatusType == ConnectionStatusType.IN_PROGRESS)
            {
                _viewModel.ConnectingText = string.Format(DotNetPLog.Strings.GetString(Strings.StringIndex.stringEnumUploaderConnectingTarget), target.Name);
                _controller.OpenModal();
            }
            else if (connectionStatusType == ConnectionStatusType.SUCCESS)
            {
                _controller.HideModal();
                ResetModal();
                NextConnection();
            }
        }
        public void ResetModal()
        {
            _viewModel.Progress = 0;
            _viewModel.Status = "";
        }

        /// <summary>
        /// All arguments are ignored; the credentials always come from the pre-configured
        /// connection.
        /// </summary>
        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            return _configConnection.GetConnectionCredentials();
        }

        public void NextConnection()
        {
            // Registers this service as the current connection on the shared credentials helper
            // before moving on to the next target.
            CredentialsInstsance.SetCurrentConnection(this, false);
            _configConnection.DoNextConnection();
        }
    }
}
