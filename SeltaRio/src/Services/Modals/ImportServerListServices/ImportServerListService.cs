/*
 * Drives a dialog that imports host names from a file, lets the user tick servers and mark each as
 * Windows or Linux, and then connects to the chosen servers one at a time. GetViewModel wires
 * every button and checkbox to helpers that keep the row flags and the select-all flags
 * consistent. On OK, the ticked rows go into ValidResults with Windows first, and the first
 * connection starts. Each final status removes the finished host and starts the next, until the
 * list is empty.
 */
using DotNetPLog;
using SeltaRio.Controllers.ImportServerListControllers;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ImportServerListViewModels;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Next;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Policy;
using System.Text;

using SeltaRio.Models.ViewModels.Entities;
namespace SeltaRio.Services.Modals.ImportServerListServices
{
    /// <summary>
    /// Acts both as the import dialog's service and as the connection modal for the target manager.
    /// Status and modal calls are forwarded to the current ConnectToServerListController.
    /// </summary>
    public sealed class ImportServerListService : ConnectionServiceBase<ImportServerListController, ImportServerListViewModel>, IConnectionControllerModal
    {
        private IActiveDirectoryConnectionCallback _activeDirectoryConnectionCallback;

        private ConnectionHelper ConnectionInstance => SingeltonBase<ConnectionHelper>.Instance;

        private CredentialsHelper CredentialsInstsance => SingeltonBase<CredentialsHelper>.Instance;

        /// <summary>
        /// Replaced by a new controller before each host connects, so every host gets its own
        /// progress modal.
        /// </summary>
        private ConnectToServerListController _connectionModal = new ConnectToServerListController();

        /// <summary>
        /// Starts as None and is set from the first host that connects, then again at each switch.
        /// Each later host is compared with it to detect a switch between WMI and SSH.
        /// </summary>
        private TargetProtocol _lastProtocol;

        /// <summary>
        /// Set by SetConnectionError and read when a connection ends, to choose between removing
        /// the current host and resetting the flags.
        /// </summary>
        private bool _failed;

