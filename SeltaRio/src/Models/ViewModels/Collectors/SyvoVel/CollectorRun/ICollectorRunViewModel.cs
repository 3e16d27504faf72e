using SeltaRio.Interfaces.Wizard;
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Resources.Finals;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun
{
    /// <summary>
    /// Live state of a running collection; the Field wrappers let the view bind to values that
    /// change while the run proceeds.
    /// </summary>
    public interface ICollectorRunViewModel : INotifyPropertyChanged, IWizardPanelViewModel, IDisposable
    {
        /// <summary>
        /// One row per collection target, shown in the target list.
        /// </summary>
        ObservableCollection<ITargetViewModel> Targets { get; set; }
        /// <summary>
        /// Bound to the Stop/Resume button whose label is StopButtonText.
        /// </summary>
        ICommand Stop { get; set; }

        StringField CollectorRunName { get; set; }
        Field<DateTime> StartTime { get; set; }
        Field<DateTime> ProjectedEndTime { get; set; }
        /// <summary>
        /// Counts down toward ProjectedEndTime.
        /// </summary>
        Field<TimeSpan> TimeRemaining { get; set; }

        Field<int> RemoteAndLocalConnections { get; set; }


        Field<int> ServerCount { get; set; }


        Field<int> DiskNodes { get; set; }


        // If this isn't visible, importer isn't connected to web service updates.
        Field<bool> ConnectedToWebService { get; set; }


        //This would give the count of targets that succeed.
        Field<int> TargetsOK { get; set; }


        //This would give the count of targets Error out.
        Field<int> TargetsError { get; set; }

        /// <summary>
        /// Progress of guest VM performance collection, shown only when IsGuestVMPerfEnabled is
        /// true.
        /// </summary>
        Field<Double> GuestVMPerformanceProgress { get; set; }

        Field<bool> IsGuestVMPerfEnabled { get; set; }
        Field<bool> IsToggleVMOn { get; set; }

        /// <summary>
        /// VMsScanned counts up toward TotalVMsWithPerformance, which is a subset of TotalVMs.
        /// </summary>
        Field<long> VMsScanned { get; set; }

        Field<long> TotalVMsWithPerformance { get; set; }

        Field<long> TotalVMs { get; set; }
        StringField StandardCollection { get; set; }
        StringField VMPerformanceCollection { get; set; }
        StringField TimeRemainingProgressBar { get; set; }

        /// <summary>
        /// Plain string, unlike VMPerformanceCollection, so it raises no Field change of its own.
        /// </summary>
        string VMPerformanceCollection3 { get; set; }


        /// <summary>
        /// Progress of the standard collection, kept apart from the guest VM progress bar.
        /// </summary>
        double PrimaryCollectionProgress { get; set; }

        bool VmPerf3Toggle { get; set; }


        bool DisplayVmProgressBar { get; set; }


        //Whether to show list of TargetViewModels, since on exit we will collapse the list.
        bool ShowTargetList { get; set; }


        string TargetCountSelected { get; set; }


        //Button label that changes to Stop/Resume (works like a toggle). Label is specific for each type of assessment.
        string StopButtonText { get; set; }

        string TargetColumnHeader { get; set; }

        string StatusColumnHeader { get; set; }

        string ServerCountColumnHeader { get; set; }
        string DiskNodeCountColumnHeder { get; set; }

        //Hiding path text field.
        string Hint { get; set; }
    }

    /// <summary>
    /// One row of the target list.
    /// </summary>
    public interface ITargetViewModel
    {
        string Name { get; set; }

        TargetProtocol Protocol { get; set; }

        int ServerCount { get; set; }

        int DiskCount { get; set; }

        // Virutal/physical server only.
        SeltaRio.Enums.TargetType? Type { get; set; }

        TargetStatus Status { get; set; }
    }
}
