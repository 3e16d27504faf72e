/*
 * Reports data-gathering progress and start time to its screen, along with a cancel command. Both
 * values raise change notices, so a running task can update them as it goes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class GatheringViewModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Private auto-property used as the backing store for ProgressBarProgress. Unlike the run
        /// progress screen, every assignment is stored, with no pause check.
        /// </summary>
        private double _progressBarProgress { get; set; }

        public double ProgressBarProgress
        {
            get { return _progressBarProgress; }
            set
            {
                _progressBarProgress = value;
                NotifyPropertyChanged(nameof(ProgressBarProgress));
            }
        }

        public ICommand CancelButtonAction { get; set; }

        private string _startTime;

        public string StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                NotifyPropertyChanged(nameof(StartTime));
            }
        }
        #endregion

        #region INotifyPropertyChangedMembers
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
