/*
 * Owns the single server-discovery view model and connects its commands to the discovery
 * controller. The constructor builds the view model once, restoring the tile or list layout from
 * the session data store, and exposes the same instance through both ViewModel and GetViewModel.
 * Disks reported for a target come in through UpdateDisks, which records whether the local machine
 * is among them and hands the rest to the injected model updater, while AddDisks keeps the
 * controller's disk list in step. StartCapture either saves an inventory file to a path chosen in
 * a save dialog or begins a timed collection. ResetViewModel clears the local-machine flag and the
 * updater's lists together.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.SyvoVel;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Dynamic;
using System.Windows.Forms;

namespace SeltaRio.Services.Collectors
{
    public class ServerDiscoveryService : BaseServerDiscoveryService
    {
        /// <summary>
        /// Key under which the tile-versus-list choice is stored in the collector session's data
        /// store; it is read at construction and written on every toggle.
        /// </summary>
        private const string SyvoVelShowTileViewUserSettingId = "SyvoVel.UserSettings.ShowTileView";

        private readonly ServerDiscoveryController _discoveryController;
        private readonly IServerDiscoveryModel _serverDiscoveryModelUpdater;
        private readonly ServerDiscoveryViewModel _viewModel;
        /// <summary>
        /// Becomes true once a target reported through UpdateDisks is the local machine, which
        /// disables AddLocalSystem; only ResetViewModel sets it back to false.
        /// </summary>
        private bool _isLocalServerAdded;

        public ServerDiscoveryService(
            ServerDiscoveryController discoveryController,
            IServerDiscoveryModel serverDiscoveryModelUpdater)
        {
            this._discoveryController = discoveryController;
            // The updater is required: a null one fails construction with ArgumentNullException
            // rather than failing later in UpdateDisks or ResetViewModel.
            this._serverDiscoveryModelUpdater = serverDiscoveryModelUpdater ?? throw new ArgumentNullException("serverDiscoveryModelUpdater");
            // The private field and the base ViewModel property refer to the same instance, so a
            // change made through either one is visible through the other.
            this._viewModel = this.GetViewModelDefaultedToTargetList();
            this.ViewModel = this._viewModel;
        }

        private ServerDiscoveryViewModel GetViewModelDefaultedToTargetList()
        {
            // The stored setting is read synchronously by waiting on the returned task's Result.
            var showTileView = AppRunner.CollectorSession.DataStore.GetData<bool>(SyvoVelShowTileViewUserSettingId).Result;
            var viewModel = new ServerDiscoveryViewModel()
            {
                ShowTileView = showTileView,
                ShowListView = !showTileView,
                ShowTargetList = true,
            };

            // Both flags are flipped together so exactly one layout stays visible, and the new
            // tile value is saved so the next session starts in the same layout.
            viewModel.SwitchTileMode = new RelayCommand(obj =>
            {
                viewModel.ShowTileView = !viewModel.ShowTileView;
                viewModel.ShowListView = !viewModel.ShowListView;
                AppRunner.CollectorSession.DataStore.SetData<bool>(SyvoVelShowTileViewUserSettingId, viewModel.ShowTileView);
            });

            viewModel.GoBack = new RelayCommand(obj =>
            {
                _discoveryController.GoBack();
            });

            // CanAddLocalSystem is the can-execute check, so the button is disabled once the local
            // machine has been added.
            viewModel.AddLocalSystem = new RelayCommand(CanAddLocalSystem, obj =>
            {
                _discoveryController.InitializeLocalSystemConnectionProcess();
            });

            viewModel.StartAddRemoteSystemModalProcess = new RelayCommand(obj =>
            {
                _discoveryController.InitializeRemoteServerConnectionProcess();
            });

            viewModel.StartActiveDirectorySearchProcess = new RelayCommand(obj =>
            {
                _discoveryController.InitializeADScanConfiguration();
            });

            viewModel.StartImportServerListProcess = new RelayCommand(obj =>
            {
                _discoveryController.InitializeImportServerList();
            });

            // Capture can run only while at least one physical server, targeted VM, Hyper-V host,
            // vCenter or other-hypervisor VM is listed.
            viewModel.StartCapture = new RelayCommand(CanStartCaptureBeEnabled, obj =>
            {
                StartCapture(_viewModel);
            });

            return viewModel;
        }

        private bool CanStartCaptureBeEnabled(object obj)
        {
            return _viewModel.PhysicalServers.Count > 0
                || _viewModel.TargetedVirtualMachines.Count > 0
                || _viewModel.HyperVs.Count > 0
                || _viewModel.VCenters.Count > 0
                || _viewModel.OtherHypervisorsVirtualMachines.Count > 0;
        }

        private bool CanAddLocalSystem(object obj)
        {
            return !_isLocalServerAdded;
        }

        public ServerDiscoveryViewModel GetViewModel()
        {
            return this._viewModel;
        }

        private void StartCapture(ServerDiscoveryViewModel viewModel)
        {
            // Inventory mode writes a file instead of starting a timed collection.
            if (viewModel.IsInventoryMode)
            {
                // IsProcessing is tested first, so while a save is running the dialog is not shown
                // again; a cancelled dialog leaves all state unchanged.
                if (!viewModel.IsProcessing && GetSaveLocation())
                {
                    viewModel.IsProcessing = true;
                    viewModel.StartCaptureButtonText = "Saving File";
                    // ExcelFileName was just set by GetSaveLocation and may end in .zip rather
                    // than .xlsx.
                    _targetManager.InventoryOutputFileName = ExcelFileName;
                    _targetManager.Options = new TargetManagerOptions() { CaptureApplications = viewModel.IncludeApplication.Value };
                    _targetManager.SaveInventory();
                }
            }
            else
            {
                // Outside inventory mode, the selected duration is stored in the app settings
                // before the current asset type begins collecting.
                AppRunner.Settings.Duration = viewModel.SelectedDuration;
                AppRunner.Settings.CurrentAssetType.BeginCollection();
            }
        }

        /// <summary>
        /// Asks the user for an output path, proposing a dated default name in the executable's
        /// folder; it returns true and sets ExcelFileName only when the dialog closes with OK.
        /// </summary>
        private bool GetSaveLocation()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "Excel Files (*.xlsx)|*.xlsx";
            string extension = ".xlsx";
            // With this toggle on, and with a vCenter that has at least one guest VM, the output
            // becomes a ZIP file instead of a single workbook.
            if (AppRunner.IsFeatureToggleEnabled("01-20_LO-9732_GUESTVMPERF_COLLECTOR_VMWAREEXCEL") && _viewModel.HasVCenter && _viewModel.HypervisorsGuestVmsCount > 0)
            {
                saveDialog.Filter = "ZIP files (*.zip)|*.zip";
                extension = ".zip";
            }
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            string date = DateTime.Now.ToString("M_d_yyyy");
            // Default file name, for example "GartaTro_3_7_2024.xlsx" when the user is
            // registered.
            string currentCollector = (MetaFileHelper.IsUnregisteredUser ? "GartaTroPE_" : "GartaTro_") + date;
            string valdafenLocation = exePath;
            string valdafenFolder = Path.GetDirectoryName(valdafenLocation);

            saveDialog.InitialDirectory = null;
            saveDialog.InitialDirectory = Path.GetDirectoryName(valdafenLocation);

            string path = Path.Combine(valdafenFolder, currentCollector + extension);
            int count = 1;
            // Adds a counter until the name is free, for example "GartaTro_3_7_2024 (1).xlsx",
            // then "(2)". Only the executable's own folder is checked.
            while (File.Exists(path))
            {
                path = Path.Combine(valdafenFolder, string.Format("{0} ({1}){2}", currentCollector, count++, extension));
            }
            string fileName = Path.GetFileName(path);

            saveDialog.FileName = fileName;

            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExcelFileName = saveDialog.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first time a local target reports disks, the local system is marked as added, and
        /// later non-local targets cannot clear that mark; the disks themselves are passed on to
        /// the model updater.
        /// </summary>
        public override void UpdateDisks(Controls.Base.WizardPanelControl stepPanel, Disk[] disks, Target target, TargetProtocol? protocol, ConnectionType connectionType)
        {
            if (!_isLocalServerAdded)
            {
                _isLocalServerAdded = target.IsLocalTarget;
            }

            _serverDiscoveryModelUpdater.UpdateServerDiscoveryViewModel(_viewModel, disks, target, protocol, connectionType);
        }

        /// <summary>
        /// Adds a view model for each disk whose handle is not yet a key (the disks a saved
        /// configuration reports); all entries go to the controller afterwards.
        /// </summary>
        protected override Dictionary<IntPtr, DiskViewModel> AddDisks(Dictionary<IntPtr, DiskViewModel> existingDisks, Disk[] disks, TargetProtocol? protocol, ConnectionType connectionType)
        {
            foreach (var disk in disks)
            {
                if (!existingDisks.ContainsKey(disk.Handle))
                {
                    existingDisks.Add(disk.Handle, new DiskViewModel { Disk = disk, ServerViewModel = new ServerViewModel { Protocol = protocol, ConnectionType = connectionType } });
                }
            }

            // Select is deferred, so the controller receives a live projection over this
            // dictionary, and entries added to it later appear when the projection is enumerated.
            _discoveryController.Disks = existingDisks.Select(x => x.Value);
            return existingDisks;
        }

        /// <summary>
        /// Base state is reset first; then the local flag is cleared so AddLocalSystem becomes
        /// available again, and the updater empties the view model's lists.
        /// </summary>
        public override void ResetViewModel()
        {
            base.ResetViewModel();
            _isLocalServerAdded = false;
            _serverDiscoveryModelUpdater.ResetServerDiscoveryViewModel(_viewModel);
        }
    }
}
