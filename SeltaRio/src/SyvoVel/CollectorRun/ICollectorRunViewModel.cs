/*
 * Backs the wizard panel shown while a collection run is in progress. It covers the run name,
 * start and projected end times, time remaining, counts of connections, servers, disks and
 * finished targets, and guest VM progress. Most values are Field wrappers for binding. Targets
 * lists each target's name, protocol, counts and status through ITargetViewModel. Stop ends the
 * run, and the panel is disposable and raises property changes.
 */
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.CollectorRun
{
    public interface ICollectorRunViewModel :
        INotifyPropertyChanged,
        IWizardPanelViewModel,
        IDisposable
    {
        /// <business>A list of targets and their statuses.</business> 
        ObservableCollection<ITargetViewModel> Targets { get; set; }

        /// <business>A command to the stop the running collection run.</business> 
        ICommand Stop { get; set; }

        /// <business>A name and ID combined in a string used to refer a collector run.</business> 
        StringField CollectorRunName { get; set; }

        /// <business>The start time of the collector run.</business> 
        Field<DateTime> StartTime { get; set; }

        /// <business>The earliest time the collector run may finish.</business> 
        Field<DateTime> ProjectedEndTime { get; set; }

        /// <business>The time remaining until the collector run may finish.</business> 
        Field<TimeSpan> TimeRemaining { get; set; }

        /// <business>The number of remote and local computers with valid network connections that will be scanned for performance data.</business> 
        Field<int> RemoteAndLocalConnections { get; set; }

        /// <business>The number of physical servers, ESX hypervisor servers and virtual machines in the led by hyper-v servers.</business> 
        Field<int> ServerCount { get; set; }

        /// <business>The number of disk nodes detected within the collection run.</business> 
        Field<int> DiskNodes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the connected To Web Service
        /// </summary>
        Field<bool> ConnectedToWebService { get; set; }

        /// <business>The number of targets for the collector run which have finished successfully.</business> 
        Field<int> TargetsOK { get; set; }

        /// <business>The number of targets for the collector run which have finished with one or more errors.</business> 
        Field<int> TargetsError { get; set; }

        /// <business>A value representing the progress being made in VM performance collection.</business> 
        Field<double> GuestVMPerformanceProgress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Guest VM Perf is enabled
        /// </summary>
        Field<bool> IsGuestVMPerfEnabled { get; set; }

        /// <summary>
        /// Bound VM toggle flag held beside IsGuestVMPerfEnabled; the completed-run panel carries
        /// the same pair.
        /// </summary>
        Field<Boolean> IsToggleVMOn { get; set; }

        /// <summary>
        /// Count of VMs scanned, held as Int64 like the two VM totals that follow; the
        /// completed-run panel repeats it.
        /// </summary>
        Field<Int64> VMsScanned { get; set; }

        /// <summary>
        /// Gets or sets the total number of VMs with perf data after prepare collection run has been called
        /// </summary>
        Field<Int64> TotalVMsWithPerformance { get; set; }

        /// <summary>
        /// Gets or sets the total number of VMs after prepare collection run called
        /// </summary>
        Field<Int64> TotalVMs { get; set; }

        /// <summary>
        /// Bound labels for the standard collection section, the VM performance section and the
        /// time-remaining progress bar, each held in a StringField.
        /// </summary>
        StringField StandardCollection { get; set; }

        StringField VMPerformanceCollection { get; set; }

        StringField TimeRemainingProgressBar { get; set; }

        /// <summary>
        /// From here on, values are plain properties rather than Field wrappers, so the view sees a
        /// change only when the implementation raises PropertyChanged for it.
        /// </summary>
        string VMPerformanceCollection3 { get; set; }
        double PrimaryCollectionProgress { get; set; }
        bool VmPerf3Toggle { get; set; }
        bool DisplayVmProgressBar { get; set; }

        bool ShowTargetList { get; set; }

        /// <summary>
        /// Held as a string, so any count is formatted before it is assigned.
        /// </summary>
        string TargetCountSelected { get; set; }

        string StopButtonText { get; set; }

        /// <summary>
        /// Header texts for the Targets grid columns, which match ITargetViewModel's Name, Status,
        /// ServerCount and DiskCount.
        /// </summary>
        string TargetColumnHeader { get; set; }
        string StatusColumnHeader { get; set; }
        string ServerCountColumnHeader { get; set; }
        string DiskNodeCountColumnHeder { get; set; }

        string Hint { get; set; }
    }

    /// <summary>
    /// One row of the Targets grid. This interface does not extend INotifyPropertyChanged, so a
    /// change to a row after it is shown reaches the view only if the implementing class raises
    /// notifications itself.
    /// </summary>
    public interface ITargetViewModel
    {
        string Name { get; set; }

        TargetProtocol Protocol { get; set; }

        int ServerCount { get; set; }

        int DiskCount { get; set; }

        /// <summary>
        /// Nullable, so a target can have no type; the enum is the fully qualified
        /// SeltaRio.Enums.TargetType.
        /// </summary>
        Nullable<SeltaRio.Enums.TargetType> Type { get; set; }

        TargetStatus Status { get; set; }

    }
}
