/*
 * Drives a window that connects, one server at a time, to every server from the directory scan and
 * records each row's outcome. The constructor builds one row per scanned name, watches each row's
 * PropertyChanged to recompute OverallProgress and AutoConnectComplete, and starts StartConnecting
 * without awaiting it. For each row, ConnectRow asks for credentials when none are cached on the
 * factory, calls AddWmiServer with a per-row cancellation token tied to that row's Skip, and
 * retries once after a new prompt on an authorization failure. Cancelling a prompt ends the loop
 * and skips every row still pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Wmi.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Exceptions;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Exceptions;

namespace SeltaRio.SyvoVel.ADConnectionsProgress.Impl
{
    /// <summary>
    /// Connects to the servers that the AD discovery process has identified
    /// and shows the connection progress of each of them.
    /// </summary>
    public class ADConnectionsProgressViewModel : IADConnectionsProgressViewModel
    {
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
        private readonly ILoginCredentialsModalFactory _loginCredentialsModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly ITrace _logger;
        private readonly IMessageDialog _messageDialog;
        /// <summary>
        /// Terminal states: a row in any of these counts as a full 100 toward OverallProgress,
        /// whatever its own Progress value.
        /// </summary>
        private ConnectionStatusType[] _completeStatuses;
        private int _overallProgress;
        private bool _autoConnectComplete;

        /// <summary>
        /// ViewModel that's used to display a window while connection to selected servers
        /// </summary>
        /// <param name="serverDiscoveryModel">instance of server discovery model</param>
        /// <param name="loginCredentialsModalFactory">instance of login credentials model factory</param>
        /// <param name="appRunner">instance of app runners</param>
        /// <param name="logger">will be used to trace debug messages</param>
        /// <param name="messageDialog">instance of the message dialog</param>
        public ADConnectionsProgressViewModel(IServerDiscoveryModel serverDiscoveryModel,
            ILoginCredentialsModalFactory loginCredentialsModalFactory,
            IAppRunner appRunner,
            IMessageDialog messageDialog,
            ITrace logger)
        {
            _serverDiscoveryModel = serverDiscoveryModel;
            _loginCredentialsModalFactory = loginCredentialsModalFactory;
            _appRunner = appRunner;
            _logger = logger;
            _messageDialog = messageDialog;

            // Everything, including the first connection attempt and possibly a credentials
            // prompt, starts from the constructor, so all dependencies are assigned before this
            // call.
            Initialize();
        }

        #region IADConnectionsProgressViewModel Implementation

        /// <inheritdoc />
        public event EventHandler YesClicked;

        /// <inheritdoc />
        public event EventHandler NoClicked;

        /// <inheritdoc />
        public event EventHandler CancelClicked;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Title property
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// ServerColumnHeader property
        /// </summary>
        public string ServerColumnHeader { get; set; }

        /// <summary>
        /// ProgressColumnHeader property
        /// </summary>
        public string ProgressColumnHeader { get; set; }

        /// <summary>
        /// StatusColumnHeader property
        /// </summary>
        public string StatusColumnHeader { get; set; }

        /// <summary>
        /// SkipServerColumnHeader property
        /// </summary>
        public string SkipServerColumnHeader { get; set; }

        /// <summary>
        /// ContinueButtonText property
        /// </summary>
        public string ContinueButtonText { get; set; }

        /// <summary>
        /// OverallProgress property (0-100, updates whenever any of the rows change)
        /// </summary>
        public int OverallProgress
        {
            get => _overallProgress;

            private set
            {
                if (_overallProgress != value)
                {
                    _overallProgress = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// AutoConnectComplete property - true once no server is left in a pending or in-progress state
        /// </summary>
        public bool AutoConnectComplete
        {
            get => _autoConnectComplete;

            private set
            {
                if (_autoConnectComplete != value)
                {
                    _autoConnectComplete = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Servers collection item source for view
        /// </summary>
        public ObservableCollection<IADConnectionsProgressRowViewModel> Servers { get; private set; }

        /// <summary>
        /// Skip command
        /// </summary>
        public ICommand Skip { get; private set; }

        /// <summary>
        /// Continue command
        /// </summary>
        public ICommand Continue { get; private set; }

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // Only detaches the row handlers and clears this class's events; it does not cancel a
            // connection still running in StartConnecting.
            if (Servers != null)
            {
                foreach (var server in Servers)
                {
                    server.PropertyChanged -= OnServerPropertyChanged;
                }
            }

            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Logic that gets everything going for this dialog (loads servers, starts connecting, etc.)
        /// </summary>
        private void Initialize()
        {
            _completeStatuses = new[] { ConnectionStatusType.CANCELLED, ConnectionStatusType.FAILED, ConnectionStatusType.SKIPPED, ConnectionStatusType.SUCCESS };

            Servers = new ObservableCollection<IADConnectionsProgressRowViewModel>();

            Title = Strings.GetString(Strings.StringIndex.FormTitle_ConnectionProgress);
            ServerColumnHeader = Strings.GetString(Strings.StringIndex.Headers_ServerColumn);
            ProgressColumnHeader = Strings.GetString(Strings.StringIndex.Headers_ProgressColumn);
            StatusColumnHeader = Strings.GetString(Strings.StringIndex.Words_Status);
            SkipServerColumnHeader = Strings.GetString(Strings.StringIndex.Headers_SkipColumn);
            ContinueButtonText = Strings.GetString(Strings.StringIndex.SVar_Continue);
            // The command parameter is the row bound in the view; its Skip cancels the row's
            // connection only when that row is the one currently running.
            Skip = new RelayCommand<IADConnectionsProgressRowViewModel>(sourceRow => sourceRow.Skip());
            Continue = new RelayCommand(execute => OnContinue());

            // Collect our server names from our scan results
            var ouputFromServerList = _serverDiscoveryModel.AdScannedResults.Select(s => s.Name).ToList();

            LoadServers(ouputFromServerList);
            // The returned task is not awaited, so the constructor returns once the first await
            // inside yields, and the loop carries on in later continuations.
            StartConnecting();
        }

        /// <summary>
        /// Loads the servers into row view models and starts watching for progress changes
        /// </summary>
        /// <param name="selectedServers">name of servers to be connected to</param>
        private void LoadServers(IEnumerable<string> selectedServers)
        {
            // A null list returns before the update calls, leaving AutoConnectComplete false; an
            // empty list reaches them and sets it true.
            if (selectedServers == null)
                return;

            foreach (var serverName in selectedServers)
            {
                var serverViewModel = new ADConnectionsProgressRowViewModel(serverName);

                // Each subscription made here is undone in Dispose.
                serverViewModel.PropertyChanged += OnServerPropertyChanged;
                Servers.Add(serverViewModel);
            }

            UpdateOverallProgress();
            UpdateAutoConnectComplete();
        }

        /// <summary>
        /// Updates the overall progress and the connect-all signal as servers report progress or complete
        /// </summary>
        /// <param name="sender">row that changed</param>
        /// <param name="propertyChangedEventArgs">information about the property that changed</param>
        private void OnServerPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Status text changes are ignored, since only percentage and state changes can alter
            // the overall numbers.
            if (propertyChangedEventArgs.PropertyName == nameof(IADConnectionsProgressRowViewModel.Progress)
                || propertyChangedEventArgs.PropertyName == nameof(IADConnectionsProgressRowViewModel.ConnectionStatusType))
            {
                UpdateOverallProgress();
                UpdateAutoConnectComplete();
            }
        }

        /// <summary>
        /// Recalculates overall progress across all servers (0-100)
        /// </summary>
        private void UpdateOverallProgress()
        {
            if (Servers.Count == 0)
            {
                OverallProgress = 0;
                return;
            }

            // Finished rows add 100 each, and unfinished rows add their own Progress, so a pending
            // row adds 0.
            var completedCount = Servers.Count(server => _completeStatuses.Contains(server.ConnectionStatusType));
            var inProgressTotal = Servers.Where(server => !_completeStatuses.Contains(server.ConnectionStatusType)).Sum(server => server.Progress);

            // With four rows, one SUCCESS, one FAILED, one IN_PROGRESS at 50 and one PENDING at 0,
            // this gives (100 * 2 + 50) / 4 = 62.5, truncated to 62.
            OverallProgress = (int)((100.0 * completedCount + inProgressTotal) / Servers.Count);
        }

        /// <summary>
        /// Tells if all of the servers have finalized their operation one way or another or if some are still pending or in progress
        /// </summary>
        private void UpdateAutoConnectComplete()
        {
            // An empty Servers list has no pending row, so it counts as complete.
            var firstPendingServer = Servers.FirstOrDefault(server =>
                server.ConnectionStatusType == ConnectionStatusType.PENDING
                || server.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS);

            AutoConnectComplete = firstPendingServer == null;
        }

        /// <summary>
        /// Logic for when yes is confirmed by the user.
        /// </summary>
        private void OnContinue()
        {
            // Continue only raises YesClicked; it does not check AutoConnectComplete itself.
            YesClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Logic that starts the connection process.
        /// </summary>
        private async Task StartConnecting()
        {
            _logger.Debug("Attempting to add servers identified from Active directory.");

            // Rows are connected strictly one after another because each await finishes before the
            // next row starts; Servers must not change during the loop, since an
            // ObservableCollection that changes while being enumerated throws.
            foreach (var row in Servers)
            {
                // Rows skipped before their turn are passed over with no connection attempt.
                if (row.IsSkipped)
                    continue;

                // A new token source per row, so skipping one row cancels only that row's call.
                using (var cancellationTokenSource = new CancellationTokenSource())
                {
                    EventHandler skipHandler = (sender, eventArgs) => cancellationTokenSource.Cancel();

                    row.SkipRequested += skipHandler;

                    bool success;

                    try
                    {
                        success = await ConnectRow(row, cancellationTokenSource.Token);
                    }
                    finally
                    {
                        // Removed in finally, before the using block disposes the source, so a
                        // later Skip on this row cannot call Cancel on a disposed source, which
                        // would throw ObjectDisposedException.
                        row.SkipRequested -= skipHandler;
                    }

                    // False means the user closed a credentials prompt: every row still PENDING is
                    // skipped and the loop ends.
                    if (!success)
                    {
                        CancelPendingServers();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Connects to a single server, retrying once with new credentials if the authentication fails
        /// </summary>
        /// <param name="row">server row being connected to</param>
        /// <param name="cancellationToken">cancellation token for this row's operation</param>
        /// <returns>false if all remaining servers should be skipped (user cancelled authentication)</returns>
        private async Task<bool> ConnectRow(IADConnectionsProgressRowViewModel row, CancellationToken cancellationToken)
        {
            _logger.Debug("Attempting to add the WMI server: " + row.ServerName + ".");

            // Credentials are cached on the factory and shared by all rows, so normally only the
            // first row prompts; an empty username or a null password forces a prompt.
            if (string.IsNullOrEmpty(_loginCredentialsModalFactory.CachedUsername) || _loginCredentialsModalFactory.CachedPassword == null)
            {
                // Cancelled here, the row stays PENDING, so CancelPendingServers in the caller
                // turns it SKIPPED along with the rest.
                if (!ShowCredentialsDialog(row.ServerName))
                    return false;
            }

            try
            {
                // AddWmiServer receives the row's ProgressReport, so its reports drive this row's
                // percentage and status text.
                await _serverDiscoveryModel.AddWmiServer(row.ServerName, _loginCredentialsModalFactory.CachedUsername,
                    _loginCredentialsModalFactory.CachedPassword, cancellationToken, row.ProgressReport);
            }
            catch (WmiConnectorAuthorizationException)
            {
                // An authorization failure prompts once more, and the new credentials replace the
                // cached ones for this row and every later row.
                if (!ShowCredentialsDialog(row.ServerName))
                {
                    // Unlike a cancelled first prompt, this path marks the row FAILED before the
                    // remaining rows are skipped.
                    row.SetFailed("Authentication cancelled");
                    return false;
                }

                try
                {
                    // Only one retry is made: a second authorization failure lands in the general
                    // Exception branch below and ends in SetExceptionMessage.
                    await _serverDiscoveryModel.AddWmiServer(row.ServerName, _loginCredentialsModalFactory.CachedUsername,
                        _loginCredentialsModalFactory.CachedPassword, cancellationToken, row.ProgressReport);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation comes from Skip, which has already marked the row SKIPPED;
                    // asking WPF to re-query CanExecute refreshes buttons bound to commands.
                    CommandManager.InvalidateRequerySuggested();
                }
                catch (DuplicateServerException)
                {
                    SetDuplicateServerErrorMessage(row);
                }
                catch (Exception e)
                {
                    SetExceptionMessage(row, e);
                }
            }
            catch (OperationCanceledException)
            {
                // Same cancellation handling as on the retry path; the row is already SKIPPED.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (DuplicateServerException)
            {
                // Per-row errors mark the row FAILED and still return true, so the loop moves on
                // to the next server.
                SetDuplicateServerErrorMessage(row);
            }
            catch (Exception e)
            {
                SetExceptionMessage(row, e);
            }

            // True is returned after success, a skip or a handled failure alike; only a cancelled
            // prompt returns false.
            return true;
        }

        /// <summary>
        /// Sets the appropriate error
        /// </summary>
        /// <param name="row">server row to set the error on</param>
        /// <param name="exception">exception to use to build the error message</param>
        private void SetExceptionMessage(IADConnectionsProgressRowViewModel row, Exception exception)
        {
            // The dialog shows the built, server-specific text, while the row's Status shows the
            // raw exception message.
            var msg = SyvoVelExceptionMessageBuilder.BuildErrorMessageString(exception, row.ServerName);

            _messageDialog.ShowError(msg);
            row.SetFailed(exception.Message);
        }

        /// <summary>
        /// Sets the Server Already exists error message
        /// </summary>
        /// <param name="row">server row to set the duplicate server error message on</param>
        private void SetDuplicateServerErrorMessage(IADConnectionsProgressRowViewModel row)
        {
            // The info dialog names the server; the row itself gets a short fixed text.
            var msg = $"A server with the name '{row.ServerName}' has already been added to the monitoring list. Ignoring the duplicate entry.";
            _messageDialog.ShowInfo("Duplicate Server Detected", msg);
            row.SetFailed("Server is already added!");
        }

        /// <summary>
        /// Shows the credentials dialog and stores the result once submitted
        /// </summary>
        /// <param name="serverName">server the credentials are being gathered for</param>
        /// <returns>true if the user submitted credentials, false if the dialog was cancelled or closed</returns>
        private bool ShowCredentialsDialog(string serverName)
        {
            // Only a null cached name falls back to the current Windows domain and user joined by
            // a backslash; an empty cached name is passed on as it is.
            var defaultUsername = _loginCredentialsModalFactory.CachedUsername
                ?? Environment.UserDomainName + @"\" + Environment.UserName;

            var loginCredentialsModal = _loginCredentialsModalFactory.Get(
                serverName,
                defaultUsername,
                _loginCredentialsModalFactory.CachedPassword,
                false);

            // The window is on the app runner's stack only for the blocking ShowDialog call and is
            // removed and closed right after it.
            _appRunner.AddWindowToStack(loginCredentialsModal.Window);

            var modalResult = loginCredentialsModal.ShowDialog();

            _appRunner.RemoveWindowFromStack(loginCredentialsModal.Window);
            loginCredentialsModal.Close();

            // ShowDialog returns a nullable bool; null counts as cancelled like false, and the
            // cached credentials are then left unchanged.
            if (modalResult.GetValueOrDefault())
            {
                _loginCredentialsModalFactory.CachedUsername = loginCredentialsModal.UserName;
                _loginCredentialsModalFactory.CachedPassword = loginCredentialsModal.Password;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels all of the servers that are left pending after Connect all finished early
        /// </summary>
        private void CancelPendingServers()
        {
            foreach (var server in Servers)
            {
                // Only PENDING rows are skipped, so FAILED and SUCCESS rows keep their outcome;
                // these rows have no SkipRequested handler attached, so Skip only sets their
                // state.
                if (server.ConnectionStatusType == ConnectionStatusType.PENDING)
                    server.Skip();
            }
        }

        /// <summary>
        /// Notifies the view of a property changed
        /// </summary>
        /// <param name="propertyName">name of the property that changed</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
