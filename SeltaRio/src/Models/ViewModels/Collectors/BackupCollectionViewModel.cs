/*
 * Carries the text, commands, chosen run type and status for the screen that offers to save a
 * backup copy of collected data before moving on. Only FilePath raises a change notice, so it is
 * the one value the view refreshes after the screen is shown, for instance once a browse command
 * sets a location. Every other property must be filled in before binding, or the view will not
 * pick up later changes.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class BackupCollectionViewModel : INotifyPropertyChanged
    {
        #region Constructors
        public BackupCollectionViewModel()
        {
        }
        #endregion

        #region Properties

        public ProgressStatus Status { get; set; }

        public string HeaderText { get; set; }

        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ParagraphThreeText { get; set; }

        public string FileSizeValue { get; set; }

        public string BackupNameText { get; set; }

        public string SaveBackupText { get; set; }

        private string _filePath;

        public string BrowseButtonText { get; set; }

        public string LabelNoteText { get; set; }

        public string SkipButtonText { get; set; }

        public string NextButtonText { get; set; }

        public ICommand BrowseButtonAction { get; set; }

        public ICommand SkipButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ButtonObject BackButton { get; set; }

        public CollectorRunOutputOptions RunType { get; set; }

        public ImageSource StatusIcon { get; set; }

        public string FileName { get; set; }
        #endregion

        /// <summary>
        /// Raises a notice on every set, even when the value is unchanged, so the path box updates
        /// whenever a location is assigned.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
                NotifyPropertyChanged(nameof(FilePath));
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
