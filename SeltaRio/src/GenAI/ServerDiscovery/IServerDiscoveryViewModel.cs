/*
 * Discovery panel for a GPU capture. Servers and local disks are gathered into two observable
 * lists, either one at a time through the add commands or in bulk through the import commands, and
 * StartCapture begins the run with the duration chosen from DurationOptions. Each list has a Has
 * flag, a count, a collapse flag and a toggle command, and ShowListView governs everything below
 * the top row. IsProcessing is a NotifyObject that the view watches to block controls. The
 * remaining members are display strings for buttons, column headers and count labels.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using SeltaRio.Utility.Enums;

namespace SeltaRio.GenAI.ServerDiscovery
{
    /// <summary>
    /// HasGpuServers, HasLocalDisks, GpuServerCount and DiskCount have no setters and describe the
    /// contents of GpuServers and LocalDisks, which are settable. Replacing either list therefore
    /// changes what those four must report: for example, a new two-item GpuServers means
    /// HasGpuServers is true and GpuServerCount is 2, so the view needs change notices for them as
    /// well. SelectedDuration is a TimeSpan while the menu entries are DropDownOptions, so picking
    /// an entry involves converting it to a TimeSpan.
    /// </summary>
    public interface IServerDiscoveryViewModel : IWizardPanelViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// List of discovered GPU servers
        /// </summary>
        public ObservableCollection<GpuServerViewModel> GpuServers { get; set; }

        /// <summary>
        /// List of discovered local disks
        /// </summary>
        public ObservableCollection<LocalDiskViewModel> LocalDisks { get; set; }

        /// <summary>
        /// Duration selection menu options
        /// </summary>
        public ObservableCollection<DropDownOptions> DurationOptions { get; set; }
        
        /// <summary>
        /// Dropdown selection of capture duration
        /// </summary>
        public TimeSpan SelectedDuration { get; set; }

        #region Commands

        /// <summary>
        /// Open modal to add a GPU inference engine (GPU server)
        /// </summary>
        public ICommand AddGpuServer { get; }

        /// <summary>
        /// Open modal to mark a server as an inference engine (no GPUs)
        /// </summary>
        public ICommand AddInferencingServer { get; }
        
        /// <summary>
        /// Open file explorer to get GPU server file to import
        /// </summary>
        public ICommand ImportGpuServerList { get; }
        
        /// <summary>
        /// Open file explorer to get inferencing engine server file to import
        /// </summary>
        public ICommand ImportInferencingEngineList { get; }

        /// <summary>
        /// Start data capture
        /// </summary>
        public ICommand StartCapture { get; }

        /// <summary>
        /// Goes back to wherever the user came from
        /// </summary>
        public ICommand GoBack { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Toggle whether the link for adding servers displays or not. (default is false)
        /// </summary>
        public bool ShowAddServerLinkMessage { get; }

        /// <summary>
        /// Whether the device lists should be shown (everything except the top row)
        /// </summary>
        public bool ShowListView { get; set; }

        /// <summary>
        /// Toggle whether the GPU server section contents is collapsed
        /// </summary>
        public bool ShowGpuServers { get; set; }

        /// <summary>
        /// Toggle whether the Local Disks section contents is collapsed
        /// </summary>
        public bool ShowLocalDisks { get; set; }

        /// <summary>
        /// Whether the gpu server collection has any items
        /// </summary>
        public bool HasGpuServers { get; }

        /// <summary>
        /// Whether the local disk collection has any items
        /// </summary>
        public bool HasLocalDisks { get; }

        /// <summary>
        /// Count of GPU servers
        /// </summary>
        public int GpuServerCount { get; }

        /// <summary>
        /// Count of local disks
        /// </summary>
        public int DiskCount { get; }

        /// <summary>
        /// Expand/Collapse GPU server contents
        /// </summary>
        public ICommand GpuServerVisibilityToggle { get; }

        /// <summary>
        /// Expand/Collapse local disk contents
        /// </summary>
        public ICommand LocalDisksVisibilityToggle { get; }

        /// <summary>
        /// Whether to block some UI controls
        /// </summary>
        public NotifyObject<bool> IsProcessing { get; set; }

        #endregion

        #region Labels

        /// <summary>
        /// "Add GPU server" button text
        /// </summary>
        public string AddGpuServerButtonText { get; set; }

        /// <summary>
        /// "Add inferencing engine" button text
        /// </summary>
        public string AddInferencingServerButtonText { get; set; }

        /// <summary>
        /// "Import list" of GPU servers button text
        /// </summary>
        public string ImportGpuServerListText { get; set; }
        
        /// <summary>
        /// "Import list" of inferencing engines button text
        /// </summary>
        public string ImportInferencingEngineListText { get; set; }

        /// <summary>
        /// "Start capture" button text
        /// </summary>
        public string StartCaptureButtonText { get; set; }

        /// <summary>
        /// Back button text
        /// </summary>
        public string BackButtonText { get; set; }

        /// <summary>
        /// Dropdown menu label (ex: Time unit-Select capture duration)
        /// </summary>
        public string DurationDropDownLabel { get; set; }

        /// <summary>
        /// Label for the collapse/expand GPU Server button
        /// </summary>
        public string GpuServersText { get; set; }
        
        /// <summary>
        /// Label for the collapse/expand Local Disk button
        /// </summary>
        public string LocalDisksText { get; set; }

        /// <summary>
        /// GPU server column header for hostname
        /// </summary>
        public string HostNameColumnHeader { get; set; }
        
        /// <summary>
        /// GPU server column header for server name
        /// </summary>
        public string ServerNameColumnHeader { get; set; }

        /// <summary>
        /// Local disk column header for name
        /// </summary>
        public string NameColumnHeader { get; set; }

        /// <summary>
        /// Local disk column header for capacity
        /// </summary>
        public string CapacityColumnHeader { get; set; }

        /// <summary>
        /// GPU server column header for GPU count
        /// </summary>
        public string GpuCountColumnHeader { get; set; }

        /// <summary>
        /// GPU server column header for OS
        /// </summary>
        public string OperatingSystemColumnHeader { get; set; }

        /// <summary>
        /// Label with count of GPU servers for collapse/expand button
        /// </summary>
        public string GpuServerCountLabelText { get; set; }
        
        /// <summary>
        /// Label with count of local disks for collapse/expand button
        /// </summary>
        public string DiskCountLabelText { get; set; }

        /// <summary>
        /// Message to display if no GPU servers or local disks were added
        /// </summary>
        public string NoTargetsText { get; set; }
            
        #endregion
    }
}
