/*
 * Holds the bindable state of the performance collection progress screen of the older array flows
 * (NetApp, IBM): start, projected end and remaining time, the progress value, the header labels,
 * one row per cluster and the stop button. PerformanceCollectionProgressService and
 * _PerformanceCollectionProgressControl use it: the control polls UpdateProgressAndTimeRemaining
 * while the run collects, which derives the progress from the run's start time and its configured
 * duration.
 */
using SeltaRio.Models.ViewModels.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class PerformanceCollectionProgressViewModel : NotifyPropertyBase
    {
        private string _startTime;
        private string _endTime;
        private string _timeRemaining;
        private double _progressBarProgress;
        private ObservableCollection<TargetViewModel> _targets;

        public string StartTimeLabel { get; set; }
        public string ProjectedEndTimeLabel { get; set; }
        public string TimeRemainingLabel { get; set; }
        public string StatusHeaderLabel { get; set; }
        public string ClusterHeaderLabel { get; set; }
        public string StopButtonText { get; set; }

        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                NotifyPropertyChanged();
            }
        }

        public string EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                NotifyPropertyChanged();
            }
        }

        public string TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                _timeRemaining = value;
                NotifyPropertyChanged();
            }
        }

        public double ProgressBarProgress
        {
            get { return _progressBarProgress; }
            set
            {
                _progressBarProgress = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<TargetViewModel> Targets
        {
            get { return _targets; }
            set
            {
                _targets = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand StopButtonAction { get; set; }

        /// <summary>
        /// Progress runs from the run's start time to its start time plus the configured duration:
        /// with 4 minutes left of a 10 minute run it shows 60. Once the projected end has passed,
        /// progress is 100 and the remaining time zero.
        /// </summary>
        public void UpdateProgressAndTimeRemaining()
        {
            TimeSpan duration = AppRunner.Settings.Duration;
            TimeSpan remaining = AppRunner.StartTime.Add(duration) - DateTime.Now;

            if (remaining.Ticks < 1)
            {
                remaining = TimeSpan.Zero;
                ProgressBarProgress = 100;
            }
            else
            {
                ProgressBarProgress = 100d - 100d * remaining.Ticks / duration.Ticks;
            }

            // Whole days are folded into the hours, e.g. 1 day 3 h 5 min 9 s shows as "27:05:09".
            TimeRemaining = string.Format("{0:D2}:{1:D2}:{2:D2}", remaining.Days * 24 + remaining.Hours, remaining.Minutes, remaining.Seconds);
        }
    }
}