        public ImportServerListService(ImportServerListController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback) : base(controller)
        {
            _activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        #region View Model

        public ImportServerListViewModel GetViewModel()
        {
            var viewModel = new ImportServerListViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.AddNodeTitle),
                Notes = Strings.GetString(Strings.StringIndex.AddNodeNotes),
                FileButtonText = Strings.GetString(Strings.StringIndex.SelectDiscoveryCsv),
                FilePathText = null,
                ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.Hostname),
                WindowsColumnHeader = Strings.GetString(Strings.StringIndex.Windows),
                LinuxColumnHeader = Strings.GetString(Strings.StringIndex.Linux),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel)
            };

            // Setting Actions Commands for Model

            Action<ImportServerListResultsViewModel> singleToggleAction = (ImportServerListResultsViewModel m) =>
            {
                EvaluateSingleToggle(m, viewModel);
            };

            viewModel.ToggleResultIsSelected = new RelayCommand<ImportServerListResultsViewModel>(singleToggleAction);

            Action<object> toggleOsSelect = x =>
            {
                EvaluateAllOneOperatingSystem(viewModel);
            };

            viewModel.ToggleOsSelected = new RelayCommand(toggleOsSelect);

            Action<object> toggleResultSelect = x =>
            {
                EvaluateToggleAllResults(viewModel);
            };

            viewModel.ToggleAllResultsSelected = new RelayCommand(toggleResultSelect);

            // OK is enabled only if at least one row is ticked and no ticked row has neither
            // Windows nor Linux set. For example, ticked srv1 marked Windows and unticked srv2
            // allows OK.
            Predicate<object> okPredicate = x =>
            {
                var firstResultSelected = viewModel.Results.FirstOrDefault(y => y.IsSelected);

                if (firstResultSelected == null)
                {
                    return false;
                }

                var result = viewModel.Results.Any(a => a.IsSelected && a.Linux == false && a.Windows == false);

                return !result;
            };

            Action<object> okAction = x =>
            {
                ReturnSelectedResultsToStepController(viewModel);
            };

            viewModel.OK = new RelayCommand(okPredicate, okAction);

            // Selected client file and assign array to ObservableCollection

            Action<object> openFile = x =>
            {
                SelectServerList(viewModel);
            };

            viewModel.OpenFile = new RelayCommand(openFile);

            // Call back function

            Action<object> cancel = x =>
            {
                CancelAddRemote();
            };

            viewModel.Cancel = new RelayCommand(cancel);

            // SelectAll with true marks the ticked rows as Windows; with false it marks them as
            // Linux.
            Action<object> selectAllWindows = x =>
                        {
                            SelectAll(viewModel, true);
                        };

            viewModel.SelectAllWindows = new RelayCommand(selectAllWindows);

            Action<object> selectAllLinux = x =>
            {
                SelectAll(viewModel, false);
            };

            viewModel.SelectAllLinux = new RelayCommand(selectAllLinux);

            _viewModel = viewModel;

            return viewModel;
        }

        #endregion

        /// <summary>
        /// Removes the first ValidResults row whose ServerName matches. This removal is how the
        /// chain moves on to the next host. A null or unknown name leaves the list unchanged.
        /// </summary>
        private void RemoveTarget(string targetName)
        {
            if (targetName is null)
            {
                return;
            }

            int index = _viewModel.ValidResults.FindIndex(x => x.ServerName == targetName);

            if (index >= 0)
            {
                _viewModel.ValidResults.RemoveAt(index);
            }
        }

        #region Controller Functions

        public override void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            if (status == ConnectionStatusType.IN_PROGRESS)
            {
                // IN_PROGRESS opens the progress modal before the status is forwarded to it.
                this.OpenModal();
            }

            _connectionModal.UpdateConnectionStatus(target, status);

            if (status == ConnectionStatusType.SUCCESS || status == ConnectionStatusType.CANCELLED || status == ConnectionStatusType.FAILED)
            {
                // The current host is removed unless three conditions all hold: previous
                // credentials were in use, a failure was recorded, and errors are not ignored. In
                // that case, previous credentials are switched off instead. _failed is cleared
                // either way.
                if (!CredentialsInstsance.UsePreviousCredentials || !_failed || ConnectionInstance.IgnoreErrors)
                {
                    RemoveTarget(ConnectionInstance.CurrentTarget.Name);
                    _failed = false;
                }
                else
                {
                    CredentialsInstsance.UsePreviousCredentials = false;
                    _failed = false;
                }
                // Calling this after every final status is what chains the hosts one after
                // another; the chain stops once ValidResults is empty.
                ConnectToNextTarget();
            }
        }
        public override void UpdateConnectionStatus(Target target, string display, int progress)
        {
            _connectionModal.UpdateConnectionStatus(target, display, progress);
        }

        public override void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            _connectionModal.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public override void SetConnectionError(Target target, string title, string body)
        {
            // The flag is set before the final status arrives, so the branch above can see that
            // this connection failed.
            _failed = true;
            if (!CredentialsInstsance.UsePreviousCredentials || ConnectionInstance.IgnoreErrors)
            {
                RemoveTarget(target?.Name);
            }
            _connectionModal.SetConnectionError(target, title, body);
        }

        public void OpenModal() => _connectionModal.OpenModal();

        public void ShowDialogModal() => _connectionModal.ShowDialogModal();

        public void HideModal() => _connectionModal.HideModal();

        public void CloseModal() => _connectionModal.CloseModal();

        #endregion

        // Helper Functions

        private void ConnectToNextTarget()
        {
            // Hosts are taken from the front of ValidResults, and the Windows-first ordering means
            // WMI hosts connect before SSH hosts.
            if (_viewModel.ValidResults.Count > 0)
            {
                var target = _viewModel.ValidResults.FirstOrDefault();
                TargetProtocol protocol = (target.Windows ? TargetProtocol.WMI : TargetProtocol.SSH);
                // The first host sets _lastProtocol. When a later host's protocol differs,
                // IgnoreErrors is reset once and _lastProtocol follows; for example, a WMI host
                // followed by two SSH hosts clears it before the first SSH host only.
                if (_lastProtocol == TargetProtocol.None)
                {
                    _lastProtocol = protocol;
                }
                else if (_lastProtocol != protocol)
                {
                    _lastProtocol = protocol;
                    ConnectionInstance.IgnoreErrors = false;
                }
                // WMI uses domain credentials and SSH uses local-host credentials. The current
                // target and a fresh modal are set before AddRemoteTarget, so status callbacks
                // read CurrentTarget for this host.
                CredentialsInstsance.SetCurrentConnection((protocol == TargetProtocol.WMI) ? CredentialTypes.DomainCreds : CredentialTypes.LocalHostCreds);
                ConnectionInstance.SetCurrentTarget(target.ServerName);
                _connectionModal = new ConnectToServerListController();
                _targetManager.AddRemoteTarget(target.ServerName, protocol);
            }
            else
            {
                // Once the list is empty, cluster auto-connect, which was turned off on OK, is
                // switched back on and IgnoreErrors is reset.
                _targetManager.SetAutoConnectWindowsClusterNodes(true);
                ConnectionInstance.IgnoreErrors = false;
            }
        }

        /// <summary>
        /// Sets the two header flags as opposites and applies the chosen OS to ticked rows only;
        /// unticked rows are left unchanged.
        /// </summary>
        private void SelectAll(ImportServerListViewModel viewModel, bool isWindows)
        {
            viewModel.AllWindowsSelected = isWindows;
            viewModel.AllLinuxSelected = !isWindows;

            foreach (var result in viewModel.Results.Where(result => result.IsSelected))
            {
                result.Windows = isWindows;
                result.Linux = !isWindows;
            }
        }

        private void SelectServerList(ImportServerListViewModel thisViewModel)
        {
            string[] filePath = UtilityHelper.OpenFileDialog(false, null, "*");
            if (filePath != null && filePath.Count() > 0)
            {
                // Only the last path returned is kept. Cancelling the dialog clears Results.
                foreach (string file in filePath)
                {
                    thisViewModel.FilePathText = file;
                }
                ObservableCollection<ImportServerListResultsViewModel> results = ParseServerListFile(thisViewModel);
                thisViewModel.Results = results;
            }
            else
            {
                thisViewModel.Results = null;
            }
        }

        /// <summary>
        /// Skips empty lines and takes the text before the first comma as the host name. Each row
        /// gets RadioGroupName from a counter that starts at 1. For example, the lines 'srv1,x', ''
        /// and 'srv2' give srv1 in group 1 and srv2 in group 2.
        /// </summary>
        private static ObservableCollection<ImportServerListResultsViewModel> ParseServerListFile(ImportServerListViewModel thisViewModel)
        {
            ObservableCollection<ImportServerListResultsViewModel> results = new ObservableCollection<ImportServerListResultsViewModel>();
            using (StreamReader reader = new StreamReader(thisViewModel.FilePathText))
            {
                int count = 1;
                while (reader.Peek() >= 0)
                {
                    string row = reader.ReadLine();
                    if (!string.IsNullOrEmpty(row))
                    {
                        string[] columns = row.Split(',');
                        ImportServerListResultsViewModel result = new ImportServerListResultsViewModel();
                        result.ServerName = columns[0];
                        result.RadioGroupName = count.ToString();
                        results.Add(result);
                        count++;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Unticking clears both OS flags and the all-servers flag. Ticking sets Linux if the Linux
        /// header is set, and Windows otherwise. The all-servers recount is skipped when
        /// EvaluateToggleAllResults calls this, because that method sets the flag itself.
        /// </summary>
        private void EvaluateSingleToggle(ImportServerListResultsViewModel result, ImportServerListViewModel viewModel, bool EvaluateAllSelect = true)
        {
            if (!result.IsSelected)
            {
                viewModel.AllServersSelected = false;
                result.Windows = false;
                result.Linux = false;
            }
            else
            {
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
                    viewModel.AllServersSelected = !viewModel.Results.Any(x => !x.IsSelected);

                }
            }

            EvaluateAllOneOperatingSystem(viewModel);
        }

        /// <summary>
        /// When every ticked row is Windows, only the Windows header is set; when every ticked row
        /// is Linux, only the Linux header is set. A mix clears both headers, and with nothing
        /// ticked they stay as they were. For example, ticked rows marked Windows and Linux give
        /// both false.
        /// </summary>
        private void EvaluateAllOneOperatingSystem(ImportServerListViewModel viewModel)
        {
            var firstSelected = viewModel.Results.Where(w => w.IsSelected).FirstOrDefault();

            if (firstSelected != null)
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

            var firstAnySelected = viewModel.Results.Where(result => result.IsSelected).FirstOrDefault();
            
            if (firstAnySelected == null)
            {
                return;
            }
            viewModel.AllWindowsSelected = false;
            viewModel.AllLinuxSelected = false;
        }

        /// <summary>
        /// Copies AllServersSelected onto every row, then clears both OS headers if everything was
        /// unticked, or recomputes them from the rows otherwise.
        /// </summary>
        private void EvaluateToggleAllResults(ImportServerListViewModel viewModel)
        {
            foreach (var result in viewModel.Results)
            {
                result.IsSelected = viewModel.AllServersSelected;
                EvaluateSingleToggle(result, viewModel, false);
            }

            if (!viewModel.AllServersSelected)
            {
                viewModel.AllWindowsSelected = false;
                viewModel.AllLinuxSelected = false;
            }
            else
            {
                EvaluateAllOneOperatingSystem(viewModel);
            }
        }

        /// <summary>
        /// Cluster auto-connect stays off while the listed hosts connect. OrderByDescending on the
        /// Windows bool puts Windows rows first, and rows without an OS are dropped. The first
        /// connection starts before this dialog closes.
        /// </summary>
        private void ReturnSelectedResultsToStepController(ImportServerListViewModel viewModel)
        {

            _targetManager.SetAutoConnectWindowsClusterNodes(false);
            viewModel.ValidResults = viewModel.Results.Where(w => w.IsSelected && (w.Windows || w.Linux)).OrderByDescending(o => o.Windows).ToList();
            _activeDirectoryConnectionCallback.CurrentProtocol = TargetProtocol.WMI;
            ConnectToNextTarget();
            _controller.CloseModal();
        }

        private void CancelAddRemote()
        {
            _controller.CloseModal();
        }

    }
}
