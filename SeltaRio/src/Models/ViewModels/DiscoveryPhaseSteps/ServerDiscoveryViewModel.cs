/*
 * Holds the state behind the server discovery step: label text, collections of discovered servers,
 * disks, hypervisors and virtual machines, the counts shown with them, and flags that decide which
 * sections exist and which are expanded. The constructor creates empty collections, loads the
 * label text through Strings.GetString and wires each visibility toggle command to invert one Show
 * flag. Code outside the class fills the collections and sets the Has and count properties; some
 * of those setters skip notification when the value is unchanged, and several also announce the
 * derived properties ShowAddServerLinkMessage, TotalVirtualMachinesCount and
 * HasDirectlyTargetedVirtualMachines, whose getters read these fields.
 */
using DotNetPLog;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class ServerDiscoveryViewModel : SelectServersStepViewModel
    {
        /// <summary>
        /// Header and label text properties are plain auto-properties with no change notification,
        /// so WPF bindings only see what was assigned before the view read them, which is why the
        /// constructor fills them all.
        /// </summary>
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
        public string NotInClusterText { get; set; }
        public string PhysicalServersWindowsText { get; set; }
        public string PhysicalServersLinuxText { get; set; }
        public string HypervisorsVCentersText { get; set; }
        public string HypervisorsHyperVsText { get; set; }
        public string OtherHypervisorsText { get; set; }
        public string HypervisorsClustersText { get; set; }
        public string VirtualMachinesTargetedText { get; set; }
        public string VirtualMachinesDetectedText { get; set; }

        /// <summary>
        /// SwitchTileMode is the only command here with a setter and the constructor never assigns
        /// it, so it stays null until outside code supplies one; the eight toggle commands below
        /// are get-only and fixed in the constructor.
        /// </summary>
        public ICommand SwitchTileMode { get; set; }
        public ICommand PhysicalServerVisibilityToggle { get; }
        public ICommand VirtualMachinesVisibilityToggle { get; }
        public ICommand LocalDisksVisibilityToggle { get; }
        public ICommand HypervisorVisibilityToggle { get; }
        public ICommand VCenterVisibilityToggle { get; }
        public ICommand HyperVVisibilityToggle { get; }
        public ICommand OtherHypervisorsVisibilityToggle { get; }
        public ICommand SharedDisksVisibilityToggle { get; }

        /// <summary>
        /// The tile and list flags are separate fields and neither setter changes the other, so
        /// keeping them consistent when switching modes is up to the caller.
        /// </summary>
        private bool _showTileView;
        private bool _showListView;
        /// <summary>
        /// Show flags hold whether each section is expanded; only ShowListView is set in the
        /// constructor, so every section starts collapsed until its toggle command runs.
        /// </summary>
        private bool _showPhysicalServer;
        private bool _showHypervisors;
        private bool _showVCenters;
        private bool _showHyperVs;
        private bool _showOtherHypervisors;
        private bool _showVirtualMachines;
        private bool _showLocalDisks;
        private bool _showSharedDisks;
        /// <summary>
        /// Has flags are set from outside and are not computed from the collections, so adding
        /// items to LocalDisks alone leaves HasLocalDisks and HasAnyDisks unchanged.
        /// </summary>
        private bool _hasPhysicalServers;
        private bool _hasHypervisors;
        private bool _hasVCenters;
        private bool _hasHyperVs;
        private bool _hasOtherHypervisors;
        private bool _hasVirtualMachines;
        private bool _hasAnyDisks;
        private bool _hasLocalDisks;
        private bool _hasSharedDisks;
        private int _physicalServersWindowsCount;
        private int _physicalServersLinuxCount;
        private int _hypervisorsClustersCount;
        /// <summary>
        /// Guest VM count is a signed long, unlike the unsigned targeted and detected counts, and
        /// it is not part of TotalVirtualMachinesCount.
        /// </summary>
        private long _hypervisorsGuestVmsCount;
        /// <summary>
        /// The entire fleet of directly targeted virtual machines
        /// </summary>
        private uint _virtualMachinesTargetedCount;
        /// <summary>
        /// Counterpart of the targeted count; the two fields are summed in
        /// TotalVirtualMachinesCount.
        /// </summary>
        private uint _virtualMachinesDetectedCount;

        /// <summary>
        /// Backing collections are created in the constructor so bindings start with empty lists
        /// rather than null; assigning the fields there raises no notification, while the public
        /// setters replace the whole collection and announce it.
        /// </summary>
        private ObservableCollection<ServerViewModel> _physicalServers;
        private ObservableCollection<DiskViewModel> _localDisks;
        private ObservableCollection<DiskViewModel> _sharedDisks;
        private ObservableCollection<VirtualMachineViewModel> _targetedVirtualMachines;
        
        /// <summary>
        /// vCenters and Hyper-V hosts each get a HypervisorListViewModel, while other hypervisors
        /// are represented only by a flat list of their virtual machines.
        /// </summary>
        private HypervisorListViewModel _vCentres;
        private HypervisorListViewModel _hyperVs;
        private ObservableCollection<VirtualMachineViewModel> _otherHypervisorsVirtualMachines;
        
        public ObservableCollection<ServerViewModel> PhysicalServers
        {
            get
            {
                return _physicalServers;
            }
            set
            {
                // A binding holds the old collection instance, so replacing it needs this
                // notification; additions and removals inside the collection are reported by
                // ObservableCollection itself.
                _physicalServers = value;
                // Property names in these setters are string literals, so renaming a property
                // means updating its literal too, or the view stops refreshing.
                NotifyPropertyChanged("PhysicalServers");
            }
        }

        public HypervisorListViewModel VCenters
        {
            get
            {
                return _vCentres;
            }
            set
            {
                _vCentres = value;
                NotifyPropertyChanged("VCenters");
            }
        }

        public HypervisorListViewModel HyperVs
        {
            get
            {
                return _hyperVs;
            }
            set
            {
                _hyperVs = value;
                NotifyPropertyChanged("HyperVs");
            } 
        }

        public ObservableCollection<VirtualMachineViewModel> OtherHypervisorsVirtualMachines
        {
            get
            {
                return _otherHypervisorsVirtualMachines;
            }
            set
            {
                _otherHypervisorsVirtualMachines = value;
                NotifyPropertyChanged("OtherHypervisorsVirtualMachines");
            }
        }

        public ObservableCollection<DiskViewModel> LocalDisks
        {
            get
            {
                return _localDisks;
            }
            set
            {
                _localDisks = value;
                NotifyPropertyChanged("LocalDisks");
            }
        }

        public ObservableCollection<DiskViewModel> SharedDisks
        {
            get
            {
                return _sharedDisks;
            }
            set
            {
                _sharedDisks = value;
                NotifyPropertyChanged("SharedDisks");
            }
        }

        public ObservableCollection<VirtualMachineViewModel> TargetedVirtualMachines
        {
            get
            {
                return _targetedVirtualMachines;
            }
            set
            {
                _targetedVirtualMachines = value;
                NotifyPropertyChanged("TargetedVirtualMachines");
            }
        }

        /// <summary>
        /// Both view-mode setters also announce ShowAddServerLinkMessage, because that computed
        /// property reads ShowTileView and a binding would otherwise keep its old value.
        /// </summary>
        public bool ShowListView
        {
            get { return _showListView; }
            set
            {
                _showListView = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }
        }

        public bool ShowTileView
        {
            get { return _showTileView; }
            set { 
                _showTileView = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            }
        }

        /// <summary>
        /// Show setters notify on every assignment, even an unchanged value, and are inverted by
        /// the toggle commands built in the constructor.
        /// </summary>
        public bool ShowPhysicalServer
        {
            get { return _showPhysicalServer; }
            set
            {
                _showPhysicalServer = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowHypervisors
        {
            get { return _showHypervisors; }
            set
            {
                _showHypervisors = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowVCenters
        {
            get { return _showVCenters; }
            set
            {
                _showVCenters = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowHyperVs
        {
            get { return _showHyperVs; }
            set
            {
                _showHyperVs = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowOtherHypervisors
        {
            get { return _showOtherHypervisors; }
            set
            {
                _showOtherHypervisors = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowVirtualMachines
        {
            get { return _showVirtualMachines; }
            set
            {
                _showVirtualMachines = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowLocalDisks
        {
            get { return _showLocalDisks; }
            set
            {
                _showLocalDisks = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowSharedDisks
        {
            get { return _showSharedDisks; }
            set
            {
                _showSharedDisks = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// True only when no disks are recorded and tile view is off: HasAnyDisks false with
        /// ShowTileView false gives true, and either one true gives false. Being computed, it
        /// relies on the HasAnyDisks, ShowTileView and ShowListView setters to announce it.
        /// </summary>
        public bool ShowAddServerLinkMessage => !HasAnyDisks && !ShowTileView;

        public bool HasAnyDisks
        {
            get
            {
                return _hasAnyDisks;
            }
            set
            {
                // With this equality guard, setting the same value again raises nothing, including
                // no refresh of ShowAddServerLinkMessage.
                if (value != _hasAnyDisks)
                {
                    _hasAnyDisks = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
                }
            }
        }

        /// <summary>
        /// Set independently of HasAnyDisks: turning this on does not turn HasAnyDisks on, so the
        /// add-server message can still show.
        /// </summary>
        public bool HasLocalDisks {
            get
            {
                return _hasLocalDisks;
            }
            set
            {
                if (value != _hasLocalDisks)
                {
                    _hasLocalDisks = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasSharedDisks
        {
            get
            {
                return _hasSharedDisks;
            }
            set
            {
                if (value != _hasSharedDisks)
                {
                    _hasSharedDisks = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasPhysicalServers
        {
            get
            {
                return _hasPhysicalServers;
            }
            set
            {
                if (value != _hasPhysicalServers)
                {
                    _hasPhysicalServers = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the disk and physical-server flags above, the hypervisor and virtual machine
        /// flags have no equality guard and notify on each assignment.
        /// </summary>
        public bool HasHypervisors
        {
            get
            {
                return _hasHypervisors;
            }
            set
            {
                _hasHypervisors = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasVCenters
        {
            get
            {
                return _hasVCenters;
            }
            set
            {
                _hasVCenters = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasHyperVs
        {
            get
            {
                return _hasHyperVs;
            }
            set
            {
                _hasHyperVs = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasOtherHypervisors
        {
            get
            {
                return _hasOtherHypervisors;
            }
            set
            {
                _hasOtherHypervisors = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasVirtualMachines
        {
            get
            {
                return _hasVirtualMachines;
            }
            set
            {
                _hasVirtualMachines = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Count setters skip notification when the value is unchanged, so refreshing with the same
        /// totals causes no view update.
        /// </summary>
        public int PhysicalServersWindowsCount
        {
            get
            {
                return _physicalServersWindowsCount;
            }
            set
            {
                if (value != _physicalServersWindowsCount)
                {
                    _physicalServersWindowsCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int PhysicalServersLinuxCount
        {
            get
            {
                return _physicalServersLinuxCount;
            }
            set
            {
                if (value != _physicalServersLinuxCount)
                {
                    _physicalServersLinuxCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int HypervisorsClustersCount
        {
            get
            {
                return _hypervisorsClustersCount;
            }
            set
            {
                if (value != _hypervisorsClustersCount)
                {
                    _hypervisorsClustersCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public long HypervisorsGuestVmsCount
        {
            get
            {
                return _hypervisorsGuestVmsCount;
            }
            set
            {
                if (value != _hypervisorsGuestVmsCount)
                {
                    _hypervisorsGuestVmsCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True whenever the targeted count is nonzero, for example 1 targeted and 0 detected gives
        /// true; only the targeted setter announces it, since the detected count does not affect
        /// it.
        /// </summary>
        public bool HasDirectlyTargetedVirtualMachines => VirtualMachinesTargetedCount != 0;

        public uint VirtualMachinesTargetedCount
        {
            get
            {
                return _virtualMachinesTargetedCount;
            }
            set
            {
                if (value != _virtualMachinesTargetedCount)
                {
                    _virtualMachinesTargetedCount = value;
                    NotifyPropertyChanged();
                    // Both count setters must announce TotalVirtualMachinesCount because it is
                    // computed from their fields; the names here are literals that must follow any
                    // rename.
                    NotifyPropertyChanged("TotalVirtualMachinesCount");
                    NotifyPropertyChanged("HasDirectlyTargetedVirtualMachines");
                }
            }
        }

        public uint VirtualMachinesDetectedCount
        {
            get
            {
                return _virtualMachinesDetectedCount;
            }
            set {
                if (value != _virtualMachinesDetectedCount)
                {
                    _virtualMachinesDetectedCount = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("TotalVirtualMachinesCount");
                }
            }
        }

        /// <summary>
        /// Sum of the two uint fields, for example 3 targeted and 5 detected give 8; in C#'s
        /// default unchecked context a sum above uint.MaxValue wraps around instead of throwing.
        /// </summary>
        public uint TotalVirtualMachinesCount => _virtualMachinesTargetedCount + _virtualMachinesDetectedCount;

        public ServerDiscoveryViewModel()
        {
            // ShowListView is set through its property, so its notifications fire before any view
            // is listening; the other Show flags keep their default false.
            ShowListView = true;

            // Each toggle ignores its command parameter and inverts one Show flag through its
            // property setter, so the bound section is notified and expands or collapses.
            PhysicalServerVisibilityToggle = new RelayCommand((obj) => { ShowPhysicalServer = !ShowPhysicalServer; });
            VirtualMachinesVisibilityToggle = new RelayCommand((obj) => { ShowVirtualMachines = !ShowVirtualMachines; });
            LocalDisksVisibilityToggle = new RelayCommand((obj) => { ShowLocalDisks = !ShowLocalDisks; });
            SharedDisksVisibilityToggle = new RelayCommand((obj) => { ShowSharedDisks = !ShowSharedDisks; });
            HypervisorVisibilityToggle = new RelayCommand((obj) => { ShowHypervisors = !ShowHypervisors; });
            VCenterVisibilityToggle = new RelayCommand((obj) => { ShowVCenters = !ShowVCenters; });
            HyperVVisibilityToggle = new RelayCommand((obj) => { ShowHyperVs = !ShowHyperVs; });
            OtherHypervisorsVisibilityToggle = new RelayCommand((obj) => { ShowOtherHypervisors = !ShowOtherHypervisors; });

            this._physicalServers = new ObservableCollection<ServerViewModel>();
            // Both hypervisor lists start as empty HypervisorListViewModel instances, so VCenters
            // and HyperVs are non-null unless replaced through their setters.
            this._vCentres = new HypervisorListViewModel();
            this._hyperVs = new HypervisorListViewModel();
            this._otherHypervisorsVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();
            this._localDisks = new ObservableCollection<DiskViewModel>();
            this._sharedDisks = new ObservableCollection<DiskViewModel>();
            this._targetedVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();

            // Button and dropdown labels here, and the section headings below, are properties
            // declared outside this class and are filled in alongside its own.
            this.BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBackText);
            this.DurationDropDownLabel = Strings.GetString(Strings.StringIndex.HostCollectLblSecondsToCollect);
            this.AddRemoteServerButtonText = Strings.GetString(Strings.StringIndex.HostCollectAddLinuxServer);
            this.AddLocalSystemButtonText = Strings.GetString(Strings.StringIndex.HostCollectAddWindowsClient);
            this.SearchADButtonText = Strings.GetString(Strings.StringIndex.HostCollectSearchAD);
            this.ImportServerListText = Strings.GetString(Strings.StringIndex.HostCollectImportServerList);
            this.NoTargetsText = Strings.GetString(Strings.StringIndex.HostCollectNoServersWereAdded);

            this.PhysicalMachinesText = Strings.GetString(Strings.StringIndex.HostCollectHeaderServers);
            this.HypervisorsText = Strings.GetString(Strings.StringIndex.HostCollectHeaderHypervisor);
            this.VirtualMachinesText = Strings.GetString(Strings.StringIndex.HostCollectHeaderVirtualMachine);

            // Section headings for the physical server, hypervisor and virtual machine summaries,
            // each looked up by its Strings.StringIndex key.
            this.PhysicalServersWindowsText = Strings.GetString(Strings.StringIndex.HostCollectLblWindowsServer);
            this.PhysicalServersLinuxText = Strings.GetString(Strings.StringIndex.HostCollectLblLinuxServer);
            this.HypervisorsVCentersText = Strings.GetString(Strings.StringIndex.HostCollectBtnVCenter);
            this.HypervisorsHyperVsText = Strings.GetString(Strings.StringIndex.HostCollectAddHyperV);
            this.HypervisorsClustersText = Strings.GetString(Strings.StringIndex.HostCollectClusters);
            this.OtherHypervisorsText = Strings.GetString(Strings.StringIndex.HostCollectOtherHypersVisors);
            this.VirtualMachinesTargetedText = Strings.GetString(Strings.StringIndex.HostCollectTargetedHeadding);
            this.VirtualMachinesDetectedText = Strings.GetString(Strings.StringIndex.HostCollectDetectedHeading);

            // Column headers and count labels, including OperatingSystemColumnHeader, which is
            // declared outside this class.
            this.HostNameColumnHeader = Strings.GetString(Strings.StringIndex.HostCollectLblHostName);
            this.PhysicalMachinesText = Strings.GetString(Strings.StringIndex.HostCollectHeaderServers);
            this.ServerCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectHeaderServerCount); ;
            this.LocalDisksText = Strings.GetString(Strings.StringIndex.HostCollectLocalDisks);
            this.VirtualMachinesCountLabelText  = Strings.GetString(Strings.StringIndex.HostCollectHeaderVmCount);
            this.ClusterDiskCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectClusterDiskCount);
            this.SharedDisksText = Strings.GetString(Strings.StringIndex.HostCollectSharedDisks);
            this.DiskCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectHeaderDiskCount);
            this.ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.HostCollectLblServerName);
            this.NameColumnHeader = Strings.GetString(Strings.StringIndex.HostCollectLblName);
            this.CapacityColumnHeader = Strings.GetString(Strings.StringIndex.HostCollectCapacity);
            this.OperatingSystemColumnHeader = Strings.GetString(Strings.StringIndex.HostCollectLblOpSys);
            this.VCenterCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectCmbVCenters);
            this.ClusterCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectLblVCenterClusterCount);
            this.HypervisorCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectLblHyperHostCount);
            this.GuestVmCountLabelText = Strings.GetString(Strings.StringIndex.HostCollectLblGuestVmCount);
            this.NotInClusterText = Strings.GetString(Strings.StringIndex.HostCollectNotInCluster);
        }
    }
}
