/*
 * Holds the bindable state of the server discovery wizard panel. That state covers the duration
 * choices, the discovered physical servers, hypervisors, virtual machines and disks, the counts
 * and Has flags derived from them, the Show flags with their toggle commands, the action commands
 * and every label string. Views bind to these members and learn of changes through
 * INotifyPropertyChanged. IWizardPanelViewModel places the panel in the wizard, and IDisposable
 * leaves disposal to whoever creates an instance. Because the collections are
 * ObservableCollection, adding or removing items updates bound lists. Replacing a whole collection
 * through its setter reaches bindings only if the implementation raises PropertyChanged for that
 * property.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.SyvoVel.ServerDiscovery.Impl;


namespace SeltaRio.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryViewModel : IWizardPanelViewModel, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// SelectedDuration is a TimeSpan, not a DropDownOptions entry, so the implementation does
        /// the mapping from a picked option to a duration.
        /// </summary>
        ObservableCollection<DropDownOptions> DurationOptions { get; set; }
        TimeSpan SelectedDuration { get; set; }

        ObservableCollection<ServerViewModel> PhysicalServers { get; set; }
        
        /// <summary>
        /// vCenters are grouped in a HypervisorListViewModel, while HyperVs and the other
        /// hypervisors' virtual machines are plain collections. Code that walks every hypervisor
        /// has to handle both shapes.
        /// </summary>
        HypervisorListViewModel VCenters { get; set; }
        ObservableCollection<HypervisorViewModel> HyperVs { get; set; }        
        ObservableCollection<VirtualMachineViewModel> OtherHypervisorsVirtualMachines { get; set; }
        ObservableCollection<DiskViewModel> LocalDisks { get; set; }
        ObservableCollection<DiskViewModel> SharedDisks { get; set; }

        ObservableCollection<VirtualMachineViewModel> TargetedVirtualMachines { get; set; }

        bool IsInventoryMode { get; set; }

        /// <summary>
        /// These counts have no setters, so only the implementation derives them. It has to raise
        /// PropertyChanged for each count whenever the collections behind it change, or bound
        /// labels keep showing stale numbers.
        /// </summary>
        int PhysicalMachinesCount { get; }
        int PhysicalServersWindowsCount { get; }
        int PhysicalServersLinuxCount { get; }
        int TotalVirtualMachinesCount { get; }
        int VirtualMachinesDetectedCount { get; }
        int HypervisorsCount { get; }
        int DiskCount { get; }
        int ClusterDiskCount { get; }

        /// <summary>
        /// Each Show flag pairs by name with a toggle command further down, for example
        /// ShowPhysicalServer with PhysicalServerVisibilityToggle. The flags are also settable, so
        /// code can change visibility without going through the command.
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
        /// These flags are get-only and reflect state computed by the implementation.
        /// HasPhysicalServers is the one exception and can be assigned from outside.
        /// </summary>
        bool ShowAddServerLinkMessage { get; }
        bool ShowSearchActiveDirectoryButton { get; }
        bool ShowImportServerListButton { get; }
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
        int HypervisorsClustersCount { get; }
        int HypervisorsGuestVmsCount { get; }
        /// <summary>
        /// IsProcessing is a NotifyObject&lt;bool&gt; rather than a plain bool like the other
        /// flags, so callers read and write it through that wrapper.
        /// </summary>
        NotifyObject<bool> IsProcessing { get; set; }
        /// <summary>
        /// Commands have only getters, so views cannot swap them and each one is supplied by the
        /// implementation.
        /// </summary>
        ICommand AddLocalSystem { get; }
        ICommand StartAddRemoteSystemModalProcess { get; }
        ICommand StartActiveDirectorySearchProcess { get; }
        ICommand StartImportServerListProcess { get; }
        ICommand StartCapture { get; }
        ICommand GoBack { get; }
        ICommand SwitchTileMode { get; }
        ICommand PhysicalServerVisibilityToggle { get; }
        ICommand VirtualMachinesVisibilityToggle { get; }
        ICommand LocalDisksVisibilityToggle { get; }
        ICommand HypervisorVisibilityToggle { get; }
        ICommand VCenterVisibilityToggle { get; }
        ICommand HyperVVisibilityToggle { get; }
        ICommand OtherHypervisorsVisibilityToggle { get; }
        ICommand SharedDisksVisibilityToggle { get; }
        /// <summary>
        /// All label strings are settable, so text can be assigned after construction. Bound text
        /// changes only if the setter raises PropertyChanged.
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
        string HostNameColumnHeader { get; set; }
        string ServerNameColumnHeader { get; set; }
        string NameColumnHeader { get; set; }
        string CapacityColumnHeader { get; set; }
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
        string HypervisorsVCentersText { get; set; }
        string HypervisorsHyperVsText { get; set; }
        string OtherHypervisorsText { get; set; }
        string PhysicalServersWindowsText { get; set; }
        string PhysicalServersLinuxText { get; set; }
        string HypervisorsClustersText { get; set; }
        string VirtualMachinesTargetedText { get; set; }
        string VirtualMachinesDetectedText { get; set; }
        string NoTargetsText { get; set; }
    }
}
