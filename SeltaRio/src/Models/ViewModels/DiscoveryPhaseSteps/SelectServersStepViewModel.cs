using DotNetPLog;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    /// <summary>
    /// Represents the model of the Select Servers Discovery step.
    /// </summary>
    public class SelectServersStepViewModel : INotifyPropertyChanged
    {
        #region Backing fields

        /// <summary>
        /// Represents a collection of disks on target servers.
        /// </summary>
        ObservableCollection<DiskViewModel> _disks;

        /// <summary>
        /// Represents the duration selected for a collection.
        /// </summary>
        TimeSpan _selectedDuration;

        /// <summary>
        /// Represents a collection of duration options for a capture.
        /// </summary>
        ObservableCollection<DropDownOptions> _durationOptions;

        /// <summary>
        /// If true, the target list will be shown.
        /// </summary>
        bool _showTargetList;
        
        /// <summary>
        /// If true, the compact view will be shown.
        /// </summary>
        bool _showCompactView;

        /// <summary>
        /// Holds whether or not the in mode is high level inventory, or deep collection.
        /// </summary>
        bool _isInventoryMode;

        /// <summary>
        /// Represents whether or not the capture button shows Inventory or Capture.
        /// </summary>
        string _startCaptureButtonText;
        
        /// <summary>
        /// If true, the proceed button is diabled and the wait cursor is present.
        /// </summary>
        bool _isProcessing;
        
        /// <summary>
        /// If true, the GuestVM Perf Duration editor will be shown.
        /// </summary>
        bool _showGuestVMPerfDuration;
        /// <summary>
        /// The count of physical machines on targets.
        /// </summary>
        long _physicalMachinesCount;
        /// <summary>
        /// The count of hypervisors on targets.
        /// </summary>
        long _hypervisorsCount;
        /// <summary>
        /// The count of virtual machines on targets.
        /// </summary>
        long _virtualMachinesCount;
        /// <summary>
        /// The count of guest VMs on targets.
        /// </summary>
        long _guestVMCount;
        /// <summary>
        /// The count of targets with performance enabled for guest VMs.
        /// </summary>
        long _guestVMPerfEnabledCount;
        /// <summary>
        /// The count of disks on targets.
        /// </summary>
        long _diskCount;
        /// <summary>
        /// The count of cluster disks.
        /// </summary>
        long _clusterDiskCount;

        #endregion

        #region To Add Fields

        /// <summary>
        /// A plain public field rather than a property, so assigning it raises no PropertyChanged.
        /// It defaults to false.
        /// </summary>
        public bool HasVCenter = false;

        #endregion

        #region Publics

        /// <summary>
        /// This steps title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The text on the add remote server button.
        /// </summary>
        public string AddRemoteServerButtonText { get; set; }

        /// <summary>
        /// The text on the add local system button.
        /// </summary>
        public string AddLocalSystemButtonText { get; set; }

        /// <summary>
        /// The text on the search Active Directory button.
        /// </summary>
        public string SearchADButtonText { get; set; }

        /// <summary>
        /// The text on the import servers button.
        /// </summary>
        public string ImportServerListText { get; set; }

        /// <summary>
        /// The header for the server disk count column.
        /// </summary>
        public string ServerDiskColumnHeader { get; set; }

        /// <summary>
        /// The header for the server type column.
        /// </summary>
        public string ServerTypeColumnHeader { get; set; }

        /// <summary>
        /// The header for the operating system column.
        /// </summary>
        public string OperatingSystemColumnHeader { get; set; }
        
        /// <summary>
        /// The header for the CPU count column.
        /// </summary>
        public string CpuCountColumnHeader { get; set; }
        
        /// <summary>
        /// The text to be displayed when there are no targets configured yet.
        /// </summary>
        public string NoTargetsText { get; set; }

        /// <summary>
        /// The text for the Local Disk Group.
        /// </summary>
        public string LocalDiskGroupText { get; set; }

        /// <summary>
        /// The text for the Shared Disk Group.
        /// </summary> 
        public string SharedDiskGroupText { get; set; }
        
        /// <summary>
        /// The text for the Remove Disk button.
        /// </summary>
        public string RemoveButtonText { get; set; }
        
        /// <summary>
        /// The text for the Back button.
        /// </summary>
        public string BackButtonText { get; set; }

        /// <summary>
        /// The text for the duration drop down.
        /// </summary>
        public string DurationDropDownLabel { get; set; }

        /// <summary>
        /// The text to show when displaying numbers of discovered physical machines.
        /// </summary>
        public string PhysicalMachinesText { get; set; }

        /// <summary>
        /// The text to show when displaying numbers of discovered hyperviosrs.
        /// </summary>
        public string HypervisorsText { get; set; }

        /// <summary>
        /// The text to show when displaying numbers of discovered virtual machines.
        /// </summary>
        public string VirtualMachinesText { get; set; }
        
        /// <summary>
        /// The text to show when displaying numbers of discovered guest virtual machines.
        /// </summary>
        public string GuestVMText { get; set; }
        
        /// <summary>
        /// The text to show when displaying numbers of discovered disks on a server.
        /// </summary>
        public string DiskText { get; set; }
        
        /// <summary>
        /// The text to show when displaying numbers of discovered cluster disks.
        /// </summary>
        public string ClusterDiskText { get; set; }

        /// <summary>
        /// The text which shows the summary of targets selected.
        /// </summary>
        public string TargetCountSelected { get; set; }

        /// <summary>
        /// The text to show in the prompt to include application data.
        /// </summary>
        public string IncludeApplicationText { get; set; }

        /// <summary>
        /// If true, the GuestVM Perf Duration editor will be shown.
        /// </summary>
        public bool ShowGuestVMPerfDuration
        {
            get
            {
                return _showGuestVMPerfDuration;
            }
            set
            {
                _showGuestVMPerfDuration = value;
                // The name is passed as a literal here instead of being filled in by
                // CallerMemberName. It must stay equal to the property name or bound views stop
                // updating.
                NotifyPropertyChanged("ShowGuestVMPerfDuration");
            }
        }
        
        /// <summary>
        /// The value is the GuestVM Perf Duration.
        /// </summary>
        public NotifyObject<string> GuestVMPerfDuration { get; set; }

        /// <summary>
        /// If true, the prompt to include application data is visible.
        /// </summary>
        [Obsolete("Property should be removed as part of feature toggle removal for 08_21_30736_New_OP_Discovery_Screen")]
        public NotifyObject<bool> PromptIncludeApplication { get; set; }

        /// <summary>
        /// If true, application data will be collected.
        /// </summary>
        [Obsolete("Property should be removed as part of feature toggle removal for 08_21_30736_New_OP_Discovery_Screen")]
        public NotifyObject<bool> IncludeApplication { get; set; }

        /// <summary>
        /// Represents the text to display on the 'start capture' button.
        /// </summary>
        public string StartCaptureButtonText
        {
            get => _startCaptureButtonText;
            set
            {
                _startCaptureButtonText = value;
                NotifyPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets whether the collection is high level system inventory, or a deep.
        /// </summary>
        public bool IsInventoryMode
        {
            get => _isInventoryMode;
            set
            {
                _isInventoryMode = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the next button on the parent modal is enabled or not.
        /// </summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The count of physical machines on targets.
        /// </summary>
        public long PhysicalMachinesCount
        {
            get => _physicalMachinesCount;
            set
            {
                _physicalMachinesCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of hypervisors on targets.
        /// </summary>
        public long HypervisorsCount
        {
            get => _hypervisorsCount;
            set
            {
                _hypervisorsCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of virtual machines on targets.
        /// </summary>
        public long VirtualMachinesCount
        {
            get => _virtualMachinesCount;
            set
            {
                _virtualMachinesCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of guest VMs on targets.
        /// </summary>
        public long GuestVMCount
        {
            get => _guestVMCount;
            set
            {
                _guestVMCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of targets with performance enabled for guest VMs.
        /// </summary>
        public long GuestVMPerfEnabledCount
        {
            get => _guestVMPerfEnabledCount;
            set
            {
                _guestVMPerfEnabledCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of disks on targets.
        /// </summary>
        public long DiskCount
        {
            get => _diskCount;
            set
            {
                _diskCount = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The count of cluster disks.
        /// </summary>
        public long ClusterDiskCount
        {
            get => _clusterDiskCount;
            set
            {
                _clusterDiskCount = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether or not the target list is expanded.
        /// </summary>
        public bool ShowTargetList
        {
            get { return _showTargetList; }
            set
            {
                _showTargetList = value;
                // Setting ShowTargetList always sets ShowCompactView to the opposite value, so the
                // two views stay opposite. ShowCompactView's notification fires first. Setting
                // ShowCompactView directly does not update ShowTargetList.
                ShowCompactView = !_showTargetList;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether or not the compact view is expanded.
        /// </summary>
        public bool ShowCompactView
        {
            get { return _showCompactView; }
            set
            {
                _showCompactView = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A string to represent the number of selected servers and disks.
        /// </summary>
        public string CountSummary =>  SetCountSummary();
        
        /// <summary>
        /// Gets or sets the collection of disk view models.
        /// </summary>
        public ObservableCollection<DiskViewModel> Disks
        {
            get 
            {
                // Created on first read so bindings and the computed disk properties never get
                // null. Creating it here raises no notification.
                if (_disks == null)
                {
                    _disks = new ObservableCollection<DiskViewModel>();
                }
                return _disks;
            }
            set
            {
                // Replacing the whole collection notifies the properties computed from it. Adding
                // or removing items in place raises only the collection's own events, so
                // LocalDisks, SharedDisks and CountSummary are not re-notified by in-place edits.
                _disks = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("LocalDisks");
                NotifyPropertyChanged("SharedDisks");
                NotifyPropertyChanged("CountSummary");
            }
        }

        /// <summary>
        /// Returns the collection of dual-path disks. It is calculated.
        /// </summary>
        public ObservableCollection<DiskViewModel> SharedDisks
        {
            get 
            {
                // A null list is replaced by a new empty instance, without notification.
                // The loop below always has a collection to iterate.
                if (_disks == null)
                {
                    _disks = new ObservableCollection<DiskViewModel>();
                }

                // The first row seen for a ClusterId goes into OneSidedDisks and the second goes
                // into TwoSidedDisks. Later rows for the same ClusterId are ignored. Rows with a
                // null Disk are skipped.
                Dictionary<UInt32, DiskViewModel> OneSidedDisks = new Dictionary<UInt32, DiskViewModel>();
                Dictionary<UInt32, DiskViewModel> TwoSidedDisks = new Dictionary<UInt32, DiskViewModel>();
                foreach (var diskRow in _disks)
                {
                    if (diskRow.Disk != null)
                    {
                        var disk = diskRow.Disk;
                        if (!OneSidedDisks.ContainsKey(disk.ClusterId))
                        {
                            OneSidedDisks.Add(disk.ClusterId, diskRow);
                        
                        }
                        else
                        {
                            if (!TwoSidedDisks.ContainsKey(disk.ClusterId))
                            {
                                TwoSidedDisks.Add(disk.ClusterId, diskRow);
                            }
                        }
                    }
                }

                // The result holds one entry per ClusterId that occurs at least twice, taken from
                // its second row. Example: ClusterIds 5, 7, 5, 5 yield only the second row with
                // ClusterId 5. A new collection is built on every read, so changes to it do not
                // reach Disks.
                return new ObservableCollection<DiskViewModel>(TwoSidedDisks.Select(x => x.Value));
            }
        }

        /// <summary>
        /// Gets the local only disks. It is a calculated property, so you cannot set it.
        /// </summary>
        public ObservableCollection<DiskViewModel> LocalDisks
        {
            get
            {
                if (_disks == null)
                {
                    _disks = new ObservableCollection<DiskViewModel>();
                }

                // Do not do this work if not expanded as a performance inprovement.
                if (ShowTargetList)
                {
                    // Example: rows with ClusterIds 5, 7, 5 leave only the row with ClusterId 7,
                    // because the second 5 removes the first.
                    Dictionary<UInt32, DiskViewModel> LocalDisks = new Dictionary<UInt32, DiskViewModel>();
                    HashSet<UInt32> seenClusterIds = new HashSet<UInt32>();

                    foreach (var diskRow in _disks)
                    {
                        if (diskRow.Disk != null)
                        {
                            var disk = diskRow.Disk;
                            if (seenClusterIds.Add(disk.ClusterId))
                            {
                                LocalDisks.Add(disk.ClusterId, diskRow);
                            }
                            else
                            {
                                // Remove the duplicate disk. This leaves only the disks with one path
                                LocalDisks.Remove(disk.ClusterId);
                            }
                        }
                    }
                    return new ObservableCollection<DiskViewModel>(LocalDisks.Select(x => x.Value));
                }
                // When the target list is collapsed, this returns the full unfiltered collection.
                // It is the same instance as Disks and includes shared disks and rows whose Disk
                // is null.
                return _disks;
            }
        }

        /// <summary>
        /// A collection of options with a Time Span (duration) as the value.
        /// </summary>
        public ObservableCollection<DropDownOptions> DurationOptions
        {
            get
            {
                return _durationOptions;
            }
            set
            {
                _durationOptions = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The selected duration option as indicated by selection of the drop down.
        /// </summary>
        public TimeSpan SelectedDuration
        {
            get
            {
                return _selectedDuration;
            }
            set
            {
                _selectedDuration = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region Delegated Events

        /// <summary>
        /// One-off command to add the local system, if there are any errors they will be piped back up through the validation errors property.
        /// </summary>
        public ICommand AddLocalSystem { get; set; }

        /// <summary>
        /// Launches the modal to add a single remote system.
        /// </summary>
        public ICommand StartAddRemoteSystemModalProcess { get; set; }

        /// <summary>
        /// Launches the modal to search active directory.
        /// </summary>
        public ICommand StartActiveDirectorySearchProcess { get; set; }

        /// <summary>
        /// Launches the modal to import a list of remote systems via an excel document.
        /// </summary>
        public ICommand StartImportServerListProcess { get; set; }

        /// <summary>
        /// Select the server to the IsSelected property.
        /// </summary>
        public ICommand SelectServer { get; set; }

        /// <summary>
        /// Selects the individual disk that was clicked.
        /// </summary>
        public ICommand SelectDisk { get; set; }
        
        /// <summary>
        /// Removes all selected (checked) disks from the collection.
        /// </summary>
        public ICommand RemoveDisks { get; set; }
        
        /// <summary>
        /// Immediately begins the selected capture, bypassing any reporting steps.
        /// </summary>
        public ICommand StartCapture { get; set; }

        /// <summary>
        /// Returns to the previous step in the discovery process.
        /// </summary>
        public ICommand GoBack { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns a string count summary of servers and disks selected to scan.
        /// </summary>
        /// <returns></returns>
        public string SetCountSummary()
        {
            // CountSummary calls this on every read. Each read recomputes the tallies, sets the
            // six count properties (raising their notifications) and may collapse the target list.
            int diskCount = 0, serverCount = 0;
            long physicalMachinesCount = 0, virtualMachinesCount = 0, hypervisorsCount = 0, guestVMCount = 0;
            long DiskCountTally = 0, ClusterDiskCountTally = 0;
            if (_disks != null)
            {
                // Rows without a Disk or without a Server are left out of every count.
                var disks = _disks.Where(x => x.Disk != null && x.Disk.Server != null);
                if (disks != null && disks.Count() > 0)
                {
                    // A server appears once per selected disk row. The Id check below makes sure
                    // each server is counted once.
                    var allserversWithDuplicates = disks.Select(x => x.Disk.Server);
                    if (allserversWithDuplicates != null)
                    {
                        var ServerIds = new List<uint>();
                        foreach (var server in allserversWithDuplicates)
                        {
                            if (!ServerIds.Contains(server.Id))
                            {
                                // HostsVMs is checked first, so a virtual machine that hosts VMs
                                // counts as a hypervisor, not as a virtual machine. Guest VMs are
                                // added only for hypervisors.
                                if (server.HostsVMs)
                                {
                                    hypervisorsCount++;
                                    guestVMCount += server.GuestVMCount;
                                }
                                else if (server.IsVirtual)
                                {
                                    virtualMachinesCount++;
                                }
                                else
                                {
                                    physicalMachinesCount++;
                                }

                                // This comes from the server's own Disks list, not from the rows
                                // in Disks, so every disk the server reports is counted.
                                diskCount += server.Disks.Count();

                                // Disks are grouped by ClusterId within this one server only. A
                                // group of one counts as a plain disk and a larger group as one
                                // cluster disk. Example: ClusterIds 1, 2, 2, 3, 3, 3 add 1 to
                                // DiskCount, 2 to ClusterDiskCount and 6 to diskCount.
                                var _bothPathedDisks = server.Disks.GroupBy(g => g.ClusterId);
                                int _safeToCountDisks = _bothPathedDisks.Where(w => w.Count() == 1).Count();
                                DiskCountTally += _safeToCountDisks;
                                ClusterDiskCountTally += _bothPathedDisks.Count() - _safeToCountDisks;
                                ServerIds.Add(server.Id);
                            }
                        }
                        serverCount = ServerIds.Count;
                    }
                }
            }
            // The localized pattern receives the server count as {0} and diskCount as {1}.
            var result = Strings.GetString(Strings.StringIndex.SelectServersStepCountSummary);

            // Pulled up here so that it gets decided once at scan time.
            if (serverCount >= 100)
            {
                // Reaching 100 servers collapses the list, which also switches on the compact
                // view. A later smaller count does not expand it again here.
                ShowTargetList = false;
            }

            // Calcuated property that displays the correct counts in the location above the duration and start capture button.
            PhysicalMachinesCount = physicalMachinesCount;
            HypervisorsCount = hypervisorsCount;
            VirtualMachinesCount = virtualMachinesCount;
            GuestVMCount = guestVMCount;
            DiskCount = DiskCountTally;
            ClusterDiskCount = ClusterDiskCountTally;

            // diskCount counts every path, so it can exceed DiskCount plus ClusterDiskCount. In
            // the example above it is 6 against 1 + 2.
            return string.Format(result, serverCount, diskCount);
        }

        #endregion

        #region Upstream logic
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name. Calls from anywhere other than a
        /// property setter must pass the name explicitly.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The event is null while no handler is attached, so raising is skipped until one is.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
