/*
 * Drives the dialog for connecting to a single remote server, from building its view model to
 * handing the chosen address and protocol to the target manager. GetViewModel must run first,
 * because it stores the view model that the connect, status and error methods all write to. When
 * the user connects, the public ConnectToRemote checks the SDK endpoint's certificate for
 * VSPEHERE_SOAP only. It stops on a verification error and otherwise records whether to warn, and
 * then the private overload picks a credential type and adds the remote target with its custom
 * properties. The status overrides then move the InProgress flag as the connection reports back,
 * and cancel closes the dialog.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Properties;
using SeltaRio.Helper;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using static SeltaRio.Enums.TargetCustomProperties;

using SeltaRio.SyvoVel.RemoteServerConnection.Impl;
namespace SeltaRio.Services.Modals.ConnectToRemoteServerViewModels
{
    public class RemoteServerConnectionService : ConnectionServiceBase<RemoteServerConnectionController, RemoteServerConnectionViewModel>
    {
        /// <summary>
        /// Told which protocol each connection uses; the private ConnectToRemote sets
        /// CurrentProtocol before the target is added.
        /// </summary>
        IActiveDirectoryConnectionCallback _activeDirectoryConnectionCallback;
        /// <summary>
        /// Checks the server certificate for VSPEHERE_SOAP connections; its result decides whether
        /// the connection stops or goes on with a warning.
        /// </summary>
        private readonly ISslVerificationService _sslVerificationService;

        /// <summary>
        /// https://{0}/sdk/vimService?wsdl
        /// </summary>
        private const string _sslVerificationUrl = "https://{0}/sdk/vimService?wsdl";


        /// <summary>
        /// Constructor
        /// </summary>
        public RemoteServerConnectionService(RemoteServerConnectionController controller,
            IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback, ISslVerificationService sslVerificationService, ITrace logger) : base(controller)
        {
            _activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
            _sslVerificationService = sslVerificationService;
        }

        /// <summary>
        /// Builds the dialog with three protocol choices and wires its commands to this service.
        /// The guest VM performance option is attached only to VSPEHERE_SOAP, and only in
        /// SyvoVel mode outside inventory mode, so every other case leaves
        /// TargetProtocolOption null.
        /// </summary>
        public RemoteServerConnectionViewModel GetViewModel()
        {
            ProtocolViewOptionExtensionModel viewOption = null;
            // the data collection policies should be the last resort when the option processing is skipped. So explicitly making it null
            if (AppRunner.Settings.IsSyvoVel && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode)
            {
                viewOption = new ProtocolViewOptionExtensionModel()
                {
                    OptionChecked = true,
                    OptionDescription = Resources.RemoteServerConnection_CollectGuestVmPerformanceData_SyvoVel
                };
            }
            RemoteServerConnectionViewModel viewModel = new RemoteServerConnectionViewModel
            {
                Title = Resources.RemoteServerConnection_Window_Title,
                ProtocolSelectionLabel = Resources.RemoteServerConnection_ProtocolSelectionLabel,
                Protocols = new System.Collections.ObjectModel.ObservableCollection<SeltaRio.SyvoVel.RemoteServerConnection.IProtocolViewModel>()
                {
                    new ProtocolViewModel() {
                        // VSPEHERE_WS starts selected, which is why the address label below is
                        // first taken from it.
                        TargetProtocol = TargetProtocol.VSPEHERE_WS,
                        RadioButtonLabel = Resources.RemoteServerConnection_ProtocolSelectionLabel_WS,
                        AddressTextBoxLabel = Resources.RemoteServerConnection_AddressBox_Label_ESX,
                        TabIndex = 0,
                        IsSelected = true
                    },
                    new ProtocolViewModel() {
                        TargetProtocol = TargetProtocol.VSPEHERE_SOAP,
                        RadioButtonLabel = Resources.RemoteServerConnection_ProtocolSelectionLabel_SOAP,
                        AddressTextBoxLabel = Resources.RemoteServerConnection_AddressBox_Label_vSphere,
                        TabIndex = 1,
                        TargetProtocolOption= viewOption
                    },
                    new ProtocolViewModel() {
                        TargetProtocol = TargetProtocol.WINDOWS,
                        RadioButtonLabel = Resources.RemoteServerConnection_ProtocolSelectionLabel_WMI,
                        AddressTextBoxLabel = Resources.RemoteServerConnection_AddressBox_Label_Windows,
                        TabIndex = 2
                    }
                },
                NoteText = Resources.RemoteServerConnection_NoteText,
                CancelButtonText = Resources.General_Buttons_Cancel,
                ConnectButtonText = Resources.RemoteServerConnection_Button_Connect,
                SyvoVelMode = AppRunner.Settings.IsSyvoVel
            };

            // The label must be set once here because SelectProtocol only runs when the user
            // changes the choice.
            viewModel.Address.Label = viewModel.Protocols.FirstOrDefault(x => x.IsSelected)?.AddressTextBoxLabel;
            Action<ProtocolViewModel> action = new Action<ProtocolViewModel>(protocol => { viewModel.Address.Label = protocol.AddressTextBoxLabel; });
            viewModel.SelectProtocol = new RelayCommand<ProtocolViewModel>(action);

            // Connect stays disabled while the address is null or empty; nothing else about the
            // address is checked before connecting.
            Predicate<object> pred = x => !string.IsNullOrEmpty(viewModel.Address.Value);
            Action<object> method = x => ConnectToRemote(viewModel);
            viewModel.ConnectToServer = new RelayCommand(pred, method);

            Action<object> cancel = x => CancelAddRemote();
            viewModel.Cancel = new RelayCommand(cancel);

            // Stored for the status and error overrides, which use _viewModel directly, so
            // GetViewModel has to run before any of them.
            this._viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Method to Connect to remote server.
        /// </summary>
        /// <param name="remoteServerConnectionViewModel">viewModel of <see cref="RemoteServerConnectionViewModel"/></param>
        /// <returns>Task</returns>
        public async Task ConnectToRemote(RemoteServerConnectionViewModel remoteServerConnectionViewModel)
        {
            // grabGuestVmPerformance is always true in inventory mode; otherwise it follows the
            // selected protocol's option and falls back to false when there is none. For example,
            // SyvoVel outside inventory mode with VSPEHERE_SOAP and the option left checked
            // gives true, while VSPEHERE_WS, which has no option, gives false.
            var showSslWarning = false;
            // if collector run output is Syvovel, Use the ViewOption State : false -> Colletor data collection policy, true -> SyvoVel data collection policy.
            var grabGuestVmPerformance = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode ? true : remoteServerConnectionViewModel.SelectedProtocol.TargetProtocolOption?.OptionChecked ?? false;
            // only vSphere SOAP requires SSL verification
            if (remoteServerConnectionViewModel.SelectedProtocol.TargetProtocol == TargetProtocol.VSPEHERE_SOAP)
            {
                using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
                {
                    // Raised before the awaited check so the dialog shows work in progress during
                    // verification.
                    _viewModel.InProgress = true;
                    // Always Https here, so PerformSslVerification does not return null on this
                    // path.
                    SslVerificationState results;
                    try
                    {
                        var result = await PerformSslVerification(CommunicationProtocol.Https, remoteServerConnectionViewModel.Address.Value, cancellationTokenSource.Token);
                        results = result.GetSslVerificationState();
                    }
                    catch (Exception)
                    {
                        results = SslVerificationState.Error;
                    }
                    // An Error state ends the attempt: the message is shown, InProgress is cleared
                    // and no target is added.
                    if (results == SslVerificationState.Error)
                    {
                        // If an exception occurs, verification will fail. Catch this and alert the failure before attempting to connect
                        SeltaRio.Utility.Handler.MessageModalHandler.ShowError(new SeltaRio.Models.MessageDisplaySettings.Settings.ErrorDisplaySettings("Error",
                            $"Failed to connect to the EvteTo vSphere SDK at '{remoteServerConnectionViewModel.Address.Value}'."));
                        _viewModel.InProgress = false;
                        return;
                    }
                    // Any state other than Error or Invalid connects without a warning.
                    showSslWarning = results == SslVerificationState.Invalid;
                }
                // The warning flag is published through the static TargetManager field before the
                // target is added, and only for VSPEHERE_SOAP.
                TargetManager.showSslWarning = showSslWarning;
            }
            // Reached for every protocol unless verification returned Error.
            ConnectToRemote(remoteServerConnectionViewModel.Address.Value, remoteServerConnectionViewModel.SelectedProtocol.TargetProtocol,grabGuestVmPerformance);
        }

        /// <summary>
        /// Method to Verify SSL
        /// </summary>
        /// <param name="communicationProtocol">Communication Protocol</param>
        /// <param name="serverAddress">Server Address</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>SslVerificationResult</returns>
        private async Task<SslVerificationResult> PerformSslVerification(CommunicationProtocol communicationProtocol, string serverAddress, System.Threading.CancellationToken cancellationToken)
        {
            // Only Https is verified; any other protocol returns null without touching the view
            // model.
            if (communicationProtocol == CommunicationProtocol.Https)
            {
                _viewModel.Status = "Verifying SSL Certificate...";
                _viewModel.Progress = 50;
                // The server address is placed into the SDK endpoint format string; an address
                // that does not form a valid URI makes the Uri constructor throw.
                var sslVerificationTargetUrl = new Uri(string.Format(_sslVerificationUrl, serverAddress));
                // Progress is set to 50 before and 100 after this awaited check.
                SslVerificationResult result = await _sslVerificationService.Verify(sslVerificationTargetUrl, cancellationToken);
                _viewModel.Progress = 100;
                _viewModel.Status = "SSL Certificate Verification Complete.";
                _viewModel.InProgress = true;
                return result;
            }
            return null;
        }

        private void ConnectToRemote(string address, TargetProtocol targetProtocol, bool grabGuestVMPerformance = false)
        {
            // WINDOWS uses CredentialTypes.Remote, and both VSPEHERE protocols use
            // CredentialTypes.EvteToAPI.
            CredentialsHelper.Instance.SetCurrentConnection(targetProtocol == TargetProtocol.WINDOWS ? CredentialTypes.Remote : CredentialTypes.EvteToAPI, false);
            // Cleared so that a cancel before the new target reports its status does not cancel a
            // previous target.
            _target = null;
            _activeDirectoryConnectionCallback.CurrentProtocol = targetProtocol;
            Dictionary<string, string> customProperties = null;
            var isInventoryMode = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
            // The values are bool.ToString() output, so both properties hold "True" or "False".
            customProperties = new Dictionary<string, string>(){
                    { GuestVMPerfProperty, grabGuestVMPerformance.ToString() },
                    { InventoryModeProperty, isInventoryMode.ToString()}
                };
            // The target is added with no RemoteTargetOptions and with both custom properties.
            _targetManager.AddRemoteTarget(address, targetProtocol, options: RemoteTargetOptions.None, customProperties);
        }

        /// <summary>
        /// Updates the status of the connection
        /// </summary>
        /// <param name="target">target</param>
        /// <param name="connectionStatusType">connectionStatusType</param>
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            // A null target always clears InProgress.
            if (target == null)
            {
                _viewModel.InProgress = false;
            }
            else
            {
                // InProgress is true for IN_PROGRESS and false for every other status, such as
                // CANCELLED, SUCCESS or FAILED.
                _viewModel.InProgress = connectionStatusType == ConnectionStatusType.IN_PROGRESS;
            }

            // The local flag is set before the base update runs.
            base.UpdateConnectionStatus(target, connectionStatusType);
        }

        /// <summary>
        /// Updates the status of the connection
        /// </summary>
        /// <param name="targetDisplayName">targetDisplayName</param>
        /// <param name="connectionStatusType">connectionStatusType</param>
        public override void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            // Only a cancel clears the flag and blanks the status text; other statuses pass
            // straight to the base.
            if (connectionStatusType == ConnectionStatusType.CANCELLED)
            {
                _viewModel.InProgress = false;
                _viewModel.Status = "";
            }

            base.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        /// <summary>
        /// Updates the status of the connection
        /// </summary>
        /// <param name="target">target</param>
        /// <param name="displayStatus">displayStatus</param>
        /// <param name="progressPercent">progressPercent</param>
        public override void UpdateConnectionStatus(Target target, string displayStatus, int progressPercent)
        {
            // A null target clears InProgress; with a target the flag is left unchanged.
            if (target == null)
            {
                _viewModel.InProgress = false;
            }

            base.UpdateConnectionStatus(target, displayStatus, progressPercent);
        }

        public override void SetConnectionError(Target target, string title, string body)
        {
            // Cleared before the base reports the error.
            _viewModel.InProgress = false;
            base.SetConnectionError(target, title, body);
        }

        /// <summary>
        /// Method to Cancel add remote server.
        /// </summary>
        private void CancelAddRemote()
        {
            // _target stays null until a target is recorded, so closing before then cancels
            // nothing and just closes.
            if(_target != null)
            {
                _targetManager.CancelTargetConnection(this._target);
            }

            // The dialog closes whether or not a connection was cancelled.
            this._controller.CloseModal();
        }
    }
}
