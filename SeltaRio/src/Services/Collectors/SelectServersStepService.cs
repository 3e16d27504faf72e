/*
 * Backs the select-servers step of server discovery. It builds the step's view model with
 * localized labels and relay commands, and keeps ViewModel.Disks in step with the target manager
 * and the connection targets. The local, remote, directory search, import and back commands hand
 * off to the step controller. Selection and removal commands work on ViewModel.Disks directly:
 * selecting a server also marks its local disks, and removing takes disks out of the list, every
 * connection target and the target manager. AddDisks merges reported disks by handle and
 * republishes them to the controller, and the commands exist only after GetViewModel has run.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows.Collectors.SyvoVel;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace SeltaRio.Services.Collectors
{
    public class SelectServersStepService : BaseServerDiscoveryService
    {
        private SelectServersStepController _stepController;
        private ConnectionHelper ConnectionInstance => ConnectionHelper.Instance;

        public SelectServersStepService(SelectServersStepController stepController)
        {
            _stepController = stepController;
            // The target manager reports discovery to the step controller through this callback.
            _targetManager.ServerDiscoveryCallback = stepController;
            // Counts start at zero, the target list is shown and the installed-applications option
            // starts checked.
            ViewModel = new SelectServersStepViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.SELECT_SERVERS_STEP),
                AddRemoteServerButtonText = Strings.GetString(Strings.StringIndex.ADD_REMOTE_SYSTEM),
                AddLocalSystemButtonText = Strings.GetString(Strings.StringIndex.ADD_LOCAL_SYSTEM),
                SearchADButtonText = Strings.GetString(Strings.StringIndex.SEARCH_ACTIVE_DIRECTORY),
                ImportServerListText = Strings.GetString(Strings.StringIndex.IMPORT_SERVER_LIST),
                ServerDiskColumnHeader = Strings.GetString(Strings.StringIndex.SERVER_OR_DISK),
                ServerTypeColumnHeader = Strings.GetString(Strings.StringIndex.SERVER_TYPE),
                OperatingSystemColumnHeader = Strings.GetString(Strings.StringIndex.OPERATING_SYSTEM),
                CpuCountColumnHeader = Strings.GetString(Strings.StringIndex.CPU_COUNT),
                LocalDiskGroupText = Strings.GetString(Strings.StringIndex.LOCAL_DISK),
                SharedDiskGroupText = Strings.GetString(Strings.StringIndex.SHARED_DISK),
                NoTargetsText = Strings.GetString(Strings.StringIndex.NO_SERVERS_OR_DISKS_ARE_IN_THE_LIST),
                RemoveButtonText = Strings.GetString(Strings.StringIndex.REMOVE_SELECTED_ITEM),
                BackButtonText = Strings.GetString(Strings.StringIndex.BACK),
                DurationDropDownLabel = Strings.GetString(Strings.StringIndex.DURATION),
                ShowTargetList = true,

                PhysicalMachinesText = Strings.GetString(Strings.StringIndex.PHYSICAL_MACHINES),
                PhysicalMachinesCount = 0,
                HypervisorsText = Strings.GetString(Strings.StringIndex.HYPERVISORS),
                HypervisorsCount = 0,
                VirtualMachinesText = Strings.GetString(Strings.StringIndex.VIRTUAL_MACHINES),
                VirtualMachinesCount = 0,
                GuestVMText = Strings.GetString(Strings.StringIndex.GUEST_VMS),
                DiskText = Strings.GetString(Strings.StringIndex.DISKS),
                DiskCount = 0,
                ClusterDiskText = Strings.GetString(Strings.StringIndex.CLUSTER_DISKS),
                ClusterDiskCount = 0,
                TargetCountSelected = Strings.GetString(Strings.StringIndex.TARGET_SELECTED),

                IncludeApplication = new Utility.CustomObjects.NotifyObject<bool>() { Value = true },
                IncludeApplicationText = "Include list of installed applications (will increase file size)",
                PromptIncludeApplication = new Utility.CustomObjects.NotifyObject<bool>(),
                GuestVMPerfDuration = new Utility.CustomObjects.NotifyObject<string>()
            };
        }

        public SelectServersStepViewModel GetViewModel()
        {
            // The guest VM performance duration shows only when the feature is on, the collection
            // is SyvoVel and the run is not inventory-only.
            ViewModel.ShowGuestVMPerfDuration = IsGuestVmPerfEnabled
                                                && AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel
                                                && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode;

            // This runs on every call, so asking for the view model again refreshes the guest VM
            // performance state and rebuilds every command below.
            UpdateGuestVMsPerformance();

            // The command is disabled once any listed disk came from a LOCAL connection, so the
            // local system can be added only while none of its disks are listed.
            Predicate<object> addLocalSystemCanExecute = x => !HasLocalSystemBeenAdded(ViewModel.Disks);
            Action<object> addLocalSystem = x =>
            {
                AddLocalSystem();
            };
            ViewModel.AddLocalSystem = new RelayCommand(addLocalSystemCanExecute, addLocalSystem);

            Action<object> startAddRemoteSystemModalProcess = x =>
            {
                _stepController.InitializeRemoteServerConnectionProcess();
            };
            ViewModel.StartAddRemoteSystemModalProcess = new RelayCommand(startAddRemoteSystemModalProcess);

            Action<object> startActiveDirectorySearchProcess = x =>
            {
                _stepController.InitializeADScanConfiguration();
            };
            ViewModel.StartActiveDirectorySearchProcess = new RelayCommand(startActiveDirectorySearchProcess);

            Action<object> startServerListProcess = x =>
            {
                _stepController.InitializeImportServerList();
            };
            ViewModel.StartImportServerListProcess = new RelayCommand(startServerListProcess);

            // The parameter is a CollectionViewGroup from the grouped list; the command is enabled
            // only when that group's server belongs to a disk currently in ViewModel.Disks.
            Predicate<object> selectServerCanExecute = x => ServerExistsInDataContext(ViewModel, GetServerFromCollectionViewGroupItem(x));
            Action<object> selectServer = x =>
            {
                SelectServer(ViewModel, GetServerFromCollectionViewGroupItem(x));
            };
            ViewModel.SelectServer = new RelayCommand<object>(selectServerCanExecute, selectServer);

            Action<DiskViewModel> selectDisk = model =>
            {
                SelectDisk(ViewModel, model);
            };
            ViewModel.SelectDisk = new RelayCommand<DiskViewModel>(selectDisk);

            // Capture needs at least one disk; a null list, as left by ResetDisks, disables it.
            Predicate<object> startCaptureCanExecute = x => ViewModel.Disks != null && ViewModel.Disks.Count > 0;
            Action<object> startCapture = x =>
            {
                StartCapture(ViewModel);
            };
            ViewModel.StartCapture = new RelayCommand(startCaptureCanExecute, startCapture);

            // Remove is enabled when either a disk or a server row is selected; RemoveSelectedItem
            // handles both cases.
            Predicate<object> removeDisksCanExecute = x => FoundSelectedItem(ViewModel);
            Action<object> removeDisks = x =>
            {
                RemoveSelectedItem(ViewModel);
            };
            ViewModel.RemoveDisks = new RelayCommand(removeDisksCanExecute, removeDisks);

            Action<object> goBack = x =>
            {
                _stepController.GoBack();
            };
            ViewModel.GoBack = new RelayCommand(goBack);

            return ViewModel;
        }

        /// <summary>
        /// Clears the disks held by the panel's data context
        /// </summary>
        public void ResetDisks(SelectServersStepControl panel)
        {
            // A panel whose DataContext is any other type is left untouched; every check in this
            // class treats a null Disks list like an empty one.
            if (panel.DataContext is SelectServersStepViewModel)
            {
                SelectServersStepViewModel model = (SelectServersStepViewModel)panel.DataContext;
                if (model.Disks != null)
                {
                    model.Disks = null;
                }
            }
        }
        
        private bool HasLocalSystemBeenAdded(ObservableCollection<DiskViewModel> disks)
        {
            if (disks == null || disks.Count < 1)
            {
                return false;
            }

            // This reads ServerViewModel without a null check; AddDisks gives each disk model it
            // creates a ServerViewModel.
            return disks.FirstOrDefault(x => x.ServerViewModel.ConnectionType == ConnectionType.LOCAL) != null;
        }

        private void AddLocalSystem()
        {
            _stepController.InitializeLocalSystemConnectionProcess();
        }

        private void SelectDisk(SelectServersStepViewModel model, DiskViewModel selectedDisk)
        {
            if (model == null || model.Disks == null || model.Disks.Count < 1)
            {
                return;
            }

            // Only one disk stays selected, because all disk flags and server flags are cleared
            // before this disk is flagged.
            ClearSelectedItems(model.Disks);
            selectedDisk.IsSelected = true;
        }

        private void SelectServer(SelectServersStepViewModel model, Server selectedServer)
        {
            if (model == null || model.Disks == null || model.Disks.Count < 1)
            {
                return;
            }

            var disks = model.Disks;
            // Clearing first means selecting a server drops any earlier disk or server selection,
            // even when no match is found below.
            ClearSelectedItems(disks);

            var serverViewModels = disks.Select(x => x.ServerViewModel);
            if (serverViewModels == null || serverViewModels.Count() < 1)
            {
                return;
            }

            // The match uses ServerViewModel.Server compared with ==. Each disk model has its own
            // ServerViewModel, so only the first matching disk's server view model is flagged.
            var currentServer = serverViewModels.FirstOrDefault(x => x.Server == selectedServer);
            if (currentServer == null)
            {
                return;
            }

            currentServer.IsSelected = true;
            // Disks is reassigned with a new collection after each round of flag changes, here and
            // again at the end.
            model.Disks = new ObservableCollection<DiskViewModel>(disks);

            disks = model.Disks;
            if (model.LocalDisks == null || model.LocalDisks.Count < 1)
            {
                return;
            }

            // Disks of the selected server whose Disk.Id also appears in LocalDisks are flagged
            // too. For example, server S with disks 1, 2 and 3, and LocalDisks holding 1 and 3,
            // ends with S, disk 1 and disk 3 selected.
            var localDiskIds = model.LocalDisks.Select(x => x.Disk.Id);
            foreach (DiskViewModel disk in disks)
            {
                if (disk.ServerViewModel.Server.Id == selectedServer.Id && localDiskIds.Contains(disk.Disk.Id))
                {
                    disk.IsSelected = true;
                }
            }
            model.Disks = new ObservableCollection<DiskViewModel>(disks);
        }

        private bool ServerExistsInDataContext(SelectServersStepViewModel viewModel, Server server)
        {
            if (viewModel == null || viewModel.Disks == null || viewModel.Disks.Count < 1)
            {
                return false;
            }

            // Entries without a Disk or a Server are ignored; the server is compared with ==,
            // which is reference identity unless Server overloads it.
            var diskModelsWithServers = viewModel.Disks.Where(x => x.Disk != null && x.Disk.Server != null);
            if (diskModelsWithServers == null || diskModelsWithServers.Count() < 1)
            {
                return false;
            }

            return viewModel.Disks.FirstOrDefault(model => model.Disk != null && model.Disk.Server != null && model.Disk.Server == server) != null;
        }
        
        /// <summary>
        /// Merges newly reported disks into the map keyed by native Handle. A handle already
        /// present keeps its existing model, so a repeated report adds nothing. Each new model gets
        /// a ServerViewModel stamped with the given protocol and connection type.
        /// </summary>
        protected override Dictionary<IntPtr, DiskViewModel> AddDisks(Dictionary<IntPtr, DiskViewModel> existingDisks, Disk[] disks, TargetProtocol? protocol, ConnectionType connectionType)
        {
            for (int i = 0; i < disks.Length; i++)
            {
                if (!existingDisks.ContainsKey(disks[i].Handle))
                {
                    DiskViewModel model = new DiskViewModel();
                    model.Disk = disks[i];

                    if (model.ServerViewModel == null)
                    {
                        model.ServerViewModel = new ServerViewModel();
                    }

                    model.ServerViewModel.Protocol = protocol;
                    model.ServerViewModel.ConnectionType = connectionType;
                    existingDisks.Add(disks[i].Handle, model);
                }
            }

            // The controller gets a deferred LINQ query over the dictionary values, so each later
            // enumeration reflects what this dictionary holds at that time.
            _stepController.Disks = existingDisks.Select(x => x.Value);
            return existingDisks;
        }

        private void RemoveSelectedItem(SelectServersStepViewModel viewModel)
        {
            if (viewModel == null || viewModel.Disks == null || viewModel.Disks.Count < 1)
            {
                return;
            }

            // Server removal runs first. SelectDisk clears server flags, and SelectServer flags
            // only one server and its own disks. So either all of that server's disks go here and
            // no flagged disk remains, or no server is flagged and the single selected disk is
            // removed below.
            viewModel.Disks = RemoveServer(viewModel.Disks);
            DiskViewModel selectedDisk = viewModel.Disks.FirstOrDefault(x => x.IsSelected);
            if (selectedDisk != null)
            {
                viewModel.Disks = RemoveDisk(viewModel.Disks, selectedDisk);
                return;
            }
        }

        private ObservableCollection<DiskViewModel> RemoveDisk(ObservableCollection<DiskViewModel> disks, DiskViewModel selectedDisk)
        {
            // RemoveSelectedItem calls this only with a non-null, selected disk, so the
            // empty-collection branch is not reached from there.
            if (disks == null || disks.Count < 1 || selectedDisk == null || !selectedDisk.IsSelected)
            {
                return new ObservableCollection<DiskViewModel>();
            }

            disks.Remove(selectedDisk);

            var disk = new Disk[] { selectedDisk.Disk };
            // The disk is taken out of every connection target and the target manager, not only
            // out of the displayed list.
            ConnectionInstance.Targets.ForEach(x => x.RemoveDisks(disk));

            _targetManager.RemoveDisks(disk);
            UpdateGuestVMsPerformance();
            return new ObservableCollection<DiskViewModel>(disks);
        }

        private ObservableCollection<DiskViewModel> RemoveServer(ObservableCollection<DiskViewModel> disks)
        {
            if (disks == null || disks.Count < 1)
            {
                return disks;
            }

            // The first disk whose server view model is flagged identifies the server. Removal
            // then goes by Server.Id, so every disk of that server is removed, not just the
            // flagged one.
            var selectedServer = disks.FirstOrDefault(x => x.ServerViewModel.IsSelected);
            if (selectedServer == null)
            {
                return disks;
            }

            var selectedServerId = selectedServer.Disk.Server.Id;
            // With the guest VM performance feature on, the removed server's own flag is switched
            // off before its disks are dropped.
            if (IsGuestVmPerfEnabled)
            {
                selectedServer.Disk.Server.IsGuestVMPerfEnabled = false;
            }
            var serversToDelete = disks.Where(x => x.Disk.Server.Id == selectedServerId).ToList();

            if (serversToDelete != null && serversToDelete.Count > 0)
            {
                Disk[] diskArray = serversToDelete.Select(x => x.Disk).ToArray();

                _targetManager.RemoveDisks(diskArray);
                ConnectionInstance.Targets.ForEach(x => x.RemoveDisks(diskArray));
            }

            // Removing from the original collection while iterating the separate ToList copy
            // avoids changing the collection being enumerated.
            foreach (var server in serversToDelete)
            {
                disks.Remove(server);
            }
            UpdateGuestVMsPerformance();
            return new ObservableCollection<DiskViewModel>(disks);
        }

        private Server GetServerFromCollectionViewGroupItem(object parameter)
        {
            // Any parameter other than a group row yields null; ServerExistsInDataContext then
            // finds no disk with a null server, so the select command stays disabled.
            if (parameter == null || !(parameter is CollectionViewGroup))
            {
                return null;
            }

            CollectionViewGroup group = (CollectionViewGroup)parameter;
            if (group == null || group.Items == null || group.Items.Count < 1 || !(group.Items[0] is DiskViewModel))
            {
                return null;
            }

            // The first item stands for the whole group, so a group holding disks A and B of
            // server S yields S.
            DiskViewModel selectedDisk = (DiskViewModel)group.Items[0];
            if (selectedDisk == null)
            {
                return null;
            }

            return selectedDisk.Disk.Server;
        }

        private void ClearSelectedItems(ObservableCollection<DiskViewModel> disks)
        {
            if (disks == null || disks.Count < 1)
            {
                return;
            }

            // Both the disk flag and its server view model flag are reset on each entry, so
            // afterwards nothing in the list counts as selected.
            foreach (DiskViewModel model in disks)
            {
                model.IsSelected = false;
                model.ServerViewModel.IsSelected = false;
            }
        }

        private bool FoundSelectedItem(SelectServersStepViewModel viewModel)
        {
            if (viewModel == null || viewModel.Disks == null || viewModel.Disks.Count < 1)
            {
                return false;
            }

            // A selected disk is enough; otherwise any disk whose server view model is flagged
            // counts as a selected server.
            if (viewModel.Disks.FirstOrDefault(x => x.IsSelected) != null)
            {
                return true;
            }

            var serverViewModels = viewModel.Disks.Select(x => x.ServerViewModel);
            if (serverViewModels == null || serverViewModels.Count() < 1)
            {
                return false;
            }

            return serverViewModels.FirstOrDefault(x => x.IsSelected) != null;
        }
    }
}
