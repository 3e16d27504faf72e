/*
 * Serves as the abstract base for server-discovery wizard steps: it opens the connection modals
 * (local system, remote server, Active Directory scan, connect and retry, imported server list)
 * and passes per-target connection events on to whichever modal is current. The shared state is
 * _currentConnectionType: each initializer that calls SetConnectionType replaces it, and all the
 * target callbacks forward to it, so one of those initializers must run before any callback
 * arrives. The Active Directory flow runs in order: scan configuration, search results over
 * _scanResults, auto-connect, completion, then a retry modal if any server failed. Disks reported
 * by targets go to the service either as wizard updates or as config imports, and derived classes
 * supply retry, disk reset, inventory completion and config-based connection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DotNetPLog;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controls.Base;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controllers.Modals.ConnectToLocalSystemControllers;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.ConnectViaADControllers;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Controllers.ImportServerListControllers;
using SeltaRio.Controllers.Modals.ConnectToEvteToControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services;
using SeltaRio.Services.Windows.Collectors.SyvoVel;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility;
using SeltaRio.Helper;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using SeltaRio.Utility.Handler;

namespace SeltaRio.Controllers.Collectors
{
    /// <summary>
    /// Derived classes must assign _service in their own constructors, because the callbacks here
    /// call it without a null check.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class BaseServerDiscoveryController<T, T1> : LinkedListBaseController<T, T1>, IActiveDirectoryConnectionCallback, IServerDiscoveryCallback, IConnectionProvider where T : WizardPanelControl, new() where T1 : IBaseServerDiscoveryService
    {
        /// <summary>
        /// Modal that receives every target status update; it is null until an initializer calls
        /// SetConnectionType, and calling a callback before then throws NullReferenceException.
        /// </summary>
        protected IConnectionControllerModalTemp _currentConnectionType;
        /// <summary>
        /// Passed into every disk update; both the local-system and Active Directory flows set it
        /// to LocalSystem, and outside code can replace it through CurrentProtocol.
        /// </summary>
        protected TargetProtocol? _currentProtocol;
        /// <summary>
        /// Latest Active Directory scan results, shared by the search results, auto-connect and
        /// retry modals; UpdateScanResults and InitializeADAutoConnectProcess replace it.
        /// </summary>
        protected ActiveDirectoryScanResults _scanResults;
        protected IEnumerable<DiskViewModel> _disks;

        #region Controllers

        /// <summary>
        /// Each modal controller is kept in a field so a later step can reach it; the Active
        /// Directory ones are set back to null once their part of the flow ends.
        /// </summary>
        protected LocalSystemConnectionController _localSystemConnectionController;
        protected RemoteServerConnectionController _remoteServerConnectionController;
        protected ADScanConfigurationController _adScanConfigurationController;
        protected ADSearchResultsController _adSearchResultsController;
        protected ADConnectionsController _adConnectionsController;
        protected ADConnectionErrorsController _adConnectionErrorsController;
        protected TargetFromConfigConnectionController _targetFromConfigConnectionController;
        protected ImportServerListController _importServerListController;
        protected AutomateController _automateController;

        #endregion Controllers

        #region Abstract Methods

        public abstract void InitializeServerForAutomateProcess();

        public abstract void RetryConnection();

        public abstract void ResetDisks();

        public abstract void InventoryModeDiscoveryComplete();

        public abstract void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig);

        #endregion Abstract Methods

        #region Properties

        public IConnectionControllerModalTemp CurrentConnectionType => _currentConnectionType;
        public TargetProtocol? CurrentProtocol { get => _currentProtocol; set => _currentProtocol = value; }
        public IEnumerable<DiskViewModel> Disks { get => _disks; set => _disks = value; }

        #endregion Properties

        /// <summary>
        /// The base constructor receives the panel only; _service stays unset until the derived
        /// constructor assigns it.
        /// </summary>
        protected BaseServerDiscoveryController(T panel) : base(panel)
        {
        }

        #region Callback Methods

        #region Target Connection Callback

        /// <summary>
        /// The target callbacks in this region do no work of their own and only forward to
        /// _currentConnectionType.
        /// </summary>
        public void ConnectionToTargetStarted(Target target)
        {
            _currentConnectionType.UpdateConnectionStatus(target, ConnectionStatusType.IN_PROGRESS);
        }

        public void ConnectionToTargetCancelled(Target target)
        {
            _currentConnectionType.UpdateConnectionStatus(target, ConnectionStatusType.CANCELLED);
        }

        /// <summary>
        /// Overload for cancellations where only the target's display name is known, not a Target
        /// object.
        /// </summary>
        public void ConnectionToTargetCancelled(string targetDisplayName)
        {
            _currentConnectionType.UpdateConnectionStatus(targetDisplayName, ConnectionStatusType.CANCELLED);
        }

        public void ConnectionToTargetComplete(Target target)
        {
            if (target.Protocol == TargetProtocolType.EvteTo)
            {
                // EvteTo targets mark the session as having a vCenter before the status update, so
                // the guest VM performance refresh below sees the flag.
                _service.SetHasVCenter();
            }

            // Success is shown first, and the guest VM performance refresh runs after it on every
            // completion, not only for EvteTo targets.
            _currentConnectionType.UpdateConnectionStatus(target, ConnectionStatusType.SUCCESS);
            _service.UpdateGuestVMsPerformance();
        }

        public void ConnectionToTargetFailed(Target target)
        {
            _currentConnectionType.UpdateConnectionStatus(target, ConnectionStatusType.FAILED);
        }

        public void SetTargetCommunicationError(Target target, string title, string body)
        {
            _currentConnectionType.SetConnectionError(target, title, body);
        }

        public void UpdateTargetConnectionProgress(Target target, string display, int progressPercent)
        {
            _currentConnectionType.UpdateConnectionStatus(target, display, progressPercent);
        }

        #endregion Target Connection Callback

        #region Discovery

        #region 1-n

        /// <summary>
        /// The whole sequence runs through AppRunner.Invoke, and a new controller is built on every
        /// call; the connection starts right after the modal opens, without waiting for user input.
        /// </summary>
        public void InitializeLocalSystemConnectionProcess()
        {
            AppRunner.Invoke(() =>
            {
                _currentProtocol = TargetProtocol.LocalSystem;

                _localSystemConnectionController = new LocalSystemConnectionController();
                SetConnectionType(_localSystemConnectionController);
                _localSystemConnectionController.OpenModal();
                _localSystemConnectionController.StartConnection();
                ConnectionHelper.Instance.SetCurrentConnection(this);
            });
        }

        /// <summary>
        /// Unlike the local flow, this does not use AppRunner.Invoke and does not start a
        /// connection; it passes this controller in as the modal's callback and registers with
        /// ConnectionHelper using the true flag.
        /// </summary>
        public void InitializeRemoteServerConnectionProcess()
        {
            _remoteServerConnectionController = new RemoteServerConnectionController(this);
            SetConnectionType(_remoteServerConnectionController);
            _remoteServerConnectionController.OpenModal();
            ConnectionHelper.Instance.SetCurrentConnection(this, true);
        }

        public void RetryRemoteConnection()
        {
            // Does nothing when the remote flow was never opened in this controller.
            if (_remoteServerConnectionController == null)
            {
                return;
            }

            _remoteServerConnectionController.Retry();
        }

        /// <summary>
        /// addedViaConfig selects the path. For example, false with no connection type set sends
        /// (ConnectionType)0 to the wizard update, while true passes only the disks and protocol to
        /// the config import.
        /// </summary>
        public void AddDisks(Target target, Disk[] disks, bool addedViaConfig)
        {
            AppRunner.Invoke(() => {
                if (!addedViaConfig)
                {
                    // The panel is cast to WizardPanelControl; the null-conditional falls back to
                    // 0 so this path still runs when no connection type has been set.
                    _service.UpdateDisks((WizardPanelControl)_panel, disks, target, _currentProtocol, (ConnectionType)(_currentConnectionType?.Type ?? 0));
                    return;
                }
                _service.UpdateDisksFromConfig(disks, _currentProtocol);
            });
        }

        /// <summary>
        /// Opens the cluster selection modal and returns the OK/Cancel choice that OpenModal writes
        /// to its out parameter.
        /// </summary>
        public MessageBoxPromptResultOkCancel DisplayEvtetoClusterDescriptorsForSelection(EvtetoClusterDescriptor[] clusters)
        {
            MessageBoxPromptResultOkCancel result = default(MessageBoxPromptResultOkCancel);
            EvteToClusterDescriptorResultsController controller = new EvteToClusterDescriptorResultsController(clusters);
            controller.OpenModal(out result);
            return result;
        }

        /// <summary>
        /// Shows the certificate options for the target's Name and returns the option the modal
        /// writes out; NONE is only the starting value.
        /// </summary>
        public EvtetoSslCertificateOption DisplayEvtetoSslCertificateOptions(Target target)
        {
            EvtetoSslCertificateOption certificateOption = EvtetoSslCertificateOption.NONE;
            EvtetoSslCertificateOptionSelectionController controller = new EvtetoSslCertificateOptionSelectionController(target.Name);
            controller.OpenModal(out certificateOption);
            return certificateOption;
        }

        #endregion 1-n

        #region Active Directory

        /// <summary>
        /// The scan configuration modal is not made the connection type, so target callbacks keep
        /// going to whichever modal was set before.
        /// </summary>
        public void InitializeADScanConfiguration()
        {
            _adScanConfigurationController = new ADScanConfigurationController();
            _adScanConfigurationController.OpenModal();
        }

        /// <summary>
        /// Drops the scan configuration reference and opens search results over _scanResults, which
        /// UpdateScanResults or an earlier auto-connect must have stored first.
        /// </summary>
        public void DisplayAdScanResults()
        {
            AppRunner.Invoke(() =>
            {
                if (_adScanConfigurationController != null)
                {
                    _adScanConfigurationController = null;
                }

                _adSearchResultsController = new ADSearchResultsController(this, _scanResults);
                _adSearchResultsController.OpenModal();
            });
        }

        /// <summary>
        /// The connections controller is built only when none exists; CompleteADAutoConnectProcess
        /// sets it back to null, so each run after a completion gets a fresh one.
        /// </summary>
        public void InitializeADAutoConnectProcess(ActiveDirectoryScanResults scanResults)
        {
            AppRunner.Invoke(() =>
            {
                _currentProtocol = TargetProtocol.LocalSystem;

                if (_adSearchResultsController != null)
                {
                    _adSearchResultsController = null;
                }

                _scanResults = scanResults;

                if (_adConnectionsController == null)
                {
                    _adConnectionsController = new ADConnectionsController(this, scanResults);
                }

                SetConnectionType(_adConnectionsController);
                _adConnectionsController.OpenModal();
                ConnectionHelper.Instance.SetCurrentConnection(this);
                // Credentials are reset and then switched to the Windows modal, and the modal is
                // opened and registered, all before the service begins connecting to the scanned
                // servers.
                CredentialsHelper.Instance.ResetConnection();
                CredentialsHelper.Instance.SetCurrentConnection(CredentialTypes.WindowsModal);
                _service.BeginConnectingToServers(scanResults);
            });
        }

        /// <summary>
        /// Branches on the current modal. In the connect phase it closes that modal and opens retry
        /// only if a server failed. In the retry phase it refreshes and re-enables the error list.
        /// Any other type does nothing.
        /// </summary>
        public void CompleteADAutoConnectProcess()
        {
            AppRunner.Invoke(() =>
            {
                if (_currentConnectionType.Type == ConnectionType.ACTIVE_DIRECTORY)
                {
                    if (_adConnectionsController != null)
                    {
                        _adConnectionsController.CloseModal();
                        _adConnectionsController = null;
                    }

                    // Example: of three servers, one attempted and failed makes this non-null and
                    // opens the retry modal; servers that were never attempted do not count.
                    ServerDescriptionFromActiveDirectory serverWithError = _scanResults.Servers.FirstOrDefault(x => x.WasConnectionAttempted && x.DidConnectionFail);

                    if (serverWithError != null)
                    {
                        InitializeADFailedConnectionRetryProcess();
                    }
                }
                else if (_currentConnectionType.Type == ConnectionType.ACTIVE_DIRECTORY_RETRY)
                {
                    // Relies on InitializeADFailedConnectionRetryProcess having created this
                    // controller, and shows the results last stored by UpdateScanResults.
                    _adConnectionErrorsController.RefreshScanResults(_scanResults);
                    _adConnectionErrorsController.EnableModal();
                }
            });
        }

        /// <summary>
        /// A new errors controller is built on each call and becomes the connection type, which
        /// routes later completions into the retry branch above.
        /// </summary>
        public void InitializeADFailedConnectionRetryProcess()
        {
            AppRunner.Invoke(() =>
            {
                _adConnectionErrorsController = new ADConnectionErrorsController(this, _scanResults);
                SetConnectionType(_adConnectionErrorsController);
                _adConnectionErrorsController.OpenModal();
            });
        }

        /// <summary>
        /// Does nothing when no errors modal is open; _currentConnectionType still points at the
        /// closed controller afterwards.
        /// </summary>
        public void CompleteADFailedConnectionRetryProcess()
        {
            if (_adConnectionErrorsController != null)
            {
                _adConnectionErrorsController.CloseModal();
                _adConnectionErrorsController = null;
            }
        }

        public void ShowAdSearchError(string title, string body)
        {
            AppRunner.Invoke(() =>
            {
                ErrorDisplaySettings settings = new ErrorDisplaySettings(title, body);
                MessageModalHandler.ShowError(settings);
            });
        }

        /// <summary>
        /// Only swaps the stored reference; open modals see the new results only when
        /// CompleteADAutoConnectProcess refreshes the retry list.
        /// </summary>
        public void UpdateScanResults(ActiveDirectoryScanResults scanResults)
        {
            _scanResults = scanResults;
        }

        #endregion Active Directory

        #region Import Server List

        /// <summary>
        /// Credentials are reset before this controller is registered as the current connection;
        /// unlike the Active Directory flow, no credential type is chosen here.
        /// </summary>
        public void InitializeImportServerList()
        {
            _importServerListController = new ImportServerListController(this);
            SetConnectionType(_importServerListController);
            _importServerListController.OpenModal();
            CredentialsHelper.Instance.ResetConnection();
            ConnectionHelper.Instance.SetCurrentConnection(this);
        }

        #endregion Import Server List

        #endregion Discovery

        /// <summary>
        /// Every target callback in this class routes through the value stored here.
        /// </summary>
        public void SetConnectionType(IConnectionControllerModalTemp type)
        {
            _currentConnectionType = type;
        }

        #endregion Callback Methods
    }
}
