/*
 * Drives a modal that lists Active Directory servers whose connection attempts failed, lets the
 * user retry each one, and updates each row as connection status reports arrive. GetViewModel
 * builds the rows from the scan results and keeps the view model in _viewModel; RefreshDataContext
 * rebuilds them from newer results. A retry resets the matching entry in the kept scan results,
 * disables the modal, and asks the target manager to add that server as a WMI target. The status
 * overrides then find the row by target name, ignoring case. OK hands control back through the
 * callback.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Controls.Modals.ConnectViaADModals;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADConnectionErrorsService : ConnectionServiceBase<ADConnectionErrorsController, ADConnectionErrorsViewModel>
    {
        private IActiveDirectoryConnectionCallback _activeDirectoryConnectionCallback;
        /// <summary>
        /// The last non-empty scan results; RetryServer looks entries up here by Index.
        /// </summary>
        private ActiveDirectoryScanResults _scanResults;
        /// <summary>
        /// Disabled when a retry starts.
        /// </summary>
        private ADConnectionErrorsModal _modal;

        public ADConnectionErrorsService(ADConnectionErrorsController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback, ADConnectionErrorsModal modal) : base(controller)
        {
            _activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
            _modal = modal;
        }

        public ADConnectionErrorsViewModel GetViewModel(ActiveDirectoryScanResults scanResults)
        {
            var viewModel = new ADConnectionErrorsViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.ADCONNECTTITLE),
                ServerColumnHeader = Strings.GetString(Strings.StringIndex.SERVER),
                ProgressColumnHeader = Strings.GetString(Strings.StringIndex.PROGRESS),
                StatusColumnHeader = Strings.GetString(Strings.StringIndex.STATUS),
                OkButtonText = Strings.GetString(Strings.StringIndex.OK),
                Servers = new ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>()
            };

            SetServersAndNotes(viewModel, scanResults);
            viewModel.Retry = new RelayCommand<ActiveDirectoryScanResultConnectionViewModel>(server => CanRetryExecute(server, viewModel), server => RetryServer(server));
            viewModel.OK = new RelayCommand(x => _activeDirectoryConnectionCallback.CompleteADFailedConnectionRetryProcess());

            // The status overrides and GetServer read _viewModel, so it must be set here; before
            // GetViewModel runs, GetServer would dereference a null field.
            _viewModel = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Only SUCCESS and SKIPPED replace the status text; any other type sets
        /// ConnectionStatusType but keeps the text the row already had, for example text from the
        /// progress overload.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType connectionStatusType)
        {
            if (target == null)
            {
                return;
            }

            var server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            server.Target = target;
            server.ConnectionStatusType = connectionStatusType;

            switch (connectionStatusType)
            {
                case ConnectionStatusType.SUCCESS:
                    server.Status = Strings.GetString(Strings.StringIndex.SUCCEEDED);
                    break;
                case ConnectionStatusType.SKIPPED:
                    server.Status = Strings.GetString(Strings.StringIndex.SKIPPED);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates only the text and the percentage; ConnectionStatusType is left as it was.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, string displayStatus, int progressPercent)
        {
            if (target == null)
            {
                return;
            }

            var server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            server.Status = displayStatus;
            server.Progress = progressPercent;
        }

        /// <summary>
        /// The title is not used; the body becomes the row's status text.
        /// </summary>
        public override void SetConnectionError(Target target, string title, string body)
        {
            if (target == null)
            {
                return;
            }

            var server = GetServer(target.Name);

            if (server == null)
            {
                return;
            }

            server.ConnectionStatusType = ConnectionStatusType.FAILED;
            server.Status = body;
        }

        public void RefreshDataContext(ActiveDirectoryScanResults scanResults)
        {
            SetServersAndNotes(_viewModel, scanResults);
        }

        /// <summary>
        /// For example, five servers with three attempted and two of those failed give notes
        /// formatted with 2 and 3. Null or empty results give 0 and 0 and leave _scanResults
        /// unchanged. Servers is replaced only when there are failed servers, so a refresh with
        /// none keeps the previous rows.
        /// </summary>
        private void SetServersAndNotes(ADConnectionErrorsViewModel viewModel, ActiveDirectoryScanResults scanResults)
        {
            var failedServerCount = 0;
            var attemptedServerCount = 0;

            if (scanResults != null && scanResults.Servers != null && scanResults.Servers.Length > 0)
            {
                _scanResults = scanResults;
                failedServerCount = scanResults.Servers.Count(x => x.WasConnectionAttempted && x.DidConnectionFail);
                attemptedServerCount = scanResults.Servers.Count(x => x.WasConnectionAttempted);
            }

            var notes = Strings.GetString(Strings.StringIndex.ADCONNECTIONERRORSNOTES);
            viewModel.Notes = String.Format(notes, failedServerCount, attemptedServerCount);

            // The null-conditional chain yields null when either the results or their Servers
            // array is null.
            var failedServers = scanResults?.Servers?.Where(x => x.WasConnectionAttempted && x.DidConnectionFail);

            if (failedServers != null && failedServers.Count() > 0)
            {
                // Rows are sorted by name. The rows are built once, so the FAILED flags set in the
                // loop are on the same objects as the ones put in the collection below.
                var orderedFailedServers = failedServers.OrderBy(x => x.Name).Select(x => new ActiveDirectoryScanResultConnectionViewModel(x)).ToList();

                if (orderedFailedServers != null && orderedFailedServers.Count() > 0)
                {
                    // Every row here comes from a failed entry, so each one is marked FAILED.
                    foreach (var server in orderedFailedServers.Where(x => x.ServerDescription.WasConnectionAttempted && x.ServerDescription.DidConnectionFail))
                    {
                        server.ConnectionStatusType = ConnectionStatusType.FAILED;
                    }

                    viewModel.Servers = new ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>(orderedFailedServers);
                }
            }
        }

        /// <summary>
        /// A row in the NEW state can be retried only while no row is IN_PROGRESS; rows in any
        /// other state can always be retried.
        /// </summary>
        private bool CanRetryExecute(ActiveDirectoryScanResultConnectionViewModel server, ADConnectionErrorsViewModel viewModel)
        {
            if (server.ConnectionStatusType == ConnectionStatusType.NEW)
            {
                return viewModel.Servers.FirstOrDefault(x => x.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS) == null;
            }

            return true;
        }

        private void RetryServer(ActiveDirectoryScanResultConnectionViewModel server)
        {
            if (_scanResults == null || _scanResults.Servers == null || _scanResults.Servers.Length < 1)
            {
                return;
            }

            // Entries are matched by Index, not by name.
            var internalServer = _scanResults.Servers.FirstOrDefault(x => x.Index == server.ServerDescription.Index);

            if (internalServer == null)
            {
                return;
            }

            // Clearing these flags also removes the entry from both counts in the next
            // SetServersAndNotes call until it is attempted again.
            internalServer.TryToAutoConnectThisServer = true;
            internalServer.WasConnectionAttempted = false;
            internalServer.DidConnectionFail = false;

            // The modal is disabled before the target is added.
            _modal.IsEnabled = false;
            _targetManager.AddRemoteTarget(internalServer.Name, TargetProtocol.WMI, RemoteTargetOptions.None, null);
        }

        /// <summary>
        /// Returns the first row whose ServerName matches while ignoring case, or null when no row
        /// matches.
        /// </summary>
        private ActiveDirectoryScanResultConnectionViewModel GetServer(string name)
        {
            return _viewModel.Servers.FirstOrDefault(x => x.ServerName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
