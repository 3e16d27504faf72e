/*
 * Holds the bindable state of the collection progress screen: start, end and remaining time,
 * progress value, header labels and the list of targets, each with its own view model. Each
 * notifying setter stores the value and raises PropertyChanged so bound controls refresh. EndTime
 * and Targets also drive the ShowEndTime and ShowTargets flags, so callers set the data and the
 * visibility follows.
 */
using SeltaRio.Models.ViewModels.Entities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Common
{
    public class GatheringRunViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-properties here, such as StopButtonText and HeaderText, raise no
        /// PropertyChanged, so they must hold their text before the view binds; later assignments
        /// are not pushed to the screen.
        /// </summary>
        public string StartTimeLabel { get; set; }
        public string ProjectedEndTimeLabel { get; set; }
        public string TimeRemainingLabel { get; set; }

        private string _startTime;
        private string _endTime;
        private bool _showEndTime;

        private bool _showTargets;

        private string _statusHeader;
        private string _targetHeader;
        
        
        private double _progressBarProgress;

        private string _timeRemaining;
        private ObservableCollection<TargetViewModel> _targets;

        public string TargetHeaderLabel
        {
            get
            {
                return _targetHeader;
            }
            set
            {
                _targetHeader = value;
                NotifyPropertyChanged("TargetHeaderLabel");
            }
        }
        
        public string StatusHeaderLabel
        {
            get { return _statusHeader; }
            set
            {
                _statusHeader = value;
                NotifyPropertyChanged("StatusHeaderLabel");
            }
        }
        
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                NotifyPropertyChanged("StartTime");
            }
        }
        
        public string EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                // Visibility follows the text: null or "" hides the end time, any other string
                // such as "14:30" shows it. ShowEndTime notifies before EndTime does.
                ShowEndTime = !string.IsNullOrEmpty(value);
                NotifyPropertyChanged("EndTime");
            }
        }
        
        public string TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                _timeRemaining = value;
                NotifyPropertyChanged("TimeRemaining");
            }
        }

        public string StopButtonText { get; set; }

        public double ProgressBarProgress
        {
            
            get { return _progressBarProgress; }
            set
            {
                _progressBarProgress = value;
                NotifyPropertyChanged("ProgressBarProgress");
            }
        }

        public string HeaderText { get; set; }

        public bool ShowTargets
        {
            get { return _showTargets; }
            set
            {
                _showTargets = value;
                NotifyPropertyChanged("ShowTargets");
            }
        }

        public bool ShowEndTime
        {
            get { return _showEndTime; }
            set
            {
                _showEndTime = value;
                NotifyPropertyChanged("ShowEndTime");
            }
        }

        public ObservableCollection<TargetViewModel> Targets
        {
            get
            {
                // Lazily creates an empty collection so readers never get null; this path leaves
                // ShowTargets as it was.
                if (_targets == null)
                {
                    _targets = new ObservableCollection<TargetViewModel>();
                }

                return _targets;
            }
            set
            {
                _targets = value;
                // Assigning null hides the target list, yet the getter then hands back a fresh
                // empty collection, so readers still get a non-null list.
                ShowTargets = value != null;
                NotifyPropertyChanged("Targets");
            }
        }

        public ICommand StopButtonAction { get; set; }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their property name as a literal, so renaming a property means updating its
        /// string too, or bound controls stop refreshing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
