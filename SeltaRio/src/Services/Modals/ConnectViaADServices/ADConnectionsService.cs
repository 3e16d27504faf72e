/*
 * Drives the modal that tracks automatic connections to the servers found by an Active Directory
 * scan. GetViewModel builds one row per server flagged for auto-connect and wires the Skip and
 * Continue commands. The base class's status callbacks then find rows by name through GetServer
 * and update their status, progress and error text. Each status change through the two status-type
 * updaters or SkipTarget recomputes AutoConnectComplete, which becomes true once no row is
 * NOT_STARTED or IN_PROGRESS. Continue clears the shared IgnoreErrors flag and hands control back
 * to the callback.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADConnectionsService : ConnectionServiceBase<ADConnectionsController, ADConnectionsViewModel>
    {
        /// <summary>
        /// Receives CompleteADAutoConnectProcess when the user presses Continue.
        /// </summary>
        IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback;
        private ConnectionHelper ConnectionInstance => ConnectionHelper.Instance;
        private ConnectionStatusType[] _cancellableStatusTypes = ConnectionStatusTypeHelper.GetCancellableStatusTypes();

        public ADConnectionsService(ADConnectionsController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback) : base(controller)
        {
            this.activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        public ADConnectionsViewModel GetViewModel(ActiveDirectoryScanResults scanResults)
        {
            ADConnectionsViewModel viewModel = new ADConnectionsViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.ModalConnectViaADConnectionsTitle),
                ServerColumnHeader = Strings.GetString(Strings.StringIndex.Server),
                ProgressColumnHeader = Strings.GetString(Strings.StringIndex.Progress),
                StatusColumnHeader = Strings.GetString(Strings.StringIndex.Status),
                SkipServerColumnHeader = Strings.GetString(Strings.StringIndex.SkipServer),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                ContinueButtonText = Strings.GetString(Strings.StringIndex.ContinueText),
            };

            // Null scan results, or a null server array, yield an empty grid instead of an
            // exception.
            if (scanResults?.Servers == null || scanResults.Servers.Length < 0)
            {
                viewModel.Servers = new ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>();
            }
            else
            {
                // Only servers with TryToAutoConnectThisServer set become rows; for example, 5
                // scanned servers with 2 flagged give a grid of 2 rows.
                IEnumerable<ActiveDirectoryScanResultConnectionViewModel> serverConnections = scanResults.Servers.Where(x => x.TryToAutoConnectThisServer).Select(x => new ActiveDirectoryScanResultConnectionViewModel(x));
                viewModel.Servers = new ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>(serverConnections);
            }

            Action<ActiveDirectoryScanResultConnectionViewModel> skipTargetAction = delegate (ActiveDirectoryScanResultConnectionViewModel serverConnection)
            {
                SkipTarget(serverConnection);
            };

            viewModel.Skip = new RelayCommand<ActiveDirectoryScanResultConnectionViewModel>(skipTargetAction);

            Action<object> continueAction = delegate (object x)
            {
                Continue();
            };

            viewModel.Continue = new RelayCommand(continueAction);

            // Kept in _viewModel because every updater and GetServer dereference it, so
            // GetViewModel must run before any status callback arrives.
            _viewModel = viewModel;
            return viewModel;
        }

        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            // A null target falls back to _target, which SkipTarget sets to the last skipped row's
            // target; with neither available there is nothing to update.
            if (target == null && _target == null)
            {
                return;
            }

            if(target == null)
            {
                target = _target;
            }

            ActiveDirectoryScanResultConnectionViewModel server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            // A skipped row keeps SKIPPED, so late callbacks for a cancelled connection cannot
            // bring it back.
            if(server.ConnectionStatusType == ConnectionStatusType.SKIPPED)
            {
                return;
            }

            server.Target = target;

            // Trace: an incoming FAILED with IgnoreErrors on skips the row, and with it off marks
            // it FAILED. A row already FAILED while IgnoreErrors is on is skipped whatever status
            // arrives. Any other case copies the incoming status.
            if (connectionStatusType == ConnectionStatusType.FAILED || (server.ConnectionStatusType == ConnectionStatusType.FAILED && ConnectionInstance.IgnoreErrors))
            {
                if (ConnectionInstance.IgnoreErrors)
                {
                    SkipTarget(server);
                }
                else
                {
                    server.ConnectionStatusType = ConnectionStatusType.FAILED;
                }
            }
            else
            {
                server.ConnectionStatusType = connectionStatusType;
            }

            // The auto-connect stage counts as complete once every row has left NOT_STARTED and
            // IN_PROGRESS; for example, rows SUCCESS, SKIPPED and FAILED give true.
            ActiveDirectoryScanResultConnectionViewModel notSkippedOrAttempted = _viewModel.Servers.FirstOrDefault(x => x.ConnectionStatusType == ConnectionStatusType.NOT_STARTED || x.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS);

            _viewModel.AutoConnectComplete = notSkippedOrAttempted == null;
        }

        public override void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            if (string.IsNullOrEmpty(targetDisplayName))
            {
                return;
            }

            ActiveDirectoryScanResultConnectionViewModel server = GetServer(targetDisplayName);

            if (server == null)
            {
                return;
            }

            // Unlike the Target overload, this one has no SKIPPED check, so it overwrites any
            // row's status.
            server.ConnectionStatusType = connectionStatusType;

            ActiveDirectoryScanResultConnectionViewModel notSkippedOrAttempted = _viewModel.Servers.FirstOrDefault(x => x.ConnectionStatusType == ConnectionStatusType.NOT_STARTED || x.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS);

            _viewModel.AutoConnectComplete = notSkippedOrAttempted == null;
        }

        public override void UpdateConnectionStatus(Target target, string displayStatus, int progressPercent)
        {
            if (target == null)
            {
                return;
            }

            ActiveDirectoryScanResultConnectionViewModel server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            if (server.ConnectionStatusType == ConnectionStatusType.SKIPPED)
            {
                return;
            }

            // Only the shown text and percentage change here; ConnectionStatusType and
            // AutoConnectComplete are left as they are.
            server.Status = displayStatus;
            server.Progress = progressPercent;
        }

        public override void SetConnectionError(Target target, string title, string body)
        {
            if (target == null)
            {
                return;
            }

            ActiveDirectoryScanResultConnectionViewModel server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            // Marks the row FAILED even if it was skipped, and shows the error body as its status
            // text.
            server.ConnectionStatusType = ConnectionStatusType.FAILED;
            server.Status = body;
        }

        private void Continue()
        {
            // IgnoreErrors lives on the shared ConnectionHelper singleton, so it is reset before
            // leaving this stage.
            ConnectionInstance.IgnoreErrors = false;
            activeDirectoryConnectionCallback.CompleteADAutoConnectProcess();
        }

        private ActiveDirectoryScanResultConnectionViewModel GetServer(string name)
        {
            // The match ignores case, so "SRV01" finds the row "srv01"; when names repeat, the
            // first row wins.
            return _viewModel.Servers.FirstOrDefault(x => x.ServerName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }


        private void SkipTarget(ActiveDirectoryScanResultConnectionViewModel serverConnection)
        {
            // Remembered so a later status update with a null target can still be routed to this
            // row.
            _target = serverConnection.Target;
            serverConnection.ConnectionStatusType = ConnectionStatusType.SKIPPED;

            // The row is marked SKIPPED before the connection is cancelled, so status callbacks
            // triggered by the cancel find it already skipped and leave it alone.
            _targetManager.CancelTargetConnection(serverConnection.Target);

            ActiveDirectoryScanResultConnectionViewModel notSkippedOrAttempted = _viewModel.Servers.FirstOrDefault(x => x.ConnectionStatusType == ConnectionStatusType.NOT_STARTED || x.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS);

            _viewModel.AutoConnectComplete = notSkippedOrAttempted == null;
        }
    }
}
