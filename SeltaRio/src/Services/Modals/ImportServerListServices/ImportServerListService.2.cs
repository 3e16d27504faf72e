/*
 * Imports host names from a file, lets the user tick hosts and give each Windows or Linux, then
 * connects to the ticked hosts one after another. GetViewModel must run first: it stores the view
 * model in _viewModel and binds the file, toggle, select-all, OK and Cancel commands. OK builds
 * ValidResults and starts ConnectToNextTarget; the target manager then reports through the status
 * and error overrides, which forward each report to the current ConnectToServerListController and,
 * when an attempt ends, drop or retry the head of ValidResults and start the next host. The
 * _failed flag, _lastProtocol and the credential and connection singletons carry state between
 * these callbacks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DotNetPLog;
using System.Collections.ObjectModel;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Helper;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.ViewModels.Entites.ImportServerListViewModels;
using SeltaRio.Models.ViewModels.Modals.ImportServerListViewModels;
using SeltaRio.Controllers.ImportServerListControllers;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Helper;

namespace SeltaRio.Services.Modals.ImportServerListServices
{
    /// <summary>
    /// Class which carries import server list modal service layer orchestration operations.  This service
    /// modal is used where a list of target hosts needs to be imported from a CSV
    /// or other file formatting.
    /// </summary>
    public sealed class ImportServerListService : ConnectionServiceBase<ImportServerListController, ImportServerListViewModel>, IConnectionControllerModal
    {
        /// <summary>
        /// Told which protocol view to show; ReturnSelectedResultsToStepController sets it to WMI
        /// before the first connection.
        /// </summary>
        private IActiveDirectoryConnectionCallback _activeDirectoryConnectionCallback;

        /// <summary>
        /// Reference to the connection instance singleton
        /// </summary>
        private ConnectionHelper ConnectionInstance { get { return ConnectionHelper.Instance; } }

        /// <summary>
        /// Reference to the credentials instance singleton
        /// </summary>
        private CredentialsHelper CredentialsInstsance { get { return CredentialsHelper.Instance; } }

        /// <summary>
        /// The previous target protocol setting
        /// </summary>
        private TargetProtocol _lastProtocol;

        /// <summary>
        /// Whether the last connection attempt failed
        /// </summary>
        private bool _failed;

        /// <summary>
        /// Reference to the modal service
        /// </summary>
        private ConnectToServerListController _connectionModal = new ConnectToServerListController();

        /// <summary>
        /// Default constructor for ImportServerList service
        /// </summary>
        /// <param name="controller"></param>
        public ImportServerListService(ImportServerListController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback) : base(controller)
        {
            _activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        /// <summary>
        /// This is the master entry point into the ImportServerList entity object.  This is used by
        /// connection buttons to obtain the relavent view model object.
        /// </summary>
        /// <returns></returns>
        public ImportServerListViewModel GetViewModel()
        {
            // FilePathText starts null; rows appear only after OpenFile loads a file.
            ImportServerListViewModel viewModel = new ImportServerListViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.connect_to_server_list_title),
                Notes = Strings.GetString(Strings.StringIndex.connect_to_server_list_help),
                FileButtonText = Strings.GetString(Strings.StringIndex.connect_to_server_list_choose_file),
                FilePathText = null,
                ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.connect_to_server_list_server_name),
                WindowsColumnHeader = Strings.GetString(Strings.StringIndex.connect_to_server_list_windows),
                LinuxColumnHeader = Strings.GetString(Strings.StringIndex.connect_to_server_list_linux),
                CancelButtonText = Strings.GetString(Strings.StringIndex.button_cancel)
            };

            // Each handler receives this view model through the closure, so it works on the
            // instance being returned.
            viewModel.ToggleResultIsSelected = new RelayCommand<ImportServerListResultsViewModel>((m) => { EvaluateSingleToggle(m, viewModel); });
            viewModel.ToggleOsSelected = new RelayCommand((x) => { EvaluateAllOneOperatingSystem(viewModel); });
            viewModel.ToggleAllResultsSelected = new RelayCommand((x) => { EvaluateToggleAllResults(viewModel); });
            // OK is enabled when at least one row is ticked and no ticked row has both Windows and
            // Linux cleared; for example, rows A (ticked, Windows) and B (ticked, neither) keep OK
            // disabled until B gets an OS.
            viewModel.OK = new RelayCommand((x) => viewModel.Results.FirstOrDefault(y => y.IsSelected) != null && !viewModel.Results.Any(a => a.IsSelected && !a.Linux && !a.Windows),
                (x) => { ReturnSelectedResultsToStepController(viewModel); });
            viewModel.OpenFile = new RelayCommand((x) => { SelectServerList(viewModel); });
            viewModel.Cancel = new RelayCommand((x) => { CancelAddRemote(); });
            // Both select-all commands share SelectAll; true means Windows, false means Linux.
            viewModel.SelectAllWindows = new RelayCommand((x) => { SelectAll(viewModel, true); });
            viewModel.SelectAllLinux = new RelayCommand((x) => { SelectAll(viewModel, false); });

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Removes a target from the list of validated list of hosts to communicate with
        /// </summary>
        /// <param name="targetName">The specific host value to be removed from the list</param>
        private void RemoveTarget(string targetName)
        {
            // A null name, as when an error arrives without a target, leaves the list untouched.
            if (targetName == null)
            {
                return;
            }
            // Matches the exact server name and removes only the first match; a name already
            // removed gives -1 and nothing happens, as when SetConnectionError and a later FAILED
            // status both remove the same host.
            int index = _viewModel.ValidResults.FindIndex(x => x.ServerName == targetName);
            if (index >= 0)
            {
                _viewModel.ValidResults.RemoveAt(index);
            }
        }

        /// <summary>
        /// Updates the connection status
        /// </summary>
        /// <param name="target">The target record</param>
        /// <param name="status">The connection status</param>
        public override void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            // IN_PROGRESS opens the per-host modal created in ConnectToNextTarget before the
            // status is forwarded to it.
            if (status == ConnectionStatusType.IN_PROGRESS)
            {
                OpenModal();
            }
            _connectionModal.UpdateConnectionStatus(target, status);
            // When an attempt ends the queue advances. If previous credentials were in use, the
            // attempt failed and errors are not ignored, the host stays at the head of
            // ValidResults and UsePreviousCredentials is turned off, so the next call retries that
            // host; otherwise the host is removed. Either way _failed is reset.
            if (status == ConnectionStatusType.SUCCESS || status == ConnectionStatusType.CANCELLED || status == ConnectionStatusType.FAILED)
            {
                if (CredentialsInstsance.UsePreviousCredentials && _failed && !ConnectionInstance.IgnoreErrors)
                {
                    CredentialsInstsance.UsePreviousCredentials = false;
                    _failed = false;
                }
                else
                {
                    // Removes by the name ConnectToNextTarget set as current, not by the target
                    // passed in.
                    RemoveTarget(ConnectionInstance.CurrentTarget.Name);
                    _failed = false;
                }
                ConnectToNextTarget();
            }
        }

        /// <summary>
        /// Progress text goes straight to the current per-host modal without touching the queue.
        /// </summary>
        public override void UpdateConnectionStatus(Target target, string display, int progress)
        {
            _connectionModal.UpdateConnectionStatus(target, display, progress);
        }

        public override void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            _connectionModal.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        /// <summary>
        /// Marks the attempt failed for the finished-status handler. When no retry will follow, the
        /// host is removed at once; with previous credentials in use and errors not ignored, it
        /// stays so it can be retried.
        /// </summary>
        public override void SetConnectionError(Target target, string title, string body)
        {
            _failed = true;
            if (!CredentialsInstsance.UsePreviousCredentials || ConnectionInstance.IgnoreErrors)
            {
                RemoveTarget(target?.Name);
            }
            _connectionModal.SetConnectionError(target, title, body);
        }

        /// <summary>
        /// These four members delegate to the current ConnectToServerListController, which is
        /// replaced for each host.
        /// </summary>
        public void OpenModal()
        {
            _connectionModal.OpenModal();
        }

        public void ShowDialogModal()
        {
            _connectionModal.ShowDialogModal();
        }

        public void HideModal()
        {
            _connectionModal.HideModal();
        }

        public void CloseModal()
        {
            _connectionModal.CloseModal();
        }

        /// <summary>
        /// Connects to the next valid host in the list of connections
        /// </summary>
        private void ConnectToNextTarget()
        {
            // ValidResults works as a queue: its head is the host being connected, and hosts leave
            // it only through RemoveTarget.
            if (_viewModel.ValidResults.Count > 0)
            {
                var thisResult = _viewModel.ValidResults.FirstOrDefault();
                // A row with Windows set uses WMI; any other row uses SSH.
                TargetProtocol protocol = thisResult.Windows ? TargetProtocol.WMI : TargetProtocol.SSH;
                // The first host sets the protocol; at each switch between WMI and SSH it follows,
                // and IgnoreErrors is cleared once so errors are shown again for the other OS.
                if (_lastProtocol == TargetProtocol.NONE)
                {
                    _lastProtocol = protocol;
                }
                else if (_lastProtocol != protocol)
                {
                    _lastProtocol = protocol;
                    ConnectionInstance.IgnoreErrors = false;
                }

                // The status callbacks read CurrentTarget and _connectionModal, so both are set,
                // with fresh credentials, before AddRemoteTarget.
                CredentialsInstsance.SetCurrentConnection((protocol == TargetProtocol.WMI) ? CredentialTypes.WINDOWS : CredentialTypes.LINUX);
                ConnectionInstance.SetCurrentTarget(thisResult.ServerName);
                _connectionModal = new ConnectToServerListController();
                _targetManager.AddRemoteTarget(thisResult.ServerName, protocol);
            }
            else
            {
                // With the queue empty, cluster-node auto-connect, turned off when OK started the
                // import, is turned back on and error suppression is reset.
                _targetManager.SetAutoConnectWindowsClusterNodes(true);
                ConnectionInstance.IgnoreErrors = false;
            }
        }

        private void SelectAll(ImportServerListViewModel viewModel, bool isWindows)
        {
            // Changes only ticked rows; each gets exactly one OS flag and the other cleared.
            var currentlySelected = viewModel.Results.Where(w => w.IsSelected);
            foreach (var item in currentlySelected)
            {
                item.Windows = isWindows;
                item.Linux = !isWindows;
            }
        }

        private void SelectServerList(ImportServerListViewModel thisViewModel)
        {
            // If several paths come back, the loop leaves the last one in FilePathText; no path at
            // all clears Results.
            var strList = UtilityHelper.OpenFileDialog(false, null, "*");
            if (strList != null && strList.Count() > 0)
            {
                foreach (var file in strList)
                {
                    thisViewModel.FilePathText = file;
                }
                ObservableCollection<ImportServerListResultsViewModel> results;
                results = ParseServerListFile(thisViewModel);
                thisViewModel.Results = results;
            }
            else
            {
                thisViewModel.Results = null;
            }
        }

        private static ObservableCollection<ImportServerListResultsViewModel> ParseServerListFile(ImportServerListViewModel thisViewModel)
        {
            ObservableCollection<ImportServerListResultsViewModel> results = new ObservableCollection<ImportServerListResultsViewModel>();

            // Reads line by line; empty lines are skipped and the text before the first comma
            // becomes the server name, so "web01,linux" yields web01 and a line without commas is
            // used whole. RadioGroupName counts 1, 2, 3 over the kept lines, giving each row its
            // own group name.
            using (StreamReader reader = new StreamReader(thisViewModel.FilePathText))
            {
                var resultIdx = 1;
                while (reader.Peek() >= 0)
                {
                    var line = reader.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        string[] values = line.Split(new char[] { ',' });
                        ImportServerListResultsViewModel model = new ImportServerListResultsViewModel();
                        model.ServerName = values[0];
                        model.RadioGroupName = resultIdx.ToString();
                        results.Add(model);
                        resultIdx++;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// EvaluateAllSelect is false when called from EvaluateToggleAllResults, so
        /// AllServersSelected is not recomputed in the middle of that loop.
        /// </summary>
        private void EvaluateSingleToggle(ImportServerListResultsViewModel result, ImportServerListViewModel viewModel, bool EvaluateAllSelect = true)
        {
            // Unticking clears both OS flags and the all-servers box.
            if (!result.IsSelected)
            {
                viewModel.AllServersSelected = false;
                result.Windows = false;
                result.Linux = false;
            }
            else
            {
                // A newly ticked row takes Linux only while every ticked row is Linux; otherwise
                // it gets Windows.
                if (viewModel.AllLinuxSelected)
                {
                    result.Windows = false;
                    result.Linux = true;
                }
                else
                {
                    result.Windows = true;
                    result.Linux = false;
                }

                if (EvaluateAllSelect)
                {
                    // All servers counts as selected when no row is unticked.
                    viewModel.AllServersSelected = viewModel.Results.FirstOrDefault(x => !x.IsSelected) == null;
                }
            }
            EvaluateAllOneOperatingSystem(viewModel);
        }

        /// <summary>
        /// Example: if every ticked row is Windows, AllWindowsSelected is set; if every one is
        /// Linux, AllLinuxSelected; a mix, or no ticked row, clears both. Windows is tested first.
        /// </summary>
        private void EvaluateAllOneOperatingSystem(ImportServerListViewModel viewModel)
        {
            if (viewModel.Results.Where(w => w.IsSelected).FirstOrDefault() != null)
            {
                if (viewModel.Results.Where(w => !w.Windows && w.IsSelected).Count() == 0)
                {
                    viewModel.AllWindowsSelected = true;
                    viewModel.AllLinuxSelected = false;
                    return;
                }
                else if (viewModel.Results.Where(w => !w.Linux && w.IsSelected).Count() == 0)
                {
                    viewModel.AllWindowsSelected = false;
                    viewModel.AllLinuxSelected = true;
                    return;
                }
            }
            viewModel.AllWindowsSelected = false;
            viewModel.AllLinuxSelected = false;
        }

        /// <summary>
        /// Each row is set from the header box and then re-evaluated; since AllLinuxSelected is
        /// recomputed after every row, when ticking all, the first row's OS decides the rest.
        /// Example: with AllLinuxSelected false, row 1 becomes Windows, AllLinuxSelected stays
        /// false, and every later row becomes Windows.
        /// </summary>
        private void EvaluateToggleAllResults(ImportServerListViewModel viewModel)
        {
            foreach (var result in viewModel.Results)
            {
                result.IsSelected = viewModel.AllServersSelected;
                EvaluateSingleToggle(result, viewModel, false);
            }
        }

        private void ReturnSelectedResultsToStepController(ImportServerListViewModel viewModel)
        {
            // Cluster-node auto-connect stays off while the list is processed; ConnectToNextTarget
            // turns it back on once ValidResults empties.
            _targetManager.SetAutoConnectWindowsClusterNodes(false);

            // Keeps ticked rows with an OS and sorts Windows descending, so true comes before
            // false and Windows hosts connect before Linux ones.
            viewModel.ValidResults = viewModel.Results
                .Where(w => w.IsSelected && (w.Windows || w.Linux))
                .OrderByDescending(o => o.Windows).ToList();

            // Set default view to Windows properties
            _activeDirectoryConnectionCallback.CurrentProtocol = TargetProtocol.WMI;

            // The first connection starts before this modal closes; the status callbacks start the
            // later ones.
            ConnectToNextTarget();
            _controller.CloseModal();
        }

        private void CancelAddRemote()
        {
            // Closes the import modal without calling the target manager.
            _controller.CloseModal();
        }
    }
}
