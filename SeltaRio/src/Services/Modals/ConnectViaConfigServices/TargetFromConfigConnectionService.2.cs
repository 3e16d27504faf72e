/*
 * Shows a loading modal while targets from a pre-configured connection set are connected one after
 * another, and supplies their credentials. Status updates for the current target open the modal on
 * IN_PROGRESS and hide and reset it on FAILED or SUCCESS. Only SUCCESS or a user cancel moves on
 * through NextConnection. NextConnection registers this service as the current credentials
 * provider before asking the configuration for the next connection, so GetCredentials answers from
 * the same PreConfigConnection.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using System;

namespace SeltaRio.Services.Modals.ConnectViaConfigServices
{
    public class TargetFromConfigConnectionService : ConnectionServiceBase<TargetFromConfigConnectionController, GenericLoadingViewModel>, ICredentialsProvider
    {
        private PreConfigConnection _configConnection;
        private CredentialsHelper CredentialsInstsance => CredentialsHelper.Instance;

        public TargetFromConfigConnectionService(TargetFromConfigConnectionController controller, PreConfigConnection preConfig = null) : base(controller)
        {
            // Without a supplied configuration an empty PreConfigConnection is created, so the
            // retry, credentials and next-connection calls always have an object to call.
            if (preConfig != null)
            {
                _configConnection = preConfig;
            }
            else
            {
                _configConnection = new PreConfigConnection();
            }
        }

        public GenericLoadingViewModel GetViewModel()
        {
            GenericLoadingViewModel viewModel = new GenericLoadingViewModel()
            {
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
            };

            Action<object> cancelAction = delegate (object x)
            {
                Cancel();
            };

            viewModel.CancelButtonAction = new RelayCommand(cancelAction);

            // Stored for the status updaters and ResetModal, which all dereference _viewModel, so
            // this must run before any status update.
            _viewModel = viewModel;
            return viewModel;
        }

        private void Cancel()
        {
            // Cancelling abandons only the current target; the sequence then carries on with the
            // next connection instead of stopping.
            _targetManager.CancelTargetConnection(_target);
            _controller.HideModal();
            NextConnection();
        }

        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            if (target == null)
            {
                return;
            }

            // Remembered so that Cancel knows which connection to cancel.
            _target = target;

            if (connectionStatusType == ConnectionStatusType.IN_PROGRESS)
            {
                _viewModel.ConnectingText = string.Format(Strings.GetString(Strings.StringIndex.ConnectingToMessage), target.Name);
                _controller.OpenModal();
            }
            else if (connectionStatusType == ConnectionStatusType.FAILED)
            {
                // A failure hides and resets the modal but does not advance; moving on is left to
                // RetryConnection, which defers to the configuration, or to other callers.
                _controller.HideModal();
                ResetModal();
            }
            else if (connectionStatusType == ConnectionStatusType.SUCCESS)
            {
                // Success resets the modal before advancing, so the next target starts with zero
                // progress and an empty status.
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

        public override void RetryConnection()
        {
            _configConnection.RetryConnection();
        }



        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName)
        {
            // The arguments are ignored; credentials always come from the configuration driving
            // the current connection.
            return _configConnection.GetConnectionCredentials();
        }

        public void NextConnection()
        {
            // Registers this service before DoNextConnection starts the next target, so credential
            // requests for it are answered by GetCredentials here.
            CredentialsInstsance.SetCurrentConnection(this, false);
            _configConnection.DoNextConnection();
        }


    }
}
