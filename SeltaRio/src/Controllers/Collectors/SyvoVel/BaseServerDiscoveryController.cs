/*
 * Base for server-discovery pages that open a connection modal for each route: local system,
 * remote server, Active Directory scan, server-list import and saved configuration. Each route's
 * start method creates its modal controller and records it through SetConnectionType. The
 * ConnectionToTarget and progress callbacks then send status to whichever modal is current, so a
 * route must be started before those callbacks arrive. Disks found during a connection come back
 * through AddDisks into the page's service. The Active Directory route runs as scan configuration,
 * search results, auto connect, then an optional retry of failed connections, and _scanResults is
 * shared across those steps.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.ConnectViaADControllers;
using SeltaRio.Controllers.ImportServerListControllers;
using SeltaRio.Controllers.Modals.ConnectToLocalSystemControllers;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.Modals.ConnectToEvteToControllers;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Controls.Base;
using SeltaRio.Helper;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows.Collectors.SyvoVel;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Settings;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;


namespace SeltaRio.Controllers.Collectors.SyvoVel
{
    [ExcludeFromCodeCoverage] //#coverageException
    public abstract class BaseServerDiscoveryController<T, T1> : LinkedListBaseController<T, T1>
            , IActiveDirectoryConnectionCallback
            , IServerDiscoveryCallback
            , IConnectionProvider
            where T : WizardPanelControl, new()
            where T1 : IBaseServerDiscoveryService
    {
        /// <summary>
        /// Set to WinRM by the local-system and Active Directory routes, and passed to the service
        /// together with the disks.
        /// </summary>
        protected TargetProtocol? _currentProtocol;
        /// <summary>
        /// Shared by the Active Directory steps; InitializeADAutoConnectProcess and
        /// UpdateScanResults replace it, and the search-results and retry modals are built from it.
        /// </summary>
        protected ActiveDirectoryScanResults _scanResults;
        protected IEnumerable<DiskViewModel> _disks;
        /// <summary>
        /// Receives every status callback. Most callbacks cast it to IConnectionControllerModal, so
        /// the current modal must also implement that interface.
        /// </summary>
        protected IConnectionControllerModalTemp _currentConnectionType;

        protected LocalSystemConnectionController _localSystemConnectionController;
        protected RemoteServerConnectionController _remoteServerConnectionController;
        protected ADScanConfigurationController _adScanConfigurationController;
        protected ADSearchResultsController _adSearchResultsController;
        protected ADConnectionsController _adConnectionsController;
        protected ADConnectionErrorsController _adConnectionErrorsController;
        protected TargetFromConfigConnectionController _targetFromConfigConnectionController;
        protected ImportServerListController _importServerListController;
        protected AutomateController _automateController;

        public abstract void InitializeServerForAutomateProcess();
        public abstract void RetryConnection();
        public abstract void ResetDisks();
        public abstract void InventoryModeDiscoveryComplete();
        public abstract void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig);
        public IConnectionControllerModalTemp CurrentConnectionType => _currentConnectionType;
        public TargetProtocol? CurrentProtocol { get => _currentProtocol; set => _currentProtocol = value;
        }
        public IEnumerable<DiskViewModel> Disks { get => _disks; set => _disks = value; }

        /// <summary>
        /// A single instance, created with false, is given to every remote-server connection
        /// controller this page creates.
        /// </summary>
        private readonly ISslVerificationService _sslVerificationService = new SslVerificationService(false);

        protected BaseServerDiscoveryController(T panel) : base(panel) { }

        public void ConnectionToTargetStarted(Target target)
        {
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(target, ConnectionStatusType.IN_PROGRESS);
        }

        public void ConnectionToTargetCancelled(Target target)
        {
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(target, ConnectionStatusType.CANCELLED);
        }

        public void ConnectionToTargetCancelled(string targetDisplayName)
        {
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(targetDisplayName, ConnectionStatusType.CANCELLED);
        }

        /// <summary>
        /// The vCenter flag is set on the service before SUCCESS is reported. Guest VM performance
        /// is then refreshed after every completed target, whatever its protocol.
        /// </summary>
        public void ConnectionToTargetComplete(Target target)
        {
            if (target.Protocol == TargetProtocolType.vCenter)
            {
                _service.SetHasVCenter();
            }
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(target, ConnectionStatusType.SUCCESS);
            _service.UpdateGuestVMsPerformance();
        }

        public void ConnectionToTargetFailed(Target target)
        {
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(target, ConnectionStatusType.FAILED);
        }
        public void SetTargetCommunicationError(Target target, string title, string body)
        {
            // Called on the recorded interface directly, without the cast used by the status
            // callbacks.
            _currentConnectionType.SetConnectionError(target, title ,body);
        }

        public void UpdateTargetConnectionProgress(Target target, string display, int progressPercent)
        {
            ((IConnectionControllerModal)_currentConnectionType).UpdateConnectionStatus(target, display, progressPercent);
        }

        /// <summary>
        /// The modal is opened before StartConnection, and ConnectionHelper registers this page
        /// with false.
        /// </summary>
        public void InitializeLocalSystemConnectionProcess()
        {
            AppRunner.Invoke(() =>
            {
                _currentProtocol = TargetProtocol.WinRM;
                _localSystemConnectionController = new LocalSystemConnectionController();
                SetConnectionType(_localSystemConnectionController);
                _localSystemConnectionController.OpenModal();
                _localSystemConnectionController.StartConnection();
            
                ConnectionHelper.Instance.SetCurrentConnection(this, false);
            });
        }

        /// <summary>
        /// Unlike the local route, this only opens the modal and does not start a connection. It is
        /// the only route that registers with ConnectionHelper using true.
        /// </summary>
        public void InitializeRemoteServerConnectionProcess()
        {
            _remoteServerConnectionController = new RemoteServerConnectionController(this, _sslVerificationService);
            SetConnectionType(_remoteServerConnectionController);
            _remoteServerConnectionController.OpenModal();

            ConnectionHelper.Instance.SetCurrentConnection(this, true);
        }
        /// <summary>
        /// Does nothing until the remote-server route has been started at least once.
        /// </summary>
        public void RetryRemoteConnection()
        {
            if (_remoteServerConnectionController == null)
                return;

            _remoteServerConnectionController.Retry();
        }

        public void AddDisks(Target target, Disk[] disks,bool addedViaConfig)
        {
            AppRunner.Invoke(() =>
            {
                // Disks from a normal connection go to UpdateDisks with the panel, target,
                // protocol and route type, where 0 is sent when no route has been recorded. Disks
                // from a saved configuration go to UpdateDisksFromConfig with only the disks and
                // protocol.
                if (!addedViaConfig)
                {
                    _service.UpdateDisks(_panel, disks, target, _currentProtocol, _currentConnectionType == null ? 0 : _currentConnectionType.Type);
                }
                else
                {
                    _service.UpdateDisksFromConfig(disks, _currentProtocol);
                }
            });
        }

        public MessageBoxPromptResultOkCancel DisplayEvtetoClusterDescriptorsForSelection(EvtetoClusterDescriptor[] clusters)
        {
            // Returns the choice the modal writes to its out parameter; the EvteTo certificate
            // prompt below works the same way.
            MessageBoxPromptResultOkCancel selection = MessageBoxPromptResultOkCancel.Cancel;
            var modal = new EvteToClusterDescriptorResultsController(clusters);
            modal.OpenModal(out selection);
            return selection;
        }
        public EvtetoSslCertificateOption DisplayEvtetoSslCertificateOptions(Target target)
        {
            EvtetoSslCertificateOption option = EvtetoSslCertificateOption.NONE;
            var modal = new EvtetoSslCertificateOptionSelectionController(target.Name);
            modal.OpenModal(out option);
            return option;
        }

        /// <summary>
        /// The first Active Directory step. It does not call SetConnectionType, so the previously
        /// recorded route stays current while the scan is configured.
        /// </summary>
        public void InitializeADScanConfiguration()
        {
            _adScanConfigurationController = new ADScanConfigurationController();
            _adScanConfigurationController.OpenModal();
        }

        public void DisplayAdScanResults()
        {
            AppRunner.Invoke(() =>
            {
                if (_adScanConfigurationController != null)
                {
                    // The configuration controller is only dereferenced here; the search results
                    // are built from _scanResults, which must already hold the scan.
                    _adScanConfigurationController = null;
                }

                _adSearchResultsController = new ADSearchResultsController(this, _scanResults);
                _adSearchResultsController.OpenModal();
            });
        }

        public void InitializeADAutoConnectProcess(ActiveDirectoryScanResults scanResults)
        {
            AppRunner.Invoke(() =>
            {
                _currentProtocol = TargetProtocol.WinRM;

                // Only the search-results reference is dropped. An existing connections controller
                // is kept, so a second call reuses it.
                if (_adSearchResultsController != null)
                {
                    _adSearchResultsController = null;
                }

                _scanResults = scanResults;

                // reuse the connections controller as we're only retrying the failed connections
                if (_adConnectionsController == null)
                {
                    _adConnectionsController = new ADConnectionsController(this, scanResults);
                }

                // The modal is made current and opened before BeginConnectingToServers. This lets
                // the progress callbacks raised while connecting find it, and the credentials are
                // reset to the Windows modal type first.
                SetConnectionType(_adConnectionsController);
                _adConnectionsController.OpenModal();

                ConnectionHelper.Instance.SetCurrentConnection(this, false);
                CredentialsHelper.Instance.ResetConnection();
                CredentialsHelper.Instance.SetCurrentConnection(CredentialTypes.WindowsModal);

                _service.BeginConnectingToServers(scanResults);
            });
        }

        public void CompleteADAutoConnectProcess()
        {
            AppRunner.Invoke(() =>
            {
                // On the first pass the connections modal is closed. The retry modal opens only if
                // some server was attempted and failed: with three servers where one failed it
                // opens, and when all succeed the flow stops. On the retry pass the existing
                // errors modal is refreshed with the latest results and enabled again.
                if (_currentConnectionType.Type == ConnectionType.ACTIVE_DIRECTORY)
                {
                    if (_adConnectionsController != null)
                    {
                        _adConnectionsController.CloseModal();
                        _adConnectionsController = null;
                    }

                    if (_scanResults.Servers.FirstOrDefault(x => x.WasConnectionAttempted && x.DidConnectionFail) != null)
                    {
                        InitializeADFailedConnectionRetryProcess();
                    }
                }
                else if (_currentConnectionType.Type == ConnectionType.ACTIVE_DIRECTORY_RETRY)
                {
                    _adConnectionErrorsController.RefreshScanResults(_scanResults);
                    _adConnectionErrorsController.EnableModal();
                }
            });
        }

        public void InitializeADFailedConnectionRetryProcess()
        {
            AppRunner.Invoke(() =>
            {
                // Making the errors modal current sends later status callbacks to it, and the next
                // CompleteADAutoConnectProcess takes the retry branch.
                _adConnectionErrorsController = new ADConnectionErrorsController(this, _scanResults);
                SetConnectionType(_adConnectionErrorsController);
                _adConnectionErrorsController.OpenModal();
            });
        }

        public void CompleteADFailedConnectionRetryProcess()
        {
            // Runs directly, not through AppRunner.Invoke like the other Active Directory steps.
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
                MessageModalHandler.ShowError(new ErrorDisplaySettings(title, body, ModalButtonType.Ok));
            });
        }

        public void UpdateScanResults(ActiveDirectoryScanResults scanResults)
        {
            _scanResults = scanResults;
        }

        public void InitializeImportServerList()
        {
            // The list modal becomes current before credentials are reset and ConnectionHelper
            // registers the page with false.
            _importServerListController = new ImportServerListController(this);
            SetConnectionType(_importServerListController);
            _importServerListController.OpenModal();

            CredentialsHelper.Instance.ResetConnection();
            ConnectionHelper.Instance.SetCurrentConnection(this, false);
        }

        public void SetConnectionType(IConnectionControllerModalTemp type)
        {
            _currentConnectionType = type;
        }
    }
}
