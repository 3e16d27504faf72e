/*
 * View model of the run screen of the older server flow (V1): CollectorRunService fills it,
 * CollectorRunController updates the target list and counts from the engine's progress reports,
 * and MainWindow binds to it and moves PrimaryCollectionProgress and TimeRemaining along the
 * run's duration.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels
{
    public class CollectorRunViewModel : NotifyPropertyBase
    {
        private ObservableCollection<TargetViewModel> _targets;
        private double _primaryCollectionProgress;
        private string _hint;

        public ObservableCollection<TargetViewModel> Targets
        {
            get { return _targets; }
            set
            {
                _targets = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand Stop { get; set; }

        public StringField CollectorRunName { get; set; }
        public Field<DateTime> StartTime { get; set; }
        public Field<DateTime> ProjectedEndTime { get; set; }
        public Field<TimeSpan> TimeRemaining { get; set; }
        public Field<int> RemoteAndLocalConnections { get; set; }
        public Field<int> ServerCount { get; set; }
        public Field<int> DiskNodes { get; set; }
        public Field<bool> ConnectedToWebService { get; set; }
        public Field<int> TargetsOK { get; set; }
        public Field<int> TargetsError { get; set; }
        public Field<double> GuestVMPerformanceProgress { get; set; }
        public Field<bool> IsGuestVMPerfEnabled { get; set; }
        public Field<bool> IsToggleVMOn { get; set; }
        public Field<long> VMsScanned { get; set; }
        public Field<long> TotalVMsWithPerformance { get; set; }
        public Field<long> TotalVMs { get; set; }
        public string StandardCollection { get; set; }
        public string VMPerformanceCollection { get; set; }
        public string VMPerformanceCollection3 { get; set; }
        public string TimeRemainingProgressBar { get; set; }

        /// <summary>
        /// 0 before the run starts, 100 once it is over; the Stop command is enabled below 100.
        /// </summary>
        public double PrimaryCollectionProgress
        {
            get { return _primaryCollectionProgress; }
            set
            {
                _primaryCollectionProgress = value;
                NotifyPropertyChanged();
            }
        }

        public bool VmPerf3Toggle { get; set; }
        public bool DisplayVmProgressBar { get; set; }
        public string TargetCountSelected { get; set; }
        public string StopButtonText { get; set; }
        public string TargetColumnHeader { get; set; }
        public string StatusColumnHeader { get; set; }
        public string ServerCountColumnHeader { get; set; }
        public string DiskNodeCountColumnHeder { get; set; }

        public string Hint
        {
            get { return _hint; }
            set
            {
                _hint = value;
                NotifyPropertyChanged();
            }
        }
    }
}
