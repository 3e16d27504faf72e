/*
 * Exposes the state of a running collection to the progress screen: header text, a progress value,
 * pause and cancel controls and the current status. IsPaused gates the progress value. Changing
 * Status also tells the view to re-read the header, so a header binding that depends on the status
 * refreshes with it. Pause and cancel commands and their text are supplied from outside.
 */
using SeltaRio.Utility.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class CollectorRunProgressViewModel : INotifyPropertyChanged
    {
        #region Constructors
        public CollectorRunProgressViewModel()
        {
        }
        #endregion

        #region Methods
        
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region INITIAL and DESCRIPTION
        private string _progressBarHeader;
        public string ProgressBarHeader
        {
            get { return _progressBarHeader; }
            set
            {
                _progressBarHeader = value;
                NotifyPropertyChanged("ProgressBarHeader");
            }
        }
        public bool IsLiveRun { get; set; }

		#endregion

		#region PROGRESS
		private double _progressBarProgress;
        /// <summary>
        /// While IsPaused is true, assignments are dropped rather than stored, so no notice fires
        /// and the bar stays where it stopped. For example, set 40, pause, then set 55: the value
        /// stays 40 until the first assignment after IsPaused goes false again.
        /// </summary>
        public double ProgressBarProgress
        {
            get { return _progressBarProgress; }
            set
            {
                if (!IsPaused)
                {
                    _progressBarProgress = value;
                    NotifyPropertyChanged("ProgressBarProgress");
                }
            }
        }

        private string _pauseButtonText;
        public string PauseButtonText
        {
            get { return _pauseButtonText; }
            set
            {
                _pauseButtonText = value;
                NotifyPropertyChanged("PauseButtonText");
            }
        }

        public ICommand PauseButtonAction { get; set; }

        public string CancelButtonText { get; set; }

        public ICommand CancelButtonAction { get; set; }
		#endregion

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Plain property with no notice; toggling it does not move the bar by itself, it only
        /// decides whether later progress values are kept.
        /// </summary>
        public bool IsPaused { get; set; }

        private ProgressStatus _status;
		public ProgressStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				NotifyPropertyChanged("Status");
                NotifyPropertyChanged("ProgressBarHeader");
            }
		}
		#endregion
	}
}
