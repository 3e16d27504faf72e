/*
 * Bindable state for the packaging step: a progress value and a start time that raise
 * PropertyChanged when set, and a cancel command for the view's button. The owner updates these
 * while packaging runs; the class holds no logic of its own.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Common
{
    public class PackagingViewModel:INotifyPropertyChanged
    {

        private string _startTime;
        private double _progressBarProgress;

        public double ProgressBarProgress
        {
            
            get { return _progressBarProgress; }
            set
            {
                _progressBarProgress = value;
                NotifyPropertyChanged("ProgressBarProgress");
            }
        }

        public ICommand CancelButtonAction { get; set; }
        
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                NotifyPropertyChanged("StartTime");
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their names explicitly, so the default is never used here and each literal
        /// must match its property name.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
