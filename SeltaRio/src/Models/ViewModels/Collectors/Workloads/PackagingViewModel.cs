/*
 * Reports progress and start time while the output package is built, along with a cancel command.
 * Both values raise a notice on every assignment, so the packaging task can push updates while the
 * screen is shown.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class PackagingViewModel : INotifyPropertyChanged
    {
        #region Properties

        private double _progressBarProgress;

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

        /// <summary>
        /// Kept as a string, so the caller formats the time before assigning it.
        /// </summary>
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
