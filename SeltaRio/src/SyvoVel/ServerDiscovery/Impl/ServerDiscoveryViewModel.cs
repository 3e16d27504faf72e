/*
 * Backs the server-discovery wizard page. It turns the discovery model's server collections into
 * sorted, grouped display collections and exposes the counts, visibility flags and commands the
 * view binds to. Commands open modal dialogs (login, remote server, import list, directory scan,
 * cluster selection) and ask the model to discover targets. The model's CollectionChanged events
 * then flow back into the handlers here, which rebuild the displayed lists and raise
 * PropertyChanged only for values that actually changed. IsProcessing is the shared busy flag
 * checked by every command, and Dispose undoes the subscriptions that Initialize makes.
 */
using DotNetPLog;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Controls.Base;
using SeltaRio.Controls.Modals.ProgressBar;
using SeltaRio.Models.Commands;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.SyvoVel.ADConnectionsProgress;
using SeltaRio.SyvoVel.ADScanConfiguration;
using SeltaRio.SyvoVel.ADSearchResults;
using SeltaRio.SyvoVel.ImportServerList;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.RemoteServerConnection;
using SeltaRio.SyvoVel.RetryErrorMessage;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using Server = GartaTro.SyvoVel.DomainObjects.Server;
using GartaTro.SyvoVel.DomainObjects.Exceptions;
using GartaTro.SyvoVel.DomainObjects.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ModalButtonType = GartaTro.Collector.Common.ModalButtonType;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using StringIndex = DotNetPLog.Strings.StringIndex;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    /// <summary>
    /// Implements IServerDiscoveryViewModel. Every dialog is shown modally and registered on
    /// _appRunner's window stack only while it is open. Each method that shows a dialog pairs
    /// AddWindowToStack with RemoveWindowFromStack before closing it, and any new dialog code
    /// should keep that pairing.
    /// </summary>
    public class ServerDiscoveryViewModel : IServerDiscoveryViewModel
    {
        /// <summary>
        /// Protocol keys passed as strings to LoadRemoteServer. Saved-settings target types are
        /// used directly as these keys, so any value other than "ssh" or "vcenter" is handled as a
        /// Windows (WMI) target. WINDOWS_COMMUNICATION_PROTOCOL also serves as the substring
        /// searched for in operating-system names when Windows servers are counted.
        /// </summary>
        private const string WINDOWS_COMMUNICATION_PROTOCOL = "windows";
        private const string SSH_COMMUNICATION_PROTOCOL = "ssh";
        private const string VCENTER_COMMUNICATION_PROTOCOL = "vcenter";
        /// <summary>
        /// Returned by AddRemoteSystemButtonClicked when the remote dialog reports neither SSH nor
        /// WMI. LoadRemoteServer has no branch for this key, so it would fall through to the WMI
        /// path.
        /// </summary>
        private const string NONE_COMMUNICATION_PROTOCOL = "none";

        /// <summary>
        /// Owns the discovered servers. Its collections are the single source that the
        /// CollectionChanged handlers below mirror into this class's display collections.
        /// </summary>
        private readonly IServerDiscoveryModel _model;
        /// <summary>
        /// Shared collector configuration. Its UploadOption decides inventory mode, and
        /// OnStartCapture writes the capture start time and duration back into it.
        /// </summary>
        private readonly ISyvoVelConfigModel _syvoVelConfig;
        private readonly IProgressBarModalFactory _progressBarModalFactory;
        private readonly IRemoteServerConnectionModalFactory _remoteServerConnectionModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly ISaveFileDialog _saveFileDialog;
        /// <summary>
        /// Besides building login dialogs, both credential factories hold the cached username and
        /// password that later connections, imports and cluster siblings reuse without prompting.
        /// LoadRemoteServer writes the cache into both factories, so either protocol can reuse the
        /// last credentials entered.
        /// </summary>
        private readonly ILoginCredentialsModalFactory _loginCredentialsModalFactory;
        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
        private readonly IHypervisorDiscoveryViewModelFactory _hypervisorDiscoveryViewModelFactory;
        private readonly IRetryErrorMessageFactory _retryErrorMessageModalFactory;
        private readonly ITrace _logger;
        private readonly IVSphereInfrastructureSelectionModalFactory _vSphereInfrastructureSelectionModalFactory;
        private readonly IImportServerListModalFactory _importServerListModalFactory;
        private readonly IMessageDialog _messageDialog;
        private readonly IADScanConfigurationModalFactory _adScanConfigurationModalFactory;
        private readonly IADSearchResultsModalFactory _adSearchResultsModalFactory;
        private readonly IADConnectionsProgressModalFactory _adConnectionsProgressModalFactory;

        private string _startCaptureButtonText;
        /// <summary>
        /// Mirrors whether the configured upload option is inventory mode. Assigning it through the
        /// property also changes the start button's text via SelfPropertyChanged.
        /// </summary>
        private bool _isInventoryMode;
        /// <summary>
        /// Set once the local machine has been discovered. It disables the AddLocalSystem command
        /// until GoBack clears it.
        /// </summary>
        private bool _localSystemAdded;
        /// <summary>
        /// Guards OnViewVisibilityChanged so saved targets are replayed only once each time the
        /// page is shown. It is cleared whenever the view collapses or no saved settings exist.
        /// </summary>
        private bool _loadedSavedSettings;

        /// <summary>
        /// Single backing field for both the list and tile view modes; ShowTileView is just its
        /// negation.
        /// </summary>
        private bool _showListView;
        private bool _showPhysicalServer;
        private bool _showVirtualMachines;
        private bool _showLocalDisks;
        private bool _showSharedDisks;
        private bool _showHypervisors;
        private bool _showHyperVs;
        private bool _showVCenters;
        private bool _showOtherHypervisors;

        /// <summary>
        /// Display collections rebuilt from the model's collections by the CollectionChanged
        /// handlers. AppendAndSort keeps them sorted by name rather than in discovery order.
        /// </summary>
        private ObservableCollection<ServerViewModel> _physicalServers;
        private ObservableCollection<HypervisorViewModel> _hyperVs;
        private ObservableCollection<VirtualMachineViewModel> _virtualMachines;
        /// <summary>
        /// Receives the non-shared disks of every discovered machine, whether a physical server, a
        /// targeted VM, another hypervisor or a hypervisor cluster node. A Reset of any one source
        /// collection therefore clears the disks of all sources.
        /// </summary>
        private ObservableCollection<DiskViewModel> _localDisks;
        private ObservableCollection<DiskViewModel> _sharedDisks;

        /// <summary>
        /// Dependencies are only stored here. Initialize then builds the labels, collections,
        /// commands and subscriptions, so every collection property is non-null once construction
        /// returns.
        /// </summary>
        public ServerDiscoveryViewModel(
            IServerDiscoveryModel model,
            ISyvoVelConfigModel syvoVelConfig,
            IMetaConfiguration metaConfiguration,
            ISaveFileDialog saveFileDialog,
            IProgressBarModalFactory progressBarModalFactory,
            IRemoteServerConnectionModalFactory remoteServerConnectionModalFactory,
            IAppRunner appRunner,
            ILoginCredentialsModalFactory loginCredentialsModalFactory,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IHypervisorDiscoveryViewModelFactory hypervisorDiscoveryViewModelFactory,
            IRetryErrorMessageFactory retryErrorMessageModalFactory,
            IVSphereInfrastructureSelectionModalFactory vSphereInfrastructureSelectionModalFactory,
            IImportServerListModalFactory importServerListModalFactory,
            IADScanConfigurationModalFactory adScanConfigurationModalFactory,
            IADSearchResultsModalFactory adSearchResultsModalFactory,
            IADConnectionsProgressModalFactory adConnectionsProgressModalFactory,
            ITrace logger,
            IMessageDialog messageDialog)
        {
            _model = model;
            _syvoVelConfig = syvoVelConfig;
            _metaConfiguration = metaConfiguration;
            _saveFileDialog = saveFileDialog;
            _progressBarModalFactory = progressBarModalFactory;
            _remoteServerConnectionModalFactory = remoteServerConnectionModalFactory;
            _appRunner = appRunner;
            _loginCredentialsModalFactory = loginCredentialsModalFactory;
            _sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory;
            _hypervisorDiscoveryViewModelFactory = hypervisorDiscoveryViewModelFactory;
            _retryErrorMessageModalFactory = retryErrorMessageModalFactory;
            _vSphereInfrastructureSelectionModalFactory = vSphereInfrastructureSelectionModalFactory;
            _importServerListModalFactory = importServerListModalFactory;
            _adScanConfigurationModalFactory = adScanConfigurationModalFactory;
            _adSearchResultsModalFactory = adSearchResultsModalFactory;
            _adConnectionsProgressModalFactory = adConnectionsProgressModalFactory;
            _logger = logger;
            _messageDialog = messageDialog;

            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        // Bound to the GUI to display the serverOptions, currently users could choose 10 mins, 4,8,12,24 hours, and 2-7 days timespans
        public ObservableCollection<DropDownOptions> DurationOptions { get; set; }

        /// <summary>
        /// Set by SetDurationOptions to the 24-hour option and copied into the configuration by
        /// OnStartCapture. It raises no PropertyChanged, so a later assignment from code would not
        /// refresh a binding.
        /// </summary>
        public TimeSpan SelectedDuration { get; set; }

        /// <summary>
        /// Replacing any of these collection objects raises PropertyChanged, so bindings switch to
        /// the new instance. The handlers below only mutate the existing instances and never
        /// replace them.
        /// </summary>
        public ObservableCollection<ServerViewModel> PhysicalServers
        {
            get => _physicalServers;
            set
            {
                _physicalServers = value;
                NotifyPropertyChanged(nameof(PhysicalServers));
            }
        }

        public ObservableCollection<HypervisorViewModel> HyperVs
        {
            get => _hyperVs;
            set
            {
                _hyperVs = value;
                NotifyPropertyChanged(nameof(HyperVs));
            }
        }

        public ObservableCollection<DiskViewModel> LocalDisks
        {
            get => _localDisks;
            set
            {
                _localDisks = value;
                NotifyPropertyChanged(nameof(LocalDisks));
            }
        }

        public ObservableCollection<DiskViewModel> SharedDisks
        {
            get => _sharedDisks;
            set
            {
                _sharedDisks = value;
                NotifyPropertyChanged(nameof(SharedDisks));
            }
        }

        /// <summary>
        /// VCenters and OtherHypervisorsVirtualMachines are plain auto-properties without change
        /// notification. Initialize assigns them once, and afterwards they are only mutated.
        /// </summary>
        public HypervisorListViewModel VCenters { get; set; }

        public ObservableCollection<VirtualMachineViewModel> OtherHypervisorsVirtualMachines { get; set; }

        public ObservableCollection<VirtualMachineViewModel> TargetedVirtualMachines
        {
            get => _virtualMachines;
            set
            {
                _virtualMachines = value;
                NotifyPropertyChanged(nameof(TargetedVirtualMachines));
            }
        }

        public bool IsInventoryMode
        {
            get => _isInventoryMode;
            set
            {
                _isInventoryMode = value;
                NotifyPropertyChanged(nameof(IsInventoryMode));
            }
        }

        /// <summary>
        /// Setting either view mode raises both mode names and ShowAddServerLinkMessage, because
        /// all three read the same field.
        /// </summary>
        public bool ShowListView
        {
            get => _showListView;
            set
            {
                _showListView = value;
                NotifyPropertyChanged(nameof(ShowListView));
                NotifyPropertyChanged(nameof(ShowTileView));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }
        }

        public bool ShowTileView
        {
            get => !_showListView;
            set
            {
                _showListView = !value;
                NotifyPropertyChanged(nameof(ShowTileView));
                NotifyPropertyChanged(nameof(ShowListView));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }
        }

        /// <summary>
        /// Both buttons are shown only while the named feature toggle is enabled. The value is read
        /// from _appRunner on every get, and nothing in this class raises a change for it.
        /// </summary>
        public bool ShowSearchActiveDirectoryButton
        {
            get => _appRunner.IsFeatureToggleEnabled("02-2026_18263_OP_CPP_MIGRATION_PH2");
        }

        public bool ShowImportServerListButton
        {
            get => _appRunner.IsFeatureToggleEnabled("02-2026_18263_OP_CPP_MIGRATION_PH2");
        }

        /// <summary>
        /// True only in list view with no local or shared disks. For example, an empty page in list
        /// view shows the add-server message, while tile view never does.
        /// </summary>
        public bool ShowAddServerLinkMessage
        {
            get => !HasAnyDisks && ShowListView;
        }

        public bool HasAnyDisks
        {
            get => LocalDisks.Any() || SharedDisks.Any();
        }

        /// <summary>
        /// Shared busy flag. Each command checks it in CanExecute and again at the start of its
        /// body, because WPF may not have re-queried CanExecute before a second click arrives.
        /// </summary>
        public NotifyObject<bool> IsProcessing { get; set; }

        public int PhysicalMachinesCount => PhysicalServers.Count;

        /// <summary>
        /// Counts servers whose OperatingSystem contains "windows" in any case: "Windows Server"
        /// counts and "Ubuntu" does not. Linux servers are counted by SSH protocol instead, so the
        /// two counts come from different fields.
        /// </summary>
        public int PhysicalServersWindowsCount => PhysicalServers.Count(
            server => server.Server.OperatingSystem.IndexOf(WINDOWS_COMMUNICATION_PROTOCOL, StringComparison.InvariantCultureIgnoreCase) != -1);

        public int PhysicalServersLinuxCount => PhysicalServers.Count(
            server => server.CommunicationProtocol == CommunicationProtocol.SSH);

        /// <summary>
        /// Adds the guest VMs reported by hypervisors to the directly targeted VMs. For example,
        /// two hosts reporting 10 and 5 guests plus 3 targeted VMs give 18.
        /// VirtualMachinesDetectedCount is only the first part.
        /// </summary>
        public int TotalVirtualMachinesCount => HypervisorsGuestVmsCount + TargetedVirtualMachines.Count;

        public int VirtualMachinesTargetedCount => TargetedVirtualMachines.Count;

        public int VirtualMachinesDetectedCount => HypervisorsGuestVmsCount;

        /// <summary>
        /// Reads the model's collections, not the display ones, so it counts every hypervisor
        /// server added, whereas HyperVs and VCenters here group servers by domain or endpoint.
        /// Because of that, the handlers raise it unconditionally on every change.
        /// </summary>
        public int HypervisorsCount => _model.HyperVs.Count
            + _model.OtherHypervisors.Count
            + _model.VCenters.Count;

        /// <summary>
        /// Counts local disks only; shared cluster disks are reported separately by
        /// ClusterDiskCount.
        /// </summary>
        public int DiskCount => LocalDisks.Count;

        public int ClusterDiskCount => SharedDisks.Count;

        public bool ShowPhysicalServer
        {
            get => _showPhysicalServer;
            set
            {
                _showPhysicalServer = value;
                NotifyPropertyChanged(nameof(ShowPhysicalServer));
            }
        }

        public bool ShowHypervisors
        {
            get => _showHypervisors;
            set
            {
                _showHypervisors = value;
                NotifyPropertyChanged(nameof(ShowHypervisors));
            }
        }

        public bool ShowHyperVs
        {
            get => _showHyperVs;
            set
            {
                _showHyperVs = value;
                NotifyPropertyChanged(nameof(ShowHyperVs));
            }
        }

        public bool ShowVCenters
        {
            get => _showVCenters;
            set
            {
                _showVCenters = value;
                NotifyPropertyChanged(nameof(ShowVCenters));
            }
        }

        public bool ShowOtherHypervisors
        {
            get => _showOtherHypervisors;
            set
            {
                _showOtherHypervisors = value;
                NotifyPropertyChanged(nameof(ShowOtherHypervisors));
            }
        }

        public bool ShowVirtualMachines
        {
            get => _showVirtualMachines;
            set
            {
                _showVirtualMachines = value;
                NotifyPropertyChanged(nameof(ShowVirtualMachines));
            }
        }

        public bool ShowLocalDisks
        {
            get => _showLocalDisks;
            set
            {
                _showLocalDisks = value;
                NotifyPropertyChanged(nameof(ShowLocalDisks));
            }
        }

        public bool ShowSharedDisks
        {
            get => _showSharedDisks;
            set
            {
                _showSharedDisks = value;
                NotifyPropertyChanged(nameof(ShowSharedDisks));
            }
        }

        public bool HasLocalDisks => LocalDisks.Any();
        /// <summary>
        /// Any assignment throws InvalidOperationException; the value always comes from
        /// PhysicalServers.Count.
        /// </summary>
        public bool HasPhysicalServers
        {
            get => PhysicalServers.Count > 0;
            set => throw new InvalidOperationException($"setter available for retro-compatibility purposes only.");
        }

        public bool HasSharedDisks => SharedDisks.Any();

        /// <summary>
        /// Other hypervisors count through their own rows: HasOtherHypervisors is true once
        /// OtherHypervisorsVirtualMachines has any entry.
        /// </summary>
        public bool HasHypervisors => HasHyperVs || HasOtherHypervisors || HasVCenters;

        public bool HasVCenters => VCenters.Any();
        public bool HasHyperVs => HyperVs.Any();
        public bool HasOtherHypervisors => OtherHypervisorsVirtualMachines.Any();
        public bool HasVirtualMachines => TotalVirtualMachinesCount > 0;
        public bool HasDirectlyTargetedVirtualMachines => TargetedVirtualMachines.Count > 0;
        public int HypervisorsClustersCount => GetHypervisorsClustersCount();
        /// <summary>
        /// Running sum of GuestVirtualMachinesCount over every hypervisor-type server added through
        /// the HyperVs, VCenters and OtherHypervisors handlers. A Reset of any one of those
        /// collections sets the whole sum back to 0, including guests counted from the other two.
        /// </summary>
        public int HypervisorsGuestVmsCount { get; private set; }

        public ICommand AddLocalSystem { get; set; }
        public ICommand StartAddRemoteSystemModalProcess { get; set; }
        public ICommand StartActiveDirectorySearchProcess { get; set; }
        public ICommand StartImportServerListProcess { get; set; }
        /// <summary>
        /// Runs the capture setup or the inventory save. NextClicked is raised to move the wizard
        /// on only when that step reports success.
        /// </summary>
        public ICommand StartCapture { get; set; }
        public ICommand GoBack { get; private set; }
        public ICommand SwitchTileMode { get; set; }
        public ICommand PhysicalServerVisibilityToggle { get; set; }
        public ICommand VirtualMachinesVisibilityToggle { get; set; }
        public ICommand LocalDisksVisibilityToggle { get; set; }
        public ICommand HypervisorVisibilityToggle { get; set; }
        public ICommand VCenterVisibilityToggle { get; set; }
        public ICommand HyperVVisibilityToggle { get; set; }
        public ICommand OtherHypervisorsVisibilityToggle { get; set; }
        public ICommand SharedDisksVisibilityToggle { get; set; }

        /// <summary>
        /// Starts as the upload-button string and switches to the inventory-mode string whenever
        /// IsInventoryMode is assigned. It is set to a saving message while an inventory report is
        /// being written.
        /// </summary>
        public string StartCaptureButtonText
        {
            get => _startCaptureButtonText;
            set
            {
                _startCaptureButtonText = value;
                NotifyPropertyChanged(nameof(StartCaptureButtonText));
            }
        }

        public string AddRemoteServerButtonText { get; set; }
        public string AddLocalSystemButtonText { get; set; }
        public string SearchADButtonText { get; set; }
        public string ImportServerListText { get; set; }
        public string OperatingSystemColumnHeader { get; set; }
        public string BackButtonText { get; set; }
        public string DurationDropDownLabel { get; set; }
        public string PhysicalMachinesText { get; set; }
        public string HypervisorsText { get; set; }
        public string VirtualMachinesText { get; set; }
        public string HostNameColumnHeader { get; set; }
        public string ServerNameColumnHeader { get; set; }
        public string NameColumnHeader { get; set; }
        public string CapacityColumnHeader { get; set; }
        public string ServerCountLabelText { get; set; }
        public string VirtualMachinesCountLabelText { get; set; }
        public string LocalDisksText { get; set; }
        public string SharedDisksText { get; set; }
        public string DiskCountLabelText { get; set; }
        public string ClusterDiskCountLabelText { get; set; }
        public string VCenterCountLabelText { get; set; }
        public string ClusterCountLabelText { get; set; }
        public string HypervisorCountLabelText { get; set; }
        public string GuestVmCountLabelText { get; set; }
        public string HypervisorsVCentersText { get; set; }
        public string HypervisorsHyperVsText { get; set; }
        public string OtherHypervisorsText { get; set; }
        public string PhysicalServersWindowsText { get; set; }
        public string PhysicalServersLinuxText { get; set; }
        public string HypervisorsClustersText { get; set; }
        public string VirtualMachinesTargetedText { get; set; }
        public string VirtualMachinesDetectedText { get; set; }
        public string NoTargetsText { get; set; }

        /// <summary>
        /// Called when this page's visibility changes. Collapsing clears _loadedSavedSettings so
        /// the next showing replays saved targets again. A visible page with saved settings replays
        /// each target once: "local" adds this machine, and every other type is passed to
        /// LoadRemoteServer as the protocol key together with the saved credentials.
        /// </summary>
        public async Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            if (relatedView.Control.Visibility == Visibility.Collapsed)
            {
                _loadedSavedSettings = false;
                return;
            }

            // Loaded on every showing, even after the targets were already replayed; the result is
            // used only while _loadedSavedSettings is still false.
            var savedSettings = await _model.LoadSavedSettings(CancellationToken.None);

            if (savedSettings == null)
            {
                _loadedSavedSettings = false;
                return;
            }

            if (!_loadedSavedSettings)
            {
                // Set before the awaits so that a second visibility change during the replay does
                // not start another replay.
                _loadedSavedSettings = true;
                try
                {
                    foreach (var target in savedSettings.Targets)
                    {
                        if (target.Type == "local")
                        {
                            await AddLocalSystemButtonClicked(Environment.MachineName);
                        }
                        else
                        {
                            // A saved ElevationMethod is lower-cased to match the form
                            // LoadRemoteServer compares against for su login. A missing
                            // GetVmPerformance means no guest VM performance capture. The boolean
                            // result is ignored, so a cancelled login dialog just moves on to the
                            // next target.
                            var r = await LoadRemoteServer(
                                target.Type,
                                target.Address,
                                target.Username,
                                target.Password,
                                target.ElevationMethod?.ToString().ToLower(),
                                target.SuUsername,
                                target.SuPassword,
                                target.GetVmPerformance ?? false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The try wraps the whole loop, so one exception ends the replay of all
                    // remaining targets.
                    _logger.Error("Exception occurred in OnViewVisibilityChanged while loading the saved settings.", e);
                    _messageDialog.ShowError("Failed to load saved settings.");
                }
            }
        }

        /// <summary>
        /// Clears subscribers and display collections, then detaches from the configuration and
        /// model events. Without that detach, the model's collections would keep this object
        /// reachable and keep calling its handlers after the page is gone.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;

            PhysicalServers.Clear();
            HyperVs.Clear();
            TargetedVirtualMachines.Clear();
            VCenters.Clear();
            LocalDisks.Clear();
            SharedDisks.Clear();

            _syvoVelConfig.Configuration.PropertyChanged -= SyvoVelConfigurationChanged;
            _model.PhysicalServers.CollectionChanged -= PhysicalServersCollectionChanged;
            _model.TargetedVirtualMachines.CollectionChanged -= TargetedVirtualMachinesCollectionChanged;
            _model.HyperVs.CollectionChanged -= HyperVsCollectionChanged;
            _model.OtherHypervisors.CollectionChanged -= OtherHypervisorsCollectionChanged;
            _model.VCenters.CollectionChanged -= VCentersCollectionChanged;
        }

        /// <summary>
        /// Order matters here. Labels, including the default start-button text and the duration
        /// options, are set first. SelfPropertyChanged is subscribed before IsInventoryMode is
        /// assigned, so that first evaluation already swaps the button text when inventory mode is
        /// configured.
        /// </summary>
        private void Initialize()
        {
            InitializeLabels();
            PropertyChanged += SelfPropertyChanged;
            IsProcessing = new NotifyObject<bool>();
            ShowListView = true;
            IsInventoryMode = EvaluateIsInventoryMode();
            _syvoVelConfig.Configuration.PropertyChanged += SyvoVelConfigurationChanged;

            // Each display collection is paired with the model collection it mirrors. The handlers
            // process only Reset and Add actions, so removals, moves or replacements in the model
            // are not reflected here.
            PhysicalServers = new ObservableCollection<ServerViewModel>();
            _model.PhysicalServers.CollectionChanged += PhysicalServersCollectionChanged;

            HyperVs = new ObservableCollection<HypervisorViewModel>();
            _model.HyperVs.CollectionChanged += HyperVsCollectionChanged;

            TargetedVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();
            _model.TargetedVirtualMachines.CollectionChanged += TargetedVirtualMachinesCollectionChanged;

            OtherHypervisorsVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();
            _model.OtherHypervisors.CollectionChanged += OtherHypervisorsCollectionChanged;

            VCenters = new HypervisorListViewModel();
            _model.VCenters.CollectionChanged += VCentersCollectionChanged;

            LocalDisks = new ObservableCollection<DiskViewModel>();
            SharedDisks = new ObservableCollection<DiskViewModel>();

            // Section toggles only flip a display flag. They have no CanExecute, so they stay
            // usable while processing.
            PhysicalServerVisibilityToggle = new RelayCommand(_ => { ShowPhysicalServer = !ShowPhysicalServer; }, null);
            VirtualMachinesVisibilityToggle = new RelayCommand(_ => { ShowVirtualMachines = !ShowVirtualMachines; }, null);
            LocalDisksVisibilityToggle = new RelayCommand(_ => { ShowLocalDisks = !ShowLocalDisks; }, null);
            SharedDisksVisibilityToggle = new RelayCommand(_ => { ShowSharedDisks = !ShowSharedDisks; }, null);
            HypervisorVisibilityToggle = new RelayCommand(_ => { ShowHypervisors = !ShowHypervisors; }, null);
            VCenterVisibilityToggle = new RelayCommand(_ => { ShowVCenters = !ShowVCenters; }, null);
            HyperVVisibilityToggle = new RelayCommand(_ => { ShowHyperVs = !ShowHyperVs; }, null);
            OtherHypervisorsVisibilityToggle = new RelayCommand(_ => { ShowOtherHypervisors = !ShowOtherHypervisors;}, null);

            // Enabled only when idle and at least one kind of target has been discovered. Local
            // and shared disks alone do not enable it.
            StartCapture = new AsyncCommand(
                async () =>
                {
                    if (IsProcessing.Value)
                    {
                        return;
                    }

                    if (await OnStartCapture())
                    {
                        NextClicked?.Invoke(this, EventArgs.Empty);
                    }
                },
                () => IsProcessing.Value == false
                    && (PhysicalServers.Any()
                    || HyperVs.Any()
                    || TargetedVirtualMachines.Any()
                    || OtherHypervisorsVirtualMachines.Any()
                    || VCenters.Any()));

            // After the local machine is added, any cluster siblings the model reports are added
            // too. AddClusterNodeSiblings recognises the local case by comparing the address with
            // Environment.MachineName.
            AddLocalSystem = new AsyncCommand(
                async () =>
                {
                    if (IsProcessing.Value)
                    {
                        return;
                    }

                    await AddLocalSystemButtonClicked(Environment.MachineName);
                    if (!_localSystemAdded)
                    {
                        return;
                    }

                    await AddClusterNodeSiblings(WINDOWS_COMMUNICATION_PROTOCOL, Environment.MachineName);
                },
                () => !IsProcessing.Value && !_localSystemAdded);

            // No server is loaded by this command itself. The address and protocol returned by the
            // dialog are used only to look up and add cluster siblings, and a null address skips
            // that step.
            StartAddRemoteSystemModalProcess = new AsyncCommand(
                async () =>
                {
                    if (IsProcessing.Value)
                    {
                        return;
                    }

                    var (addedServerAddress, communicationProtocol) = AddRemoteSystemButtonClicked();

                    if (addedServerAddress == null)
                    {
                        return;
                    }

                    await AddClusterNodeSiblings(communicationProtocol, addedServerAddress);
                },
                () => !IsProcessing.Value);

            StartActiveDirectorySearchProcess = new AsyncCommand(
                async () =>
                {
                    if (IsProcessing.Value)
                    {
                        return;
                    }

                    await AddADScanConfigurationButtonClicked();
                },
                () => !IsProcessing.Value);

            StartImportServerListProcess = new AsyncCommand(
                async () =>
                {
                    if (IsProcessing.Value)
                    {
                        return;
                    }

                    await OnStartImportServerListProcess();
                },
                () => !IsProcessing.Value);

            SwitchTileMode = new RelayCommand(_ => { ShowListView = !ShowListView; }, null);
            // GoBack has no CanExecute and can run while processing. It clears the model's
            // discovery data before raising BackClicked, and clearing _localSystemAdded re-enables
            // AddLocalSystem.
            GoBack = new AsyncCommand(
                async () =>
                {
                    await _model.ClearDiscoveryData();
                    _localSystemAdded = false;
                    BackClicked?.Invoke(this, EventArgs.Empty);
                });
        }

        /// <summary>
        /// Asks the model for hostnames that share a cluster with the given address and adds each
        /// one along the same path the seed used. That is the local path when the seed was this
        /// machine's name (exact, case-sensitive match), otherwise LoadRemoteServer with the
        /// credentials cached in the Windows login factory. A failure on one node shows an error
        /// with at most the first 500 stack-trace characters, and the loop continues with the next
        /// node.
        /// </summary>
        private async Task AddClusterNodeSiblings(string communicationProtocol, string oldestClusterNodeSiblingServerAddress)
        {
            var clusterNodeSiblingsAddresses = _model.GetClusterNodeSiblingHostnames(oldestClusterNodeSiblingServerAddress);

            if (clusterNodeSiblingsAddresses == null)
            {
                return;
            }

            foreach (var nodeAddress in clusterNodeSiblingsAddresses)
            {
                try
                {
                    // The busy flag is raised and released per node, so the buttons can re-enable
                    // briefly between nodes. InvalidateRequerySuggested makes WPF re-evaluate
                    // CanExecute right away instead of waiting for the next input event.
                    IsProcessing.Value = true;
                    CommandManager.InvalidateRequerySuggested();

                    // Local
                    if (oldestClusterNodeSiblingServerAddress == Environment.MachineName)
                    {
                        await AddLocalSystemButtonClicked(nodeAddress);
                    }
                    // Remote
                    else
                    {
                        await LoadRemoteServer(communicationProtocol, nodeAddress);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("Exception occurred in AddClusterNodeSiblings", e);
                    _appRunner.DisplayErrorMessage(e.Message, new string((e.StackTrace ?? string.Empty).Take(500).ToArray()), false);
                }
                finally
                {
                    IsProcessing.Value = false;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Shows the import dialog and proceeds only when it closes with true and has a selection.
        /// Windows entries are loaded over WMI with the cached Windows credentials; the others go
        /// over SSH with the cached SSH credentials and the default elevation method. A null cached
        /// password makes LoadRemoteServer prompt, and the password entered there is cached in both
        /// factories. With five selected servers, only the first therefore prompts.
        /// </summary>
        private async Task OnStartImportServerListProcess()
        {
            var modal = _importServerListModalFactory.Get();
            _appRunner.AddWindowToStack(modal.Window);
            var result = modal.ShowDialog();
            _appRunner.RemoveWindowFromStack(modal.Window);
            modal.Close();
            modal.ViewModel?.Dispose();

            if (!(result ?? false) || modal.SelectedServers == null)
            {
                return;
            }

            try
            {
                foreach (var server in modal.SelectedServers)
                {
                    // Per-server catches keep one bad entry from ending the import. A cancelled
                    // progress dialog only refreshes command states, a duplicate is reported as
                    // informational, and anything else is shown with a message built for that
                    // server name.
                    try
                    {
                        var communicationProtocol = server.Windows ? WINDOWS_COMMUNICATION_PROTOCOL : SSH_COMMUNICATION_PROTOCOL;

                        if (communicationProtocol == SSH_COMMUNICATION_PROTOCOL)
                        {
                            var loadedRemoteServer = await LoadRemoteServer(communicationProtocol, server.ServerName, _sshLoginCredentialsModalFactory.CachedUsername, _sshLoginCredentialsModalFactory.CachedPassword, SshElevationMethod.Default.ToString(), _sshLoginCredentialsModalFactory.CachedSuUsername, _sshLoginCredentialsModalFactory.CachedSuPassword, false);
                            // A false result (SSL error or login dialog dismissed) stops the
                            // import of every remaining server, not only this one.
                            if (!loadedRemoteServer)
                            {
                                return;
                            }
                        }
                        else
                        {
                            var loadedRemoteServer = await LoadRemoteServer(communicationProtocol, server.ServerName, _loginCredentialsModalFactory.CachedUsername, _loginCredentialsModalFactory.CachedPassword, false);
                            if (!loadedRemoteServer)
                            {
                                return;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        CommandManager.InvalidateRequerySuggested();
                    }
                    catch (DuplicateServerException duplicateServerException)
                    {
                        var duplicateMsg = $"A server with the name '{duplicateServerException.ServerAddress}' has already been added to the monitoring list. Ignoring the duplicate entry.";
                        _messageDialog.ShowInfo("Duplicate Server Detected", duplicateMsg);
                    }
                    catch (Exception e)
                    {
                        var errorMessage = SyvoVelExceptionMessageBuilder.BuildErrorMessageString(e, server.ServerName);
                        _messageDialog.ShowError(errorMessage);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only by exceptions that escape the per-server handling, such as one
                // raised while enumerating the selection.
                _logger.Error("Exception occurred while importing servers from list.", e);
                _messageDialog.ShowError("Failed to import the servers.");
            }
        }

        /// <summary>
        /// Mirrors model physical-server changes into PhysicalServers and LocalDisks. All derived
        /// values are snapshotted first so that, after the change, PropertyChanged is raised only
        /// for values that actually differ. For example, adding a first server with two disks
        /// raises HasPhysicalServers, PhysicalMachinesCount, DiskCount, HasLocalDisks, HasAnyDisks
        /// and ShowAddServerLinkMessage.
        /// </summary>
        private void PhysicalServersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Get initial state
            var initialHasPhysicalServers = HasPhysicalServers;
            var initialServerCount = PhysicalMachinesCount;
            var initialDiskCount = DiskCount;
            var initialHasLocalDisks = HasLocalDisks;
            var initialHasAnyDisks = HasAnyDisks;
            var initialWindowsServersCount = PhysicalServersWindowsCount;
            var initialLinuxServersCount = PhysicalServersLinuxCount;

            // A Reset clears the whole LocalDisks list, including disks contributed by VMs and
            // hypervisors, not just those of physical servers.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                PhysicalServers.Clear();
                LocalDisks.Clear();
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Server server in e.NewItems)
                {
                    // Each server adds one row plus one row per disk. Disks are sorted by owning
                    // server name, so a server's disks stay together in the list.
                    PhysicalServers.AppendAndSort(new ServerViewModel(server), serverViewModel => serverViewModel.Server.Name);
                    IEnumerable<DiskViewModel> newLocalDisks = server.Disks.Select(disk => new DiskViewModel(disk, server));
                    LocalDisks.AppendAndSort(newLocalDisks.ToList(), diskViewModel => diskViewModel.Disk.Server.Name);
                }
            }

            // Check for changes and notify property changes
            if (initialHasPhysicalServers != HasPhysicalServers)
            {
                NotifyPropertyChanged(nameof(HasPhysicalServers));
            }

            if (initialServerCount != PhysicalMachinesCount)
            {
                NotifyPropertyChanged(nameof(PhysicalMachinesCount));
            }

            if (initialDiskCount != DiskCount)
            {
                NotifyPropertyChanged(nameof(DiskCount));
            }

            if (initialHasLocalDisks != HasLocalDisks)
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
            }

            if (initialHasAnyDisks != HasAnyDisks)
            {
                NotifyPropertyChanged(nameof(HasAnyDisks));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }

            if (initialWindowsServersCount != PhysicalServersWindowsCount)
            {
                NotifyPropertyChanged(nameof(PhysicalServersWindowsCount));
            }

            if (initialLinuxServersCount != PhysicalServersLinuxCount)
            {
                NotifyPropertyChanged(nameof(PhysicalServersLinuxCount));
            }
        }

        /// <summary>
        /// Mirrors model HyperV servers into HyperVs, grouped by domain in AddHyperVClusterNode. It
        /// uses the same snapshot-then-compare notification pattern as the physical-server handler.
        /// HypervisorsCount is raised on every call because it reads the model directly.
        /// </summary>
        private void HyperVsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Get initial state
            var initialClusterCount = HypervisorsClustersCount;
            var initialGuestVmCount = HypervisorsGuestVmsCount;
            var initialClusterDiskCount = ClusterDiskCount;
            var initialDiskCount = DiskCount;
            var initialTotalVmCount = TotalVirtualMachinesCount;

            var initialHasLocalDisks = HasLocalDisks;
            var initialHasAnyDisks = HasAnyDisks;
            var initialHasSharedDisks = HasSharedDisks;
            var initialHasHypervisors = HasHypervisors;
            var initialHasHyperVs = HasHyperVs;

            var initialShowHyperVs = ShowHyperVs;
            var initialShowHypervisors = ShowHypervisors;
            var initialShowSharedDisks = ShowSharedDisks;

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The cluster and unclustered lists of each group are cleared before the groups
                // themselves, so anything still bound to a group's nested lists sees them emptied.
                foreach (var hyperV in HyperVs)
                {
                    hyperV.Clusters.Clear();
                    hyperV.NotInCluster.Clear();
                }

                HyperVs.Clear();
                LocalDisks.Clear();
                SharedDisks.Clear();
                // Zeroed entirely, including guests counted from VCenters or OtherHypervisors
                // servers.
                HypervisorsGuestVmsCount = 0;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Server server in e.NewItems)
                {
                    AddHyperVClusterNode(server);
                }
            }

            NotifyPropertyChanged(nameof(HypervisorsCount));

            // notify if any value has changed
            if (initialClusterCount != HypervisorsClustersCount)
            {
                NotifyPropertyChanged(nameof(HypervisorsClustersCount));
            }

            if (initialGuestVmCount != HypervisorsGuestVmsCount)
            {
                NotifyPropertyChanged(nameof(HypervisorsGuestVmsCount));
            }

            if (initialClusterDiskCount != ClusterDiskCount)
            {
                NotifyPropertyChanged(nameof(ClusterDiskCount));
            }

            if (initialDiskCount != DiskCount)
            {
                NotifyPropertyChanged(nameof(DiskCount));
            }

            if (initialTotalVmCount != TotalVirtualMachinesCount)
            {
                NotifyPropertyChanged(nameof(TotalVirtualMachinesCount));
                NotifyPropertyChanged(nameof(VirtualMachinesDetectedCount));
            }

            if (initialHasLocalDisks != HasLocalDisks)
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
            }

            if (initialHasAnyDisks != HasAnyDisks)
            {
                NotifyPropertyChanged(nameof(HasAnyDisks));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }

            if (initialHasSharedDisks != HasSharedDisks)
            {
                NotifyPropertyChanged(nameof(HasSharedDisks));
            }

            if (initialHasHypervisors != HasHypervisors)
            {
                NotifyPropertyChanged(nameof(HasHypervisors));
            }

            if (initialHasHyperVs != HasHyperVs)
            {
                NotifyPropertyChanged(nameof(HasHyperVs));
            }

            if (initialShowHyperVs != ShowHyperVs)
            {
                NotifyPropertyChanged(nameof(ShowHyperVs));
            }

            if (initialShowHypervisors != ShowHypervisors)
            {
                NotifyPropertyChanged(nameof(ShowHypervisors));
            }

            if (initialShowSharedDisks != ShowSharedDisks)
            {
                NotifyPropertyChanged(nameof(ShowSharedDisks));
            }
        }

        /// <summary>
        /// Directly targeted VMs become rows in TargetedVirtualMachines, and their disks join
        /// LocalDisks. They never change HypervisorsGuestVmsCount, only
        /// VirtualMachinesTargetedCount and the total.
        /// </summary>
        private void TargetedVirtualMachinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Get initial state
            var initialHasVirtualMachines = HasVirtualMachines;
            var initialHasDirectlyTargetedVirtualMachines = HasDirectlyTargetedVirtualMachines;
            var initialDetectedCount = VirtualMachinesDetectedCount;
            var initialGuestsTargetedCount = VirtualMachinesTargetedCount;
            var initialVirtualMachinesCount = TotalVirtualMachinesCount;
            var initialDiskCount = DiskCount;
            var initialHasLocalDisks = HasLocalDisks;
            var initialHasAnyDisks = HasAnyDisks;

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                TargetedVirtualMachines.Clear();
                LocalDisks.Clear();
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Server server in e.NewItems)
                {
                    TargetedVirtualMachines.AppendAndSort(new VirtualMachineViewModel(server), virtualMachineViewModel => virtualMachineViewModel.HostName);

                    IEnumerable<DiskViewModel> diskViewModels = server.Disks.Select(disk => new DiskViewModel(disk, server));
                    LocalDisks.AppendAndSort(diskViewModels.ToList(), diskViewModel => diskViewModel.Disk.Server.Name);
                }
            }

            // Check for changes and notify property changes
            if (initialHasVirtualMachines != HasVirtualMachines)
            {
                NotifyPropertyChanged(nameof(HasVirtualMachines));
            }

            // HasVirtualMachines is raised here as well because it depends on the targeted count
            // through TotalVirtualMachinesCount.
            if (initialHasDirectlyTargetedVirtualMachines != HasDirectlyTargetedVirtualMachines)
            {
                NotifyPropertyChanged(nameof(HasDirectlyTargetedVirtualMachines));
                NotifyPropertyChanged(nameof(HasVirtualMachines));
            }

            if (initialDetectedCount != VirtualMachinesDetectedCount)
            {
                NotifyPropertyChanged(nameof(VirtualMachinesDetectedCount));
            }

            if (initialVirtualMachinesCount != TotalVirtualMachinesCount)
            {
                NotifyPropertyChanged(nameof(TotalVirtualMachinesCount));
            }

            if (initialGuestsTargetedCount != VirtualMachinesTargetedCount)
            {
                NotifyPropertyChanged(nameof(VirtualMachinesTargetedCount));
            }

            if (initialDiskCount != DiskCount)
            {
                NotifyPropertyChanged(nameof(DiskCount));
            }

            if (initialHasLocalDisks != HasLocalDisks)
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
            }

            if (initialHasAnyDisks != HasAnyDisks)
            {
                NotifyPropertyChanged(nameof(HasAnyDisks));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }
        }

        /// <summary>
        /// Other hypervisors are listed as flat rows, not grouped into clusters. Each adds its
        /// reported guest count to HypervisorsGuestVmsCount; for example, a host reporting 12
        /// guests raises the sum, and TotalVirtualMachinesCount with it, by 12.
        /// </summary>
        private void OtherHypervisorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Get initial state
            var initialHasHypervisors = HasHypervisors;
            var initialHasOtherHypervisors = HasOtherHypervisors;
            var initialDiskCount = DiskCount;
            var initialHasLocalDisks = HasLocalDisks;
            var initialHasAnyDisks = HasAnyDisks;
            var initialNoVms = HypervisorsGuestVmsCount;
            var initialTotalVirtualMachinesCount = TotalVirtualMachinesCount;

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                OtherHypervisorsVirtualMachines.Clear();
                LocalDisks.Clear();
                HypervisorsGuestVmsCount = 0;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Server server in e.NewItems)
                {
                    OtherHypervisorsVirtualMachines.AppendAndSort(
                        new VirtualMachineViewModel(server),
                        virtualMachineViewModel => virtualMachineViewModel.HostName);

                    IEnumerable<DiskViewModel> diskViewModels = server.Disks.Select(disk => new DiskViewModel(disk, server));
                    LocalDisks.AppendAndSort(diskViewModels.ToList(), diskViewModel => diskViewModel.Disk.Server.Name);

                    HypervisorsGuestVmsCount += server.GuestVirtualMachinesCount;
                }
            }

            NotifyPropertyChanged(nameof(HypervisorsCount));

            if (initialHasHypervisors != HasHypervisors)
            {
                NotifyPropertyChanged(nameof(HasHypervisors));
            }

            if (initialNoVms != HypervisorsGuestVmsCount)
            {
                NotifyPropertyChanged(nameof(HypervisorsGuestVmsCount));
            }

            if (initialHasOtherHypervisors != HasOtherHypervisors)
            {
                NotifyPropertyChanged(nameof(HasOtherHypervisors));
            }

            if (initialDiskCount != DiskCount)
            {
                NotifyPropertyChanged(nameof(DiskCount));
            }

            if (initialHasLocalDisks != HasLocalDisks)
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
            }

            if (initialHasAnyDisks != HasAnyDisks)
            {
                NotifyPropertyChanged(nameof(HasAnyDisks));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }

            if (initialTotalVirtualMachinesCount != TotalVirtualMachinesCount)
            {
                NotifyPropertyChanged(nameof(TotalVirtualMachinesCount));
            }
        }

        /// <summary>
        /// Same shape as the HyperV handler, but AddVCenterClusterNode keys the groups by each
        /// server's discovery endpoint.
        /// </summary>
        private void VCentersCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            var initialClusterCount = HypervisorsClustersCount;
            var initialGuestVmCount = HypervisorsGuestVmsCount;
            var initialClusterDiskCount = ClusterDiskCount;
            var initialDiskCount = DiskCount;
            var initialTotalVmCount = TotalVirtualMachinesCount;

            var initialHasLocalDisks = HasLocalDisks;
            var initialHasAnyDisks = HasAnyDisks;
            var initialHasSharedDisks = HasSharedDisks;
            var initialHasHypervisors = HasHypervisors;
            var initialHasVCenters = HasVCenters;

            var initialShowVCenters = ShowVCenters;
            var initialShowHypervisors = ShowHypervisors;
            var initialShowSharedDisks = ShowSharedDisks;

            if (eventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var vCenter in VCenters)
                {
                    vCenter.Clusters.Clear();
                    vCenter.NotInCluster.Clear();
                }

                VCenters.Clear();
                LocalDisks.Clear();
                SharedDisks.Clear();
                HypervisorsGuestVmsCount = 0;
            }

            if (eventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Server server in eventArgs.NewItems)
                {
                    AddVCenterClusterNode(server);
                }
            }

            NotifyPropertyChanged(nameof(HypervisorsCount));

            // notify if any value has changed
            if (initialClusterCount != HypervisorsClustersCount)
            {
                NotifyPropertyChanged(nameof(HypervisorsClustersCount));
            }

            if (initialGuestVmCount != HypervisorsGuestVmsCount)
            {
                NotifyPropertyChanged(nameof(HypervisorsGuestVmsCount));
            }

            if (initialClusterDiskCount != ClusterDiskCount)
            {
                NotifyPropertyChanged(nameof(ClusterDiskCount));
            }

            if (initialDiskCount != DiskCount)
            {
                NotifyPropertyChanged(nameof(DiskCount));
            }

            if (initialTotalVmCount != TotalVirtualMachinesCount)
            {
                NotifyPropertyChanged(nameof(TotalVirtualMachinesCount));
                NotifyPropertyChanged(nameof(VirtualMachinesDetectedCount));
            }

            if (initialHasLocalDisks != HasLocalDisks)
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
            }

            if (initialHasAnyDisks != HasAnyDisks)
            {
                NotifyPropertyChanged(nameof(HasAnyDisks));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }

            if (initialHasSharedDisks != HasSharedDisks)
            {
                NotifyPropertyChanged(nameof(HasSharedDisks));
            }

            if (initialHasHypervisors != HasHypervisors)
            {
                NotifyPropertyChanged(nameof(HasHypervisors));
            }

            if (initialHasVCenters != HasVCenters)
            {
                NotifyPropertyChanged(nameof(HasVCenters));
            }

            if (initialShowVCenters != ShowVCenters)
            {
                NotifyPropertyChanged(nameof(ShowVCenters));
            }

            if (initialShowHypervisors != ShowHypervisors)
            {
                NotifyPropertyChanged(nameof(ShowHypervisors));
            }

            if (initialShowSharedDisks != ShowSharedDisks)
            {
                NotifyPropertyChanged(nameof(ShowSharedDisks));
            }
        }

        /// <summary>
        /// Places a server under a group named after its "DiscoveryEndpoint" attribute, creating
        /// the group on first use. A server with no attributes, or without that key, goes into a
        /// group whose name is null. Inside the group the server joins its named cluster or the
        /// unclustered list, that cluster's shared disks are merged into SharedDisks, and its guest
        /// count and own disks are added.
        /// </summary>
        private void AddVCenterClusterNode(Server server)
        {
            string vCenterAddress = null;
            server.ServerAttributes?.TryGetValue("DiscoveryEndpoint", out vCenterAddress);

            var vCluster = VCenters.FirstOrDefault(vCenter => vCenter.Name == vCenterAddress);

            if (vCluster == null)
            {
                vCluster = _hypervisorDiscoveryViewModelFactory.CreateHypervisorViewModel(server);
                vCluster.Name = vCenterAddress;

                VCenters.AppendAndSort(vCluster, vCenter => vCenter.Name);
            }

            var machine = _hypervisorDiscoveryViewModelFactory.CreateVirtualMachineViewModel(server);

            // A server counts as a duplicate when the same host name and operating system already
            // appear in any cluster or in the unclustered list of this group. A duplicate adds no
            // rows, disks or guest count.
            var isMachineInClusterAlreadyAdded = vCluster.Clusters.SelectMany(cluster => cluster.Machines).Any(
                m => m.HostName == server.Name && m.OperatingSystem == server.OperatingSystem);
            var isMachineNotInClusterAlreadyAdded = vCluster.NotInCluster.Any(m => m.HostName == server.Name && m.OperatingSystem == server.OperatingSystem);

            // skip if machine already added to the view model as some object contains both cluster and correspondent cluster nodes.
            if (isMachineInClusterAlreadyAdded || isMachineNotInClusterAlreadyAdded)
            {
                return;
            }

            List<DiskViewModel> newLocalDisks;

            // no cluster
            if (server.Cluster?.Name == null)
            {
                // HasNotInCluster is set explicitly because the group exposes it as a separate
                // flag; it is never cleared in this class.
                vCluster.NotInCluster.AppendAndSort(machine, viewModel => viewModel.HostName);
                vCluster.HasNotInCluster = true;
            }
            else
            {
                var foundCluster = vCluster.Clusters.FirstOrDefault(cluster => cluster.Name == server.Cluster.Name);

                // create a new cluster
                if (foundCluster == null)
                {
                    foundCluster = _hypervisorDiscoveryViewModelFactory.CreateHypervisorClusterViewModel(server.Cluster.Name);
                    // A new cluster starts with this machine via Add. The else-if below handles
                    // only existing clusters, where the machine is added unless one with the same
                    // host name is already present; the operating system is not compared at that
                    // step.
                    foundCluster.Machines.Add(machine);

                    vCluster.Clusters.AppendAndSort(foundCluster, viewModel => viewModel.Name);
                }
                else if (foundCluster.Machines.All(machine => machine.HostName != server.Name))
                {
                    foundCluster.Machines.AppendAndSort(machine, viewModel => viewModel.HostName);
                }

                // non-clustered shared disks won't be reported
                var nodesInCluster = foundCluster.Machines.Select(machine => machine.HostName);
                // Keeps a cluster shared disk only if, for every disk already in SharedDisks, the
                // names differ case-insensitively or the existing disk's server is not a node of
                // this cluster. For example, cluster C has nodes A and B. A arrives first and its
                // disks D1 and D2 are added. When B arrives, D1 already belongs to A, a node of C,
                // so B's copies are dropped, while new names are kept.
                var sharedDisks = server.Cluster.SharedDisks.Select(disk => new DiskViewModel(disk, server))
                    .Where(disk => SharedDisks.All(sharedDisk => !sharedDisk.Disk.Name.Equals(disk.Disk.Name, StringComparison.InvariantCultureIgnoreCase)
                                                                 || nodesInCluster.All(nodeName => !nodeName.Equals(sharedDisk.Disk.Server.Name, StringComparison.InvariantCultureIgnoreCase))));

                SharedDisks.AppendAndSort(sharedDisks, viewModel => viewModel.Disk.Name);
            }

            // Guest count and local disks are added for both clustered and unclustered machines,
            // but only after the duplicate check has passed.
            HypervisorsGuestVmsCount += server.GuestVirtualMachinesCount;
            newLocalDisks = server.Disks.Select(disk => new DiskViewModel(disk, server)).ToList();
            LocalDisks.AppendAndSort(newLocalDisks.ToList(), diskViewModel => diskViewModel.Disk.Server.Name);
        }

        /// <summary>
        /// Same placement as AddVCenterClusterNode, except that groups are keyed by the server's
        /// Domain and the new group's name comes from the factory rather than being assigned here.
        /// </summary>
        private void AddHyperVClusterNode(Server server)
        {
            var hypervisorName = server.Domain;
            var hyperV = HyperVs.FirstOrDefault(hypervisor => hypervisor.Name == hypervisorName);

            if (hyperV == null)
            {
                hyperV = _hypervisorDiscoveryViewModelFactory.CreateHypervisorViewModel(server);
                HyperVs.AppendAndSort(hyperV, hypervisor => hypervisor.Name);
            }

            var machine = _hypervisorDiscoveryViewModelFactory.CreateVirtualMachineViewModel(server);

            var isMachineInClusterAlreadyAdded = hyperV.Clusters.SelectMany(cluster => cluster.Machines).Any(
                m => m.HostName == server.Name && m.OperatingSystem == server.OperatingSystem);
            var isMachineNotInClusterAlreadyAdded = hyperV.NotInCluster.Any(m => m.HostName == server.Name && m.OperatingSystem == server.OperatingSystem);

            // skip if machine already added to the view model as some object contains both cluster and correspondent cluster nodes.
            if (isMachineInClusterAlreadyAdded || isMachineNotInClusterAlreadyAdded)
            {
                return;
            }

            List<DiskViewModel> newLocalDisks;

            // no cluster
            if (server.Cluster?.Name == null)
            {
                hyperV.NotInCluster.AppendAndSort(machine, viewModel => viewModel.HostName);
                hyperV.HasNotInCluster = true;
            }
            else
            {
                var foundCluster = hyperV.Clusters.FirstOrDefault(cluster => cluster.Name == server.Cluster.Name);

                // create a new cluster
                if (foundCluster == null)
                {
                    foundCluster = _hypervisorDiscoveryViewModelFactory.CreateHypervisorClusterViewModel(server.Cluster.Name);
                    foundCluster.Machines.Add(machine);

                    hyperV.Clusters.AppendAndSort(foundCluster, viewModel => viewModel.Name);
                }
                else if (foundCluster.Machines.All(machine => machine.HostName != server.Name))
                {
                    foundCluster.Machines.AppendAndSort(machine, viewModel => viewModel.HostName);
                }

                // non-clustered shared disks won't be reported
                var nodesInCluster = foundCluster.Machines.Select(machine => machine.HostName);
                var sharedDisks = server.Cluster.SharedDisks.Select(disk => new DiskViewModel(disk, server))
                    .Where(disk => SharedDisks.All(sharedDisk => !sharedDisk.Disk.Name.Equals(disk.Disk.Name, StringComparison.InvariantCultureIgnoreCase)
                                                                 || nodesInCluster.All(nodeName => !nodeName.Equals(sharedDisk.Disk.Server.Name, StringComparison.InvariantCultureIgnoreCase))));

                SharedDisks.AppendAndSort(sharedDisks, viewModel => viewModel.Disk.Name);
            }

            HypervisorsGuestVmsCount += server.GuestVirtualMachinesCount;
            newLocalDisks = server.Disks.Select(disk => new DiskViewModel(disk, server)).ToList();
            LocalDisks.AppendAndSort(newLocalDisks.ToList(), diskViewModel => diskViewModel.Disk.Server.Name);
        }

        /// <summary>
        /// Counts cluster entries across all HyperV and VCenters groups. For example, HyperV groups
        /// with 1 and 2 clusters plus a VCenters group with 3 give 6. Unclustered machines and
        /// other hypervisors add nothing.
        /// </summary>
        private int GetHypervisorsClustersCount()
        {
            var hyperVNodeCount = HyperVs.SelectMany(hyperV => hyperV.Clusters, (hyperV, cluster) => cluster).Count();
            var vCenterNodeCount = VCenters.SelectMany(vCenter => vCenter.Clusters, (vCenter, cluster) => cluster).Count();

            return 0
                + hyperVNodeCount
                + vCenterNodeCount;
        }

        /// <summary>
        /// Uses the credentials cached in the Windows login factory, so with no cached password the
        /// user is prompted.
        /// </summary>
        private async Task<bool> LoadRemoteServer(string communicationProtocol, string address)
        {
            return await LoadRemoteServer(communicationProtocol, address, _loginCredentialsModalFactory.CachedUsername, _loginCredentialsModalFactory.CachedPassword, false);
        }

        /// <summary>
        /// Passes no elevation method or su credentials, so SSH targets loaded through this
        /// overload get those only from the login dialog.
        /// </summary>
        private async Task<bool> LoadRemoteServer(string communicationProtocol, string address, string username, SecureString password, bool captureGuestVmPerformance = false)
        {
            return await LoadRemoteServer(communicationProtocol, address, username, password, null, null, null, captureGuestVmPerformance);
        }

        /// <summary>
        /// Connects to one remote target and adds it to the model. With no password it first shows
        /// the SSH or Windows login dialog, after an SSL check for the vcenter key. A cancellable
        /// progress dialog then stays open while the model adds the server over SSH, through
        /// vCenter selection or over WMI. Three recognised failures lead to a retry dialog; any
        /// other exception is rethrown. It returns false only when the SSL check reports Error or
        /// the login dialog returns false, so a declined retry still returns true.
        /// </summary>
        private async Task<bool> LoadRemoteServer(string communicationProtocol, string address, string username, SecureString password, string elevationMethod, string suUsername, SecureString suPassword, bool captureGuestVmPerformance = false, SecureString sudoPassword = null)
        {
            var usernameFromLoginDialog = username;
            var passwordFromLoginDialog = password;
            SecureString sudoPasswordLoginDialog = sudoPassword;
            var suUsernameLoginDialog = string.Empty;
            SecureString suPasswordLoginDialog = null;
            var sshElevationMethodFromLoginDialog = elevationMethod;

            // Make sure to use elevationMethod (from the Import Server list) if it's su
            if (string.IsNullOrEmpty(elevationMethod) || elevationMethod == SshElevationMethod.SuLogin.ToString().ToLower() || elevationMethod == SshElevationMethod.Su.ToString().ToLower())
            {
                // With the su methods, or with no method (the model then infers su from a su
                // user), the supplied su credentials are kept. For any other method they are
                // replaced by an empty username and a null password before the dialog or
                // connection.
                suUsernameLoginDialog = suUsername;
                suPasswordLoginDialog = suPassword;
            }

            // A non-null password skips every dialog, including the vcenter SSL check, and the
            // credentials are used exactly as given.
            if (password == null)
            {
                ILoginCredentialsModal loginCredentialsModal;
                if (communicationProtocol == SSH_COMMUNICATION_PROTOCOL)
                {
                    // The SSH dialog always receives SslVerificationState.Passed; only the vcenter
                    // path performs a real SSL check.
                    loginCredentialsModal = _sshLoginCredentialsModalFactory.Get(address, username, password, sshElevationMethodFromLoginDialog, suUsernameLoginDialog, suPasswordLoginDialog, SslVerificationState.Passed);
                }
                else
                {
                    var useVSphere = false;
                    if (communicationProtocol == VCENTER_COMMUNICATION_PROTOCOL)
                    {
                        using (var tokenSource = new CancellationTokenSource())
                        {
                            // Error aborts with a message and returns false. Invalid switches the
                            // Windows-style dialog into its vSphere mode through useVSphere. Any
                            // other state proceeds without that mode.
                            var sslVerificationState = (await _model.GetSslVerificationResult(CommunicationProtocol.VCenter, address, tokenSource.Token, null)).GetSslVerificationState();
                            if (sslVerificationState == SslVerificationState.Error)
                            {
                                MessageModalHandler.ShowError(new ErrorDisplaySettings(
                                    "Error",
                                    $"Failed to connect to the EvteTo vSphere SDK at '{address}'.",
                                    ModalButtonType.Cancel));
                                return false;
                            }

                            useVSphere = sslVerificationState == SslVerificationState.Invalid;
                        }
                    }


                    loginCredentialsModal = _loginCredentialsModalFactory.Get(address, username, password, useVSphere);
                }
                _appRunner.AddWindowToStack(loginCredentialsModal.Window);
                var UserLoginDialogResult = loginCredentialsModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(loginCredentialsModal.Window);

                loginCredentialsModal.Close();

                // Only an explicit false cancels; a null dialog result continues with whatever
                // values the dialog holds.
                if (UserLoginDialogResult == false)
                {
                    return false;
                }

                if (communicationProtocol == SSH_COMMUNICATION_PROTOCOL)
                {
                    // The cast holds because the SSH factory built this dialog. Sudo and su values
                    // are read from the dialog only on this path.
                    var valdafenLoginCredentialsModal = (ISshLoginCredentialsModal)loginCredentialsModal;

                    sshElevationMethodFromLoginDialog = valdafenLoginCredentialsModal.ElevationMethod;
                    sudoPasswordLoginDialog = valdafenLoginCredentialsModal.SudoPassword;
                    suUsernameLoginDialog = valdafenLoginCredentialsModal.SuUserName;
                    suPasswordLoginDialog = valdafenLoginCredentialsModal.SuPassword;
                }

                usernameFromLoginDialog = loginCredentialsModal.UserName;
                passwordFromLoginDialog = loginCredentialsModal.Password;

                // The password is cached only when it came from the dialog, while the username
                // below is cached on every call. Both go into both factories, so later imports and
                // cluster siblings reuse them whatever their protocol.
                _loginCredentialsModalFactory.CachedPassword = passwordFromLoginDialog;
                _sshLoginCredentialsModalFactory.CachedPassword = passwordFromLoginDialog;
            }

            _loginCredentialsModalFactory.CachedUsername = usernameFromLoginDialog;
            _sshLoginCredentialsModalFactory.CachedUsername = usernameFromLoginDialog;

            var errorConnecting = false;
            var errorMessage = "";

            // The token source lives only for this attempt. The progress dialog's Cancel button
            // cancels it, and every model call here receives its token.
            using (var tokenSource = new CancellationTokenSource())
            {
                var valdafenProgressBarModal = _progressBarModalFactory.Get(false);
                valdafenProgressBarModal.ViewModel.CancelClicked += (sender, args) => { tokenSource.Cancel(); };

                try
                {
                    IsProcessing.Value = true;
                    _appRunner.AddWindowToStack(valdafenProgressBarModal.Window);
                    valdafenProgressBarModal.Show();

                    if (communicationProtocol == SSH_COMMUNICATION_PROTOCOL)
                    {
                        await _model.AddSshServer(address, sshElevationMethodFromLoginDialog, usernameFromLoginDialog, passwordFromLoginDialog, sudoPasswordLoginDialog, suUsernameLoginDialog, suPasswordLoginDialog, tokenSource.Token, valdafenProgressBarModal.ProgressReport);
                    }
                    else if (communicationProtocol == VCENTER_COMMUNICATION_PROTOCOL)
                    {
                        await HandleVCenterConnection(address, usernameFromLoginDialog, passwordFromLoginDialog, captureGuestVmPerformance, tokenSource.Token, valdafenProgressBarModal.ProgressReport);
                    }
                    else
                    {
                        await _model.AddWmiServer(address, usernameFromLoginDialog, passwordFromLoginDialog, tokenSource.Token, valdafenProgressBarModal.ProgressReport);
                    }
                }
                catch (Exception exception)
                {
                    // Unrecognised exceptions, including cancellation from the progress dialog,
                    // propagate to the caller after the finally block has closed the progress
                    // dialog and cleared IsProcessing.
                    if (!CheckForSupportedException(exception))
                    {
                        throw;
                    }

                    errorConnecting = true;
                    errorMessage = BuildRetryErrorMessageString(exception, address);
                }
                finally
                {
                    _appRunner.RemoveWindowFromStack(valdafenProgressBarModal.Window);
                    valdafenProgressBarModal.Close();
                    IsProcessing.Value = false;
                }
            }

            // The retry prompt appears only after the progress dialog is gone. Choosing retry
            // recurses with the same username and password, so no login dialog appears; any other
            // answer falls through to return true.
            if (errorConnecting)
            {
                var retryMessage = _retryErrorMessageModalFactory.Get(errorMessage);
                _appRunner.AddWindowToStack(retryMessage.Window);
                var retryResult = retryMessage.ShowDialog();
                _appRunner.RemoveWindowFromStack(retryMessage.Window);
                retryMessage.Close();

                if (retryResult == true)
                {
                    // The elevation method, sudo password and su credentials are passed on to the
                    // retried call.
                    return await LoadRemoteServer(communicationProtocol, address, usernameFromLoginDialog, passwordFromLoginDialog, sshElevationMethodFromLoginDialog, suUsernameLoginDialog, suPasswordLoginDialog, captureGuestVmPerformance, sudoPasswordLoginDialog);
                }
            }

            return true;
        }

        /// <summary>
        /// Refuses addresses for which _model.IsEsxiServer is true, showing an error and returning
        /// normally, so the caller treats the target as handled. Otherwise the factory builds the
        /// infrastructure selection dialog from the credentials, token and progress. Only a true
        /// dialog result adds the target with the chosen datacenters, clusters and instance UUID.
        /// </summary>
        private async Task HandleVCenterConnection(string serverAddress, string username, SecureString password, bool captureGuestVmPerformance, CancellationToken cancellationToken, IProgress<IProgressDetails> progress)
        {
            if (await _model.IsEsxiServer(serverAddress, cancellationToken))
            {
                MessageModalHandler.ShowError(new ErrorDisplaySettings(
                    "Error",
                    new EsxiServerNotSupportedException(serverAddress).Message,
                    ModalButtonType.Cancel));
                return;
            }

            var clusterSelectionModal = await _vSphereInfrastructureSelectionModalFactory.Get(serverAddress, username, password, cancellationToken, progress);

            try
            {
                _appRunner.AddWindowToStack(clusterSelectionModal.Window);
                if (clusterSelectionModal.ShowDialog() == true)
                {
                    await _model.AddVCenterTarget(
                        serverAddress,
                        username,
                        password,
                        clusterSelectionModal.SelectedDatacenters,
                        clusterSelectionModal.SelectedClusters,
                        clusterSelectionModal.VCenterInstanceUuid,
                        captureGuestVmPerformance,
                        cancellationToken,
                        progress);
                }
            }
            finally
            {
                // The dialog is removed from the window stack, closed and its view model disposed
                // even when AddVCenterTarget throws.
                _appRunner.RemoveWindowFromStack(clusterSelectionModal.Window);
                clusterSelectionModal.Close();
                clusterSelectionModal.ViewModel?.Dispose();
            }
        }

        /// <summary>
        /// Recognises retryable failures by exact message text. The outer message is checked for
        /// the invalid-credentials or connection-failure text, and the inner exception's message
        /// for the RPC-failure text. Any other wording makes the exception non-retryable, so
        /// LoadRemoteServer rethrows it.
        /// </summary>
        private static bool CheckForSupportedException(Exception exception)
        {
            var isInvalidCredentialsException = exception.Message == "Invalid credentials";
            var isConnectionException = exception.Message == "An error occurred establishing the connection, verify that the target configuration is valid";
            var isRpcFailedException =
                exception.InnerException?.Message ==
                "The remote procedure call failed. (Exception from HRESULT: 0x800706BE)";

            return isInvalidCredentialsException || isConnectionException || isRpcFailedException;
        }

        /// <summary>
        /// Uses the same three message tests as CheckForSupportedException to pick the retry text.
        /// For example, an exception whose message is the connection-failure text yields
        /// GetConnectionErrorMessage with the address inserted. The generic fallback is reachable
        /// only for exceptions that CheckForSupportedException would reject.
        /// </summary>
        private static string BuildRetryErrorMessageString(Exception exception, string address)
        {
            return exception.Message switch
            {
                "Invalid credentials" =>
                    GetInvalidCredentialsMessage(),
                "An error occurred establishing the connection, verify that the target configuration is valid" =>
                    GetConnectionErrorMessage(address),
                _ =>
                    exception.InnerException?.Message ==
                    "The remote procedure call failed. (Exception from HRESULT: 0x800706BE)"
                        ? GetRemoteProcedureFailedErrorMessage(address)
                        : "There has been an error"
            };
        }

        private static string GetInvalidCredentialsMessage()
        {
            return "Authentication failed. Bad username and password.\n\n" +
                   "If you would like to retry the connection, click 'Retry'. " +
                   "If you would like to cancel the attempt, click 'Cancel'";
        }

        private static string GetConnectionErrorMessage(string address)
        {
            return "The Collector was unable to reach " + address + ".\n" +
                   "The error returned indicates that the RPC network service at that address was unreachable.\n\n" +
                   "The RPC service is a required subsystem on the remote server used for WMI, the remote protocol that GartaTro uses to communicate.\n\n" +
                   "Possible causes for this include:\n\n" +
                   "- Incorrect address.\n- Firewall is blocking the WMI/RPC requests.\n- WMI (or RPC) has been disabled entirely on the remote server.\n\n" +
                   "Check the address and any firewall issues and try again." +
                   "\n\n" +
                   "Alternatively, you can copy GartaTro.exe to the server and run it locally." +
                   " To combine the resulting *.SIOKIT files into a single report, start the collections within a few minutes of each other.\n\n" +
                   " If you would like to cancel the attempt, click 'Cancel'";
        }

        /// <summary>
        /// Picks a directory error text from the exception message. If the message contains
        /// "domain", "not" and "found" anywhere, in any case and order, or contains "The server is
        /// not operational", the domain-not-found text is used; for example, "Domain controller not
        /// found" matches. Matching is by substring, so "not" inside "cannot" also counts. Any
        /// other non-blank message is appended to a generic line, and a null exception gives the
        /// generic advice.
        /// </summary>
        private string GetActiveDirectoryConnectionErrorMessage(Exception exception)
        {
            var details = exception?.Message ?? string.Empty;

            var isDomainNotFound = (details.IndexOf("domain", StringComparison.OrdinalIgnoreCase) >= 0
                                    && details.IndexOf("not", StringComparison.OrdinalIgnoreCase) >= 0
                                    && details.IndexOf("found", StringComparison.OrdinalIgnoreCase) >= 0)
                                   || details.Contains("The server is not operational");

            if (isDomainNotFound)
            {
                return "The specified Active Directory domain was not found.";
            }

            if (!string.IsNullOrWhiteSpace(details))
            {
                return $"Could not connect to Active Directory.{Environment.NewLine}{details}";
            }

            return "Could not connect to Active Directory. Please verify domain/network settings and try again.";
        }

        private static string GetRemoteProcedureFailedErrorMessage(string address)
        {
            return "Failed to connect to the WMI server on " + address + ".\n\n" +
                   "There might be a network problem or the server might be offline. " +
                   "Try again.\n\n" +
                   "If this problem persists, there might be an issue with the WMI configuration " +
                   "on the remote server. In this case, the best workaround is to copy " +
                   "the GartaTro.exe to the server and attempt to run it locally." +
                   " To combine the resulting *.SIOKIT files into a single report, start the collections within a few minutes of each other.\n";
        }

        /// <summary>
        /// In inventory mode the result is the outcome of the report save. Otherwise it stamps the
        /// current local time and SelectedDuration onto the configuration value, writes it back
        /// through Value and returns true at once. Nothing is captured here; StartCapture then
        /// raises NextClicked.
        /// </summary>
        private Task<bool> OnStartCapture()
        {
            if (IsInventoryMode)
            {
                return SaveInventoryReportTask();
            }

            var config = _syvoVelConfig.Configuration.Value;
            config.StartTime = DateTime.Now;
            config.CollectionSelectedDuration = SelectedDuration;

            _syvoVelConfig.Configuration.Value = config;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Adds this machine, or a cluster sibling reached through the local path when an address
        /// is given, to the model behind a cancellable progress dialog. Any exception is logged,
        /// and any other than cancellation is shown as an error. Only a successful AddLocalServer
        /// sets _localSystemAdded; on failure it keeps the value it had before the call.
        /// </summary>
        private async Task AddLocalSystemButtonClicked(string localServerAddress = null)
        {
            IsProcessing.Value = true;
            CommandManager.InvalidateRequerySuggested();
            var initialLocalSystemAdded = _localSystemAdded;

            using (var tokenSource = new CancellationTokenSource())
            {
                var valdafenProgressBarModal = _progressBarModalFactory.Get(false);
                valdafenProgressBarModal.ViewModel.CancelClicked += (sender, args) => { tokenSource.Cancel(); };

                try
                {
                    _appRunner.AddWindowToStack(valdafenProgressBarModal.Window);
                    valdafenProgressBarModal.Show();

                    // The starting message is reported only when an address is given, and every
                    // caller in this class passes one.
                    if (localServerAddress != null)
                    {
                        valdafenProgressBarModal.ProgressReport.Report(new ProgressDetails($"{localServerAddress} discovery starting..."));
                    }

                    await _model.AddLocalServer(tokenSource.Token, valdafenProgressBarModal.ProgressReport, localServerAddress);
                    _localSystemAdded = true;
                }
                catch (Exception e)
                {
                    if (!initialLocalSystemAdded)
                    {
                        _localSystemAdded = false;
                    }

                    _logger.Error("Exception occurred while adding the local system.", e);
                    if (!(e is OperationCanceledException))
                    {
                        _messageDialog.ShowError(SyvoVelExceptionMessageBuilder.BuildErrorMessageString(e, localServerAddress));
                    }
                }
                finally
                {
                    _appRunner.RemoveWindowFromStack(valdafenProgressBarModal.Window);
                    valdafenProgressBarModal.Close();
                }
            }

            // The busy flag is cleared after the using block, so it stays set until the progress
            // dialog has closed.
            IsProcessing.Value = false;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the remote-server dialog synchronously and maps its protocol onto this class's
        /// keys: SSH to "ssh", WMI to "windows", anything else to "none". The address is whatever
        /// the dialog reports, null when nothing was added. The busy flag is held only while the
        /// dialog is open.
        /// </summary>
        private (string, string) AddRemoteSystemButtonClicked()
        {
            IsProcessing.Value = true;
            CommandManager.InvalidateRequerySuggested();

            var remoteServerConnectionModal = _remoteServerConnectionModalFactory.Get();
            _appRunner.AddWindowToStack(remoteServerConnectionModal.Window);
            remoteServerConnectionModal.ShowDialog();
            _appRunner.RemoveWindowFromStack(remoteServerConnectionModal.Window);

            remoteServerConnectionModal.Close();

            IsProcessing.Value = false;
            CommandManager.InvalidateRequerySuggested();
            var communicationProtocol = string.Empty;

            if (remoteServerConnectionModal.CommunicationProtocol == TargetProtocol.SSH)
            {
                communicationProtocol = SSH_COMMUNICATION_PROTOCOL;
            }
            else if (remoteServerConnectionModal.CommunicationProtocol == TargetProtocol.WMI)
            {
                communicationProtocol = WINDOWS_COMMUNICATION_PROTOCOL;
            }
            else
            {
                communicationProtocol = NONE_COMMUNICATION_PROTOCOL;
            }

            return (remoteServerConnectionModal.AddedServerAddress, communicationProtocol);
        }

        /// <summary>
        /// Shows the directory scan configuration dialog. On true it runs the scan with retries
        /// and, when the model holds any scanned results, shows them. One token source serves every
        /// attempt in the retry loop.
        /// </summary>
        private async Task AddADScanConfigurationButtonClicked()
        {
            using (var tokenSource = new CancellationTokenSource())
            {
                var adScanConfigurationModal = _adScanConfigurationModalFactory.Get();

                _appRunner.AddWindowToStack(adScanConfigurationModal.Window);
                var result = adScanConfigurationModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(adScanConfigurationModal.Window);

                adScanConfigurationModal.Close();

                if (result == true)
                {
                    await ProcessActiveDirectoryScanWithRetry(adScanConfigurationModal, tokenSource);

                    if (_model.AdScannedResults.Any())
                    {
                        ShowActiveDirectoryScanResults();
                    }
                }
            }
        }

        /// <summary>
        /// Loops until a scan succeeds, the user cancels the credential prompt, or an error ends
        /// it. For example, with ShouldPromptForCredentials false, the first attempt passes null
        /// credentials. An authentication failure then sets askForCredentials and loops, the next
        /// pass prompts, and a second authentication failure shows an error and stops. Connection
        /// and other failures show an error and stop at once.
        /// </summary>
        private async Task ProcessActiveDirectoryScanWithRetry(
            IADScanConfigurationModal adScanConfigurationModal,
            CancellationTokenSource tokenSource)
        {
            var askForCredentials = adScanConfigurationModal.ShouldPromptForCredentials;
            // Domain and server are trimmed once and reused unchanged for every attempt; either
            // may be null.
            var domain = adScanConfigurationModal.Domain?.Trim();
            var adServer = adScanConfigurationModal.ADServer?.Trim();

            // Retry loop - continues until user cancels or successful scan
            while (true)
            {
                try
                {
                    string loginDialogUsername = null;
                    SecureString loginDialogPassword = null;

                    if (askForCredentials)
                    {
                        (loginDialogUsername, loginDialogPassword) = GetActiveDirectoryLoginCredentials(domain);
                    }

                    // Exit if user canceled credentials prompt
                    if (askForCredentials && string.IsNullOrEmpty(loginDialogUsername) && loginDialogPassword == null)
                    {
                        break;
                    }

                    // Pass adServer to model for domain controller discovery
                    var valdafenProgressBarModal = _progressBarModalFactory.Get(false);
                    // Cancel only cancels the shared token. A CancellationTokenSource stays
                    // cancelled once cancelled, so later attempts in the same loop receive an
                    // already cancelled token.
                    valdafenProgressBarModal.ViewModel.CancelClicked += (sender, args) => { tokenSource.Cancel(); };

                    try
                    {
                        _appRunner.AddWindowToStack(valdafenProgressBarModal.Window);
                        valdafenProgressBarModal.Show();

                        // ServersOnly comes from the configuration dialog. The results are kept on
                        // the model, and the caller reads them from _model.AdScannedResults
                        // afterwards.
                        await _model.ScanActiveDirectory(domain, loginDialogUsername, loginDialogPassword, adScanConfigurationModal.ServersOnly, tokenSource.Token, valdafenProgressBarModal.ProgressReport, adServer);

                        // Success - exit loop
                        break;
                    }
                    finally
                    {
                        _appRunner.RemoveWindowFromStack(valdafenProgressBarModal.Window);
                        valdafenProgressBarModal.Close();
                    }
                }
                catch (ActiveDirectoryAuthenticationFailedException ex)
                {
                    if (!askForCredentials)
                    {
                        _logger.Error("Active Directory Authentication Failed. Prompting User for Credentials.");
                        askForCredentials = true;
                        // Retry with credentials
                        continue;
                    }
                    else
                    {
                        _logger.Error("Active Directory Authentication Failed.", ex);
                        _messageDialog.ShowError(GetActiveDirectoryConnectionErrorMessage(ex));
                        break;
                    }
                }
                catch (ActiveDirectoryConnectionException ex)
                {
                    // Built from the inner exception, which may be null; in that case
                    // GetActiveDirectoryConnectionErrorMessage falls back to its generic text.
                    _messageDialog.ShowError(GetActiveDirectoryConnectionErrorMessage(ex.InnerException));
                    _logger.Error("Exception occurred while connecting to active directory", ex);
                    break;
                }
                catch (Exception ex)
                {
                    _messageDialog.ShowError($"Active Directory scan failed. {ex.Message}");
                    _logger.Error("Exception occurred while connecting to active directory", ex);
                    break;
                }
            }
        }

        /// <summary>
        /// The results factory may return null, in which case nothing is shown. The
        /// connections-progress dialog appears only after the results dialog returns true while
        /// results are still present, and its own result is not checked.
        /// </summary>
        private void ShowActiveDirectoryScanResults()
        {
            var searchResultsModal = _adSearchResultsModalFactory.Get();

            if (searchResultsModal != null)
            {
                _appRunner.AddWindowToStack(searchResultsModal.Window);
                var searchResultsResult = searchResultsModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(searchResultsModal.Window);
                searchResultsModal.Close();

                if (searchResultsResult == true && _model.AdScannedResults.Any())
                {
                    var connectionsModal = _adConnectionsProgressModalFactory.Get();
                    _appRunner.AddWindowToStack(connectionsModal.Window);
                    connectionsModal.ShowDialog();
                    _appRunner.RemoveWindowFromStack(connectionsModal.Window);
                    connectionsModal.Close();
                }
            }
        }

        private (string username, SecureString password) GetActiveDirectoryLoginCredentials(string domain)
        {
            var username = _loginCredentialsModalFactory.CachedUsername
                ?? $"{Environment.UserDomainName}\\{Environment.UserName}";

            var loginCredentialsModal = _loginCredentialsModalFactory.Get(
                domain,
                username,
                _loginCredentialsModalFactory.CachedPassword,
                false);

            _appRunner.AddWindowToStack(loginCredentialsModal.Window);
            var dialogResult = loginCredentialsModal.ShowDialog();
            _appRunner.RemoveWindowFromStack(loginCredentialsModal.Window);
            loginCredentialsModal.Close();

            if (dialogResult == false)
            {
                return (null, null);
                // Exit entire process if user canceled
                // User explicitly chose to cancel, exit gracefully
            }

            _loginCredentialsModalFactory.CachedUsername = loginCredentialsModal.UserName;
            _loginCredentialsModalFactory.CachedPassword = loginCredentialsModal.Password;

            return (loginCredentialsModal.UserName, loginCredentialsModal.Password);
        }

        /// <summary>
        /// Re-evaluated on any configuration property change, whatever its name, so the flag always
        /// follows UploadOption.
        /// </summary>
        private void SyvoVelConfigurationChanged(object sender, PropertyChangedEventArgs e) => IsInventoryMode = EvaluateIsInventoryMode();
        private bool EvaluateIsInventoryMode() => _syvoVelConfig.Configuration.Value.UploadOption == CollectorRunOutputOptions.InventoryMode;

        /// <summary>
        /// Ties the start button text to the mode. NotifyPropertyChanged fires on every
        /// IsInventoryMode assignment, so the text is reset even when the value did not change.
        /// </summary>
        private void SelfPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsInventoryMode))
            {
                StartCaptureButtonText = IsInventoryMode ? Strings.GetString(StringIndex.PAGE_COLLECTOR_UPLOADOPTION_INVENTORYMODE) : Strings.GetString(StringIndex.PAGE_COLLECTOR_UPLOAD_BUTTON);
            }
        }

        /// <summary>
        /// Returns false without saving when the file dialog is cancelled, which keeps the wizard
        /// on this page. Otherwise it shows a saving label, raises IsProcessing and returns the
        /// model's report task with a continuation. That continuation clears IsProcessing, and it
        /// logs and shows a fault, restores the button text and returns false, so only a
        /// successful save lets StartCapture raise NextClicked.
        /// </summary>
        private Task<bool> SaveInventoryReportTask()
        {
            var saveLocation = GetSaveLocation();

            if (saveLocation == null)
            {
                return Task.FromResult(false);
            }

            StartCaptureButtonText = "Saving File";
            IsProcessing.Value = true;

            return _model.CreateReport(saveLocation).ContinueWith(task =>
            {
                IsProcessing.Value = false;

                if (task.IsFaulted)
                {
                    var errorMessage = "Failed to save inventory report: " + task.Exception?.Flatten().Message;
                    _logger.Error(errorMessage);
                    StartCaptureButtonText = Strings.GetString(StringIndex.PAGE_COLLECTOR_UPLOADOPTION_INVENTORYMODE);
                    _messageDialog.ShowError(errorMessage);
                    return false;
                }

                return true;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Chooses a ZIP file when any VCenters group exists and an Excel file otherwise. The
        /// proposed name sits in the executable's directory and uses one of two prefixes, picked by
        /// IsUnregisteredUser, followed by the current date as month_day_year without leading
        /// zeros. It returns the chosen path, or null unless the dialog returns OK.
        /// </summary>
        private string GetSaveLocation()
        {
            var isVCenterInPlay = HasVCenters;
            var filter = isVCenterInPlay ? "ZIP files (*.zip)|*.zip" : "Excel Files (*.xlsx)|*.xlsx";
            var extension = isVCenterInPlay ? ".zip" : ".xlsx";
            _saveFileDialog.Reset();
            _saveFileDialog.Filter = filter;

            var exePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) ?? string.Empty;
            var nowDateString = DateTime.Now.ToString("M_d_yyyy");
            var initialFileName = _metaConfiguration.IsUnregisteredUser
                ? "GartaTroPE_" + nowDateString
                : "GartaTro_" + nowDateString;

            _saveFileDialog.InitialDirectory = null;
            _saveFileDialog.InitialDirectory = exePath;

            //Build the initial file path in the executable's directory
            var filePath = Path.Combine(exePath, initialFileName + extension);
            var counter = 1;

            // Adds a counter until the proposed name is free. For example, if name.xlsx and name
            // (1).xlsx exist, the dialog suggests name (2).xlsx. Only the executable's directory
            // is checked.
            while (File.Exists(filePath))
            {
                filePath = Path.Combine(exePath, $"{initialFileName} ({counter++}){extension}");
            }

            var fileName = Path.GetFileName(filePath);
            _saveFileDialog.FileName = fileName;
            var result = _saveFileDialog.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            var resultFileName = _saveFileDialog.FileName;

            return resultFileName;
        }

        /// <summary>
        /// Falls back to the caller's member name when no name is given; every call in this class
        /// passes nameof explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Resolves all labels once through Strings. Apart from StartCaptureButtonText, these label
        /// properties raise no PropertyChanged, so they must be set before the view binds.
        /// </summary>
        private void InitializeLabels()
        {
            BackButtonText = Strings.GetString(StringIndex.BACK);
            DurationDropDownLabel = Strings.GetString(StringIndex.PAGE1_LABEL_COLLECTIONDURATION);
            AddRemoteServerButtonText = Strings.GetString(StringIndex.ADDREMOTESERVER);
            AddLocalSystemButtonText = Strings.GetString(StringIndex.ADDLOCALSYSTEM);
            SearchADButtonText = Strings.GetString(StringIndex.ADDACTIVEDIRECTORY);
            ImportServerListText = Strings.GetString(StringIndex.IMPORTSERVERLIST);
            PhysicalMachinesText = Strings.GetString(StringIndex.PAGE_SERVERS_PHYSICALMACHINES);
            HypervisorsText = Strings.GetString(StringIndex.PAGE_SERVERS_HYPERVISORS);
            VirtualMachinesText = Strings.GetString(StringIndex.PAGE_SERVERS_GUESTVMS);
            PhysicalServersWindowsText = Strings.GetString(StringIndex.PAGE_SERVERS_PHYSICALSERVERSWINDOWS);
            PhysicalServersLinuxText = Strings.GetString(StringIndex.PAGE_SERVERS_PHYSICALSERVERSLINUX);
            HypervisorsVCentersText = Strings.GetString(StringIndex.PAGE_SERVERS_VHYPERVISORSVCENTERS);
            HypervisorsHyperVsText = Strings.GetString(StringIndex.PAGE_SERVERS_VHYPERVISORSHYPERVS);
            HypervisorsClustersText = Strings.GetString(StringIndex.PAGE_SERVERS_VHYPERVISORSCLUSTERS);
            OtherHypervisorsText = Strings.GetString(StringIndex.PAGE_SERVERS_VHYPERVISORSOTHER);
            VirtualMachinesTargetedText = Strings.GetString(StringIndex.PAGE_SERVERS_VMSTARGETED);
            VirtualMachinesDetectedText = Strings.GetString(StringIndex.PAGE_SERVERS_VMSDETECTED);
            HostNameColumnHeader = Strings.GetString(StringIndex.HOSTNAMECOLUMNHEADER);
            PhysicalMachinesText = Strings.GetString(StringIndex.PAGE_SERVERS_PHYSICALMACHINES);
            ServerCountLabelText = Strings.GetString(StringIndex.PAGE_SERVERS_SERVERCOUNTLABEL);
            LocalDisksText = Strings.GetString(StringIndex.PAGE_SERVERS_DISKS);
            VirtualMachinesCountLabelText = Strings.GetString(StringIndex.PAGE_SERVERS_VMSCOUNTLABEL);
            ClusterDiskCountLabelText = Strings.GetString(StringIndex.CLUSTERLABEL);
            SharedDisksText = Strings.GetString(StringIndex.PAGE_SERVERS_SHAREDDISKS);
            DiskCountLabelText = Strings.GetString(StringIndex.DISKSCOUNTLABELTEXT);
            ServerNameColumnHeader = Strings.GetString(StringIndex.SERVERNAMECOLUMNHEADER);
            NameColumnHeader = Strings.GetString(StringIndex.NAMECOLUMNHEADER);
            CapacityColumnHeader = Strings.GetString(StringIndex.CAPACITYCOLUMNHEADER);
            OperatingSystemColumnHeader = Strings.GetString(StringIndex.OSCOLUMNHEADER);
            VCenterCountLabelText = Strings.GetString(StringIndex.PAGE_SERVERS_VCENTERCOUNTLABEL);
            ClusterCountLabelText = Strings.GetString(StringIndex.CLUSTERCOUNTLABEL);
            HypervisorCountLabelText = Strings.GetString(StringIndex.HYPERVISORSCOUNTLABEL);
            GuestVmCountLabelText = Strings.GetString(StringIndex.GUESTVMSCOUNTLABEL);
            StartCaptureButtonText = Strings.GetString(StringIndex.PAGE_COLLECTOR_UPLOAD_BUTTON);
            NoTargetsText = Strings.GetString(StringIndex.PAGE1_LABEL_NO_TARGETS);

            SetDurationOptions();
        }

        /// <summary>
        /// Builds eleven options in ascending order, each label filled from a localised format
        /// string with its number. Days are built as multiples of 24 hours rather than with a day
        /// component.
        /// </summary>
        private void SetDurationOptions()
        {
            var durationOptionsList = new List<DropDownOptions>();
            var minutesStringFormat = Strings.GetString(StringIndex.PAGE_HELP_COLLECTION_DURATION_MINUTES);

            //Add 10 minute option
            var minutes = 10;
            var timeSpanInMinutes = new TimeSpan(0, minutes, 0);
            durationOptionsList.Add(CreateDropDownOptions(string.Format(minutesStringFormat, minutes), timeSpanInMinutes));

            var hoursStringFormat = Strings.GetString(StringIndex.PAGE_HELP_COLLECTION_DURATION_HOURS);

            //Add hour options for 4,8,12, and 24 hours
            var hourOptions = new[] { 4, 8, 12, 24 };
            foreach (var hour in hourOptions)
            {
                var timeSpanInHours = new TimeSpan(hour, 0, 0);
                durationOptionsList.Add(CreateDropDownOptions(string.Format(hoursStringFormat, hour), timeSpanInHours));
            }

            var daysStringFormat = Strings.GetString(StringIndex.PAGE_HELP_COLLECTION_DURATION_MULTIDAYS);

            //Add day(s) options for 2 to 7 days
            for (int day = 2; day <= 7; day++)
            {
                // TimeSpan(hours, 0, 0) accepts more than 24 hours, so 3 days becomes 72 hours
                // with TotalMinutes 4320.
                var timeSpanInDays = new TimeSpan(day * 24, 0, 0);
                durationOptionsList.Add(CreateDropDownOptions(string.Format(daysStringFormat, day), timeSpanInDays));
            }

            DurationOptions = new(durationOptionsList);
            // The default is found by comparing TotalMinutes with 1440 within 0.1, which picks the
            // 24-hour entry. First throws if the list ever lacks a 24-hour option.
            SelectedDuration = DurationOptions.First(durationOption => Math.Abs(durationOption.Time.TotalMinutes - 24 * 60) < 0.1).Time;
        }

        /// <summary>
        /// Every option starts enabled and shares the same tooltip text; only the description and
        /// time differ between options.
        /// </summary>
        private static DropDownOptions CreateDropDownOptions(string optionDescription, TimeSpan time) =>
            new()
            {
                Description = optionDescription,
                Time = time,

                IsEnabled = new NotifyObject<bool>
                {
                    Value = true
                },

                ToolTip = Strings.GetString(StringIndex.PAGE_HELP_COLLECTION_DURATION)
            };
    }
}
