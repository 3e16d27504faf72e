/*
 * Binds the server discovery panel of the wizard. Discovered items arrive as collections of view
 * models: physical servers, vCenter and Hyper-V hypervisor lists, virtual machines from other
 * hypervisors or targeted directly, and local and shared disks. Read-only counts and Has flags
 * summarize those collections. Show flags govern which sections and which layout are visible.
 * Commands add targets, toggle sections and start capture, and the remaining strings are display
 * labels.
 */
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery.Impl;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using GartaTro.AssetType.Hitachi.Discovery;
using GartaTro.AssetType.PowerMax.Discovery;
using GartaTro.AssetType.Unity.Discovery;
using DotNetPLog;
using SeltaRio.Utility;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryViewModel : IWizardPanelViewModel, IDisposable, INotifyPropertyChanged
    {

        /// <summary>
        /// Duration dropdown choices, with the picked span held as a TimeSpan in SelectedDuration.
        /// </summary>
        ObservableCollection<DropDownOptions> DurationOptions { get; set; }                
        TimeSpan SelectedDuration { get; set; }      
        ObservableCollection<ServerViewModel> PhysicalServers { get; set; }      
        /// <summary>
        /// vCenter and Hyper-V hosts are each wrapped in a HypervisorListViewModel instead of a
        /// plain ObservableCollection like the other groups.
        /// </summary>
        HypervisorListViewModel VCenters { get; set; }
        HypervisorListViewModel HyperVs { get; set; }
        /// <summary>
        /// Virtual machines belonging to hypervisors outside the vCenter and Hyper-V groups.
        /// </summary>
        ObservableCollection<VirtualMachineViewModel> OtherHypervisorsVirtualMachines { get; set; }      
        ObservableCollection<DiskViewModel> LocalDisks { get; set; }
        ObservableCollection<DiskViewModel> SharedDisks { get; set; }
        ObservableCollection<VirtualMachineViewModel> TargetedVirtualMachines { get; set; }

        bool IsInventoryMode { get; set; }
        /// <summary>
        /// The view can only read these counts; label strings for them appear in the Count Label
        /// Text region.
        /// </summary>
        int PhysicalMachinesCount { get; }
        int PhysicalServersWindowsCount { get; }
        int PhysicalServersLinuxCount { get; }
        int TotalVirtualMachinesCount { get; }
        int VirtualMachinesTargetedCount { get; }
        int VirtualMachinesDetectedCount { get; }
        int HypervisorsCount { get; }
        int DiskCount { get; }
        int ClusterDiskCount { get; }

        /// <summary>
        /// List and tile layout flags come first, then one flag per section; the visibility toggle
        /// commands below share these section names.
        /// </summary>
        bool ShowListView { get; set; }
        bool ShowTileView { get; set; }
        bool ShowPhysicalServer { get; set; }
        bool ShowHypervisors { get; set; }
        bool ShowVCenters { get; set; }
        bool ShowHyperVs { get; set; }
        bool ShowOtherHypervisors { get; set; }
        bool ShowVirtualMachines { get; set; }
        bool ShowLocalDisks { get; set; }
        bool ShowSharedDisks { get; set; }
        /// <summary>
        /// Read-only, unlike the other Show flags, so the view cannot set it through this
        /// interface.
        /// </summary>
        bool ShowAddServerLinkMessage { get; }

        /// <summary>
        /// Read-only presence flags for each group; of these, HasPhysicalServers alone is settable.
        /// </summary>
        bool HasAnyDisks { get; }
        bool HasLocalDisks { get; }
        bool HasSharedDisks { get; }
        bool HasPhysicalServers { get; set; }
        bool HasHypervisors { get; }
        bool HasVCenters { get; }
        bool HasHyperVs { get; }
        bool HasOtherHypervisors { get; }
        bool HasVirtualMachines { get; }

        bool HasDirectlyTargetedVirtualMachines { get; }

        /// <summary>
        /// Cluster and guest VM totals for the hypervisor groups, read-only like the other counts.
        /// </summary>
        int HypervisorsClustersCount { get; }
        int HypervisorsGuestVmsCount { get; }


        #region Statuses


        /// <summary>
        /// Busy flag wrapped in a NotifyObject, and the property itself can also be replaced.
        /// </summary>
        NotifyObject<bool> IsProcessing { get; set; }
        #endregion Statuses

        #region Button Commands

        /// <summary>
        /// Commands that add targets: the local machine, a remote system through a modal, an Active
        /// Directory search, or an imported server list.
        /// </summary>
        ICommand AddLocalSystem { get; }
        ICommand StartAddRemoteSystemModalProcess { get; }
        ICommand StartActiveDirectorySearchProcess { get; }
        ICommand StartImportServerListProcess { get; }
        /// <summary>
        /// Wizard navigation: StartCapture goes on from this panel, GoBack returns.
        /// </summary>
        ICommand StartCapture { get; }
        ICommand GoBack { get; }
        ICommand SwitchTileMode { get; }
        /// <summary>
        /// One toggle per section, each named after a Show flag above, such as
        /// PhysicalServerVisibilityToggle for ShowPhysicalServer.
        /// </summary>
        ICommand PhysicalServerVisibilityToggle { get; }
        ICommand VirtualMachinesVisibilityToggle { get; }
        ICommand LocalDisksVisibilityToggle { get; }
        ICommand HypervisorVisibilityToggle { get; }
        ICommand VCenterVisibilityToggle { get; }
        ICommand HyperVVisibilityToggle { get; }
        ICommand OtherHypervisorsVisibilityToggle { get; }
        ICommand SharedDisksVisibilityToggle { get; }




        #endregion Button Commands

        #region Button Text

        /// <summary>
        /// Captions for the add buttons, back and start capture, the duration dropdown and the
        /// section headings.
        /// </summary>
        string AddRemoteServerButtonText { get; set; }
        string AddLocalSystemButtonText { get; set; }
        string SearchADButtonText { get; set; }
        string ImportServerListText { get; set; }

        string OperatingSystemColumnHeader { get; set; }

        string BackButtonText { get; set; }

        string DurationDropDownLabel { get; set; }

        string PhysicalMachinesText { get; set; }

        string HypervisorsText { get; set; }

        string VirtualMachinesText { get; set; }

        string StartCaptureButtonText { get; set; }

        #endregion Button Text

        #region Header Column Text

        string HostNameColumnHeader { get; set; } 
        string ServerNameColumnHeader { get; set; } 
        string NameColumnHeader { get; set; } 
        string CapacityColumnHeader { get; set; } 

        #endregion Header Column Text

        #region Count Label Text

        /// <summary>
        /// Text placed beside the read-only counts above.
        /// </summary>
        string ServerCountLabelText { get; set; }

        string VirtualMachinesCountLabelText { get; set; }

        string LocalDisksText { get; set; }

        string SharedDisksText { get; set; }

        string DiskCountLabelText { get; set; }
        string ClusterDiskCountLabelText { get; set; }

        string VCenterCountLabelText { get; set; }
        string ClusterCountLabelText { get; set; }

        string HypervisorCountLabelText { get; set; }
        string GuestVmCountLabelText { get; set; }

        /// <summary>
        /// Section and subgroup headings that match the counts and Show flags by name, such as
        /// PhysicalServersWindowsText for PhysicalServersWindowsCount.
        /// </summary>
        string HypervisorsVCentersText { get; set; }
        string HypervisorsHyperVsText { get; set; }
        string OtherHypervisorsText { get; set; }
        string PhysicalServersWindowsText { get; set; }
        string PhysicalServersLinuxText { get; set; }
        string HypervisorsClustersText { get; set; }
        string VirtualMachinesTargetedText { get; set; }
        string VirtualMachinesDetectedText { get; set; }
        /// <summary>
        /// Message text named for the case with no targets.
        /// </summary>
        string NoTargetsText { get; set; }

        #endregion Count Label Text

    }
}
