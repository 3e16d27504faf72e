/*
 * Connects targets described by a PreConfigConnection one after another, showing a loading dialog
 * for the target being connected. NextConnection makes this service the current credentials
 * provider and asks the config object for its next connection, so GetCredentials later returns
 * credentials from the config. Status updates open the dialog while a target is in progress and
 * hide and reset it on failure. On success they hide and reset it and move to the next connection,
 * and cancel also moves on.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Properties;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Linq;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;

using SeltaRio.Models.ViewModels.Modals;
namespace SeltaRio.Services.Modals.ConnectViaConfigServices
{
    public class TargetFromConfigConnectionService : ConnectionServiceBase<TargetFromConfigConnectionController, GenericLoadingViewModel>, ICredentialsProvider
    {
        /// <summary>
        /// Never null after construction, because a missing preConfig is replaced by a new
        /// PreConfigConnection.
        /// </summary>
        PreConfigConnection _configConnection;

        /// <summary>
        /// Gets CredentialsHelper Instance
        /// </summary>
        CredentialsHelper CredentialsInstsance
        {
            get { return CredentialsHelper.Instance; }
        }

        /// <summary>
        /// Constructor that takes in an instance of <see cref="TargetFromConfigConnectionController"/> and the <see cref="PreConfigConnection"/>
        /// </summary>
        /// <param name="controller">instance of <see cref="TargetFromConfigConnectionController"/></param>
        /// <param name="preConfig">instance of <see cref="PreConfigConnection"/></param>
        public TargetFromConfigConnectionService(TargetFromConfigConnectionController controller, PreConfigConnection preConfig = null) : base(controller)
        {
            if (preConfig != null)
            {
                this._configConnection = preConfig;
                return;
            }

            this._configConnection = new PreConfigConnection();
        }

        /// <summary>
        /// Gets the ViewModel
        /// </summary>
        /// <returns>instance of <see cref="GenericLoadingViewModel"/></returns>
        public GenericLoadingViewModel GetViewModel()
        {
            Action<object> method = x => Cancel();
            GenericLoadingViewModel viewModel = new GenericLoadingViewModel
            {
                CancelButtonText = Resources.General_Buttons_Cancel,
                CancelButtonAction = new RelayCommand(method)
            };

            this._viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Method to cancel connection
        /// </summary>
        private void Cancel()
        {
            // Cancels, hides the dialog and then advances, so one cancelled target does not stop
            // the rest of the configured run.
            _targetManager.CancelTargetConnection(_target);
            _controller.HideModal();
            NextConnection();
        }

        /// <summary>
        /// Method that updates the viewModel with the connection status
        /// </summary>
        /// <param name="target">target</param>
        /// <param name="connectionStatusType">connectionStatusType</param>
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            // Status for a null target is ignored, leaving _target and the dialog as they were.
            if (target == null)
            {
                return;
            }

            // Recorded so that Cancel acts on the target that last reported a status.
            this._target = target;
            if (connectionStatusType == ConnectionStatusType.IN_PROGRESS)
            {
                // For example, a target named srv01 produces the StandardResource_ConnectingTo
                // text with srv01 filled in.
                _viewModel.ConnectingText = string.Format(Resources.StandardResource_ConnectingTo, target.Name);
                _controller.OpenModal();
            }
            else if (connectionStatusType == ConnectionStatusType.FAILED)
            {
                // A failure hides and resets the dialog but does not call NextConnection.
                _controller.HideModal();
                ResetModal();
            }
            else if (connectionStatusType == ConnectionStatusType.SUCCESS)
            {
                _controller.HideModal();
                ResetModal();
                // Only success advances to the next configured connection from here.
                NextConnection();
            }
        }

        /// <summary>
        /// Method to reset the generic modal
        /// </summary>
        public void ResetModal()
        {
            // Clears progress and status so the next target starts from an empty dialog.
            _viewModel.Progress = 0;
            _viewModel.Status = "";
        }

        /// <summary>
        /// Method to retry connection.
        /// </summary>
        public override void RetryConnection()
        {
            // Retrying is handed entirely to the config object.
            _configConnection.RetryConnection();
        }

        /// <summary>
        /// Method that gets the <see cref="CredentialsResponseModel"/> from config file
        /// </summary>
        public CredentialsResponseModel GetCredentials(string userName, bool passwordIsCached, string targetDisplayName, bool showSslWarning = false)
        {
            // All arguments are ignored; the config object supplies the credentials for the
            // current connection.
            return this._configConnection.GetConnectionCredentials();
        }

        /// <summary>
        /// Method that gets the put the connection in a handler class
        /// </summary>
        public void NextConnection()
        {
            // Registered before DoNextConnection so that the next target's credential request
            // reaches GetCredentials on this service.
            CredentialsInstsance.SetCurrentConnection(this, false);
            this._configConnection.DoNextConnection();
        }
    }
}
