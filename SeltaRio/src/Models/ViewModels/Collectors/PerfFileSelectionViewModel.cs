/*
 * The performance-file step of the VMAX/PowerMax flows: the chosen performance archives, the state
 * of the browse and next buttons, and the progress while an archive is read.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class PerfFileSelectionViewModel : NotifyPropertyBase
    {
        private bool _isBrowseButtonEnabled;
        private bool _isNextButtonEnabled;
        private bool _isProgressbarEnabled;
        private double _progress;

        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ProcessingPerformanceFile { get; set; }
        public string BrowseForFileButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public bool WithPerformanceFlag { get; set; }
        public ObservableCollection<FileSelectionAttributeModel> FileSelectionAttribute { get; set; }
        /// <summary>
        /// PowerMax 4: the implementation file chosen beside the performance archives.
        /// </summary>
        public ObservableCollection<FileSelectionAttributeModel> ImplFileSelectionAttribute { get; set; }

        public bool IsBrowseButtonEnabled
        {
            get => _isBrowseButtonEnabled;
            set { _isBrowseButtonEnabled = value; NotifyPropertyChanged(); }
        }

        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set { _isNextButtonEnabled = value; NotifyPropertyChanged(); }
        }

        public bool IsProgressbarEnabled
        {
            get => _isProgressbarEnabled;
            set { _isProgressbarEnabled = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Percentage of the archive read so far.
        /// </summary>
        public double Progress
        {
            get => _progress;
            private set { _progress = value; NotifyPropertyChanged(); }
        }

        public void UpdateProgress(double value)
        {
            Progress = value;
        }

        public ICommand BrowseForFileButtonAction { get; set; }
        public ICommand BrowseForImplFileButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
