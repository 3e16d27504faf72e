/*
 * Builds the remote-server connection modal and turns what the user enters into a remote target
 * request. GetViewModel must run first: it creates the view model with WMI, vCenter and SSH
 * choices, stores it in _viewModel and wires the commands that call ConnectToRemote and
 * CancelAddRemote. ConnectToRemote picks the credential type, tells the Active Directory callback
 * which protocol is in use and hands the address, with guest-performance and inventory-mode
 * properties, to the target manager. The status and error overrides set or clear the view model's
 * InProgress flag before passing each report on to the base service.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using DotNetPLog;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels;
using SeltaRio.Models.Commands;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Enums;
using SeltaRio.Helper;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Modals.ConnectToRemoteServerViewModels
{
    /// <summary>
    /// Class which carries connect to remote server modal service layer orchestration operations
    /// </summary>
    public class RemoteServerConnectionService : ConnectionServiceBase<RemoteServerConnectionController, RemoteServerConnectionViewModel>
    {
        /// <summary>
        /// Receives the protocol of each attempt; ConnectToRemote sets it before the target is
        /// added.
        /// </summary>
        private IActiveDirectoryConnectionCallback _activeDirectoryConnectionCallback;

        public RemoteServerConnectionService(RemoteServerConnectionController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback) : base(controller)
        {
            _activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        public RemoteServerConnectionViewModel GetViewModel()
        {
            // Left null unless the condition below holds, so the vCenter entry carries no option
            // in other modes and its OptionChecked test in ConnectToRemote reads as false.
            ProtocolViewOptionExtensionModel syvoVelOption = null;
            // The vCenter guest-performance option exists only in SyvoVel collections outside
            // inventory mode, and is checked by default.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode)
            {
                syvoVelOption = new ProtocolViewOptionExtensionModel()
                {
                    OptionChecked = true,
                    OptionDescription = Strings.GetString(Strings.StringIndex.connect_to_remote_server_vcenter_guest_perf)
                };
            }
            RemoteServerConnectionViewModel viewModel = new RemoteServerConnectionViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.connect_to_remote_server_title),
                ProtocolSelectionLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_select_protocol),
                Protocols = new ObservableCollection<ProtocolViewModel>()
                {
                    new ProtocolViewModel()
                    {
                        // WMI is the only entry marked selected, so the modal opens on the Windows
                        // choice and its address label.
                        TargetProtocol = TargetProtocol.WMI,
                        RadioButtonLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_windows),
                        AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_address),
                        TabIndex = 0,
                        IsSelected = true,
                    },
                    new ProtocolViewModel()
                    {
                        TargetProtocol = TargetProtocol.VCENTER,
                        RadioButtonLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_vcenter),
                        AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_vcenter_address),
                        TabIndex = 1,
                        TargetProtocolOption = syvoVelOption
                    },
                    new ProtocolViewModel()
                    {
                        TargetProtocol = TargetProtocol.SSH,
                        RadioButtonLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_linux),
                        AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.connect_to_remote_server_linux_address),
                        TabIndex = 2
                    }
                },
                NoteText = Strings.GetString(Strings.StringIndex.connect_to_remote_server_note),
                CancelButtonText = Strings.GetString(Strings.StringIndex.button_cancel),
                ConnectButtonText = Strings.GetString(Strings.StringIndex.connect_to_remote_server_connect),
                SyvoVelMode = AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel
            };
            // Seeds the address label from the preselected protocol; if no entry were selected,
            // the ?. gives a null label instead of throwing.
            viewModel.Address.Label = viewModel.Protocols.FirstOrDefault(x => x.IsSelected)?.AddressTextBoxLabel;

            // Only the label follows the clicked protocol; the protocol used at connect time is
            // read from SelectedProtocol.
            viewModel.SelectProtocol = new RelayCommand<ProtocolViewModel>((protocol) =>
            {
                viewModel.Address.Label = protocol.AddressTextBoxLabel;
            });
            // Connect is enabled only while the address has text; executing it passes this same
            // view model to ConnectToRemote.
            viewModel.ConnectToServer = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.Address.Value), (x) => { ConnectToRemote(viewModel); });
            viewModel.Cancel = new RelayCommand((x) => { CancelAddRemote(); });
            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Example: in inventory mode the flag is true for every protocol; otherwise it is true
        /// only when the selected protocol carries a checked option, which here means vCenter in a
        /// SyvoVel collection. A null option gives null, which does not equal true.
        /// </summary>
        public void ConnectToRemote(RemoteServerConnectionViewModel remoteServerConnectionViewModel)
        {
            var grabGuestVMPerformance = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode ||
                    remoteServerConnectionViewModel.SelectedProtocol.TargetProtocolOption?.OptionChecked == true;

            ConnectToRemote(
                remoteServerConnectionViewModel.Address.Value,
                remoteServerConnectionViewModel.SelectedProtocol.TargetProtocol,
                grabGuestVMPerformance
            );
        }

        private void ConnectToRemote(string address, TargetProtocol targetProtocol, bool grabGuestVMPerformance = false)
        {
            // SSH uses Linux credentials; every other protocol, WMI and vCenter alike, uses
            // Windows credentials.
            CredentialsHelper.Instance.SetCurrentConnection((targetProtocol == TargetProtocol.SSH) ? CredentialTypes.LINUX : CredentialTypes.WINDOWS, false);
            // Cleared so CancelAddRemote skips cancelling until _target is set again.
            _target = null;
            _activeDirectoryConnectionCallback.CurrentProtocol = targetProtocol;

            Dictionary<string, string> customProperties;
            var isInventoryMode = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
            // Both values are stored as bool.ToString text, so they read "True" or "False".
            customProperties = new Dictionary<string, string>
            {
                { TargetCustomProperties.GuestVMPerfProperty, grabGuestVMPerformance.ToString() },
                { TargetCustomProperties.InventoryModeProperty, isInventoryMode.ToString() }
            };

            _targetManager.AddRemoteTarget(address, targetProtocol, customProperties: customProperties);
        }

        /// <summary>
        /// A null target ends the progress state; for a real target any status other than CANCELLED
        /// leaves InProgress set. Reads _viewModel, so GetViewModel must have run.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            if (target == null)
            {
                _viewModel.InProgress = false;
            }
            else
            {
                _viewModel.InProgress = connectionStatusType != ConnectionStatusType.CANCELLED;
            }
            base.UpdateConnectionStatus(target, connectionStatusType);
        }

        /// <summary>
        /// Only a null target changes InProgress here; progress text for a real target leaves the
        /// flag as it was.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, string displayStatus, int progressPercent)
        {
            if (target == null)
            {
                _viewModel.InProgress = false;
            }
            base.UpdateConnectionStatus(target, displayStatus, progressPercent);
        }

        /// <summary>
        /// Any error ends the progress state before the base service handles the message.
        /// </summary>
        public override void SetConnectionError(Target target, string title, string body)
        {
            _viewModel.InProgress = false;
            base.SetConnectionError(target, title, body);
        }

        /// <summary>
        /// Cancels the pending connection only when _target holds one; the modal closes either way.
        /// </summary>
        private void CancelAddRemote()
        {
            if (_target != null)
            {
                _targetManager.CancelTargetConnection(_target);
            }
            _controller.CloseModal();
        }
    }
}
