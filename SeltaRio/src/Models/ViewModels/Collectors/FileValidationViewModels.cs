/*
 * Holds the view models behind three wizard screens: one that checks required and optional input
 * files, one that shows a warning, and one that lists invalid files. Each screen's texts and
 * commands are plain properties that the creating code fills in before the view binds to them.
 * Only a few properties raise PropertyChanged: the error flag, the first paragraph, each file's
 * found flag and the valid-file count. Only those can change on screen after binding.
 * FileValidationListViewModel is the row type that both file lists on the check screen hold.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    /// <summary>
    /// The titles, button texts, commands and both list properties raise no notification, so
    /// assigning them after binding doesn't reach the view. Items added to or removed from an
    /// existing ObservableCollection are still announced by the collection itself.
    /// </summary>
    public class FileValidationViewModel : INotifyPropertyChanged
    {
        private bool _isErrored;
        private string _paragraphOne;

        #region Datasource Parameters
        private ObservableCollection<FileValidationListViewModel> _optionalFilesList { get; set; }
        public string RequiredFilesTitle { get; set; }
        public string OptionalFilesTitle { get; set; }
        public string BrowseFilesButtonText { get; set; }
        public string NextButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }

        #endregion

        #region Command Parameters
        public ICommand BrowseFilesButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        #endregion

        public string ParagraphOne
        {
            get { return _paragraphOne; }
            set
            {
                _paragraphOne = value;
                NotifyPropertyChanged("ParagraphOne");
            }
        }

        public bool IsErrored
        {
            get { return _isErrored; }
            set
            {
                _isErrored = value;
                NotifyPropertyChanged("IsErrored");
            }
        }

        public ObservableCollection<FileValidationListViewModel> RequiredFilesList { get; set; }
        public ObservableCollection<FileValidationListViewModel> OptionalFilesList { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when no handler is attached. The setters pass the property name as a
        /// literal string, and it must match the property name exactly or the bound control won't
        /// refresh.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Only IsFound notifies, so a row's found marker can be updated in place after the file check
    /// runs. FileName and IsRequired are read once when the row is shown.
    /// </summary>
    public sealed class FileValidationListViewModel : INotifyPropertyChanged
    {
        private bool _isFound { get; set; }

        public string FileName { get; set; }
        public bool IsRequired { get; set; }
        public bool IsFound
        {
            get { return _isFound; }
            set
            {
                _isFound = value;
                NotifyPropertyChanged("IsFound");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This is private, so no outside code can raise a change for this row; only the IsFound
        /// setter does.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// This class doesn't implement INotifyPropertyChanged, so every text and command must be
    /// assigned before the warning screen binds to it.
    /// </summary>
    public class WarningViewModel
    {
        public string WarningIconText { get; set; }
        public string ParagraphOne { get; set; }
        public string ParagraphTwo { get; set; }

        #region Databinding Parameters
        public string ContinueText { get; set; }
        public string CancelText { get; set; }
        public string BackText { get; set; }
        #endregion

        #region Command Parameters
        public ICommand ContinueAction { get; set; }
        public ICommand CancelAction { get; set; }
        public ICommand BackAction { get; set; }
        #endregion
    }

    /// <summary>
    /// ValidFileCountFormatted is the only property that notifies. It holds finished display text,
    /// so the code that counts the valid files also formats the string.
    /// </summary>
    public class FileListValidationViewModel : INotifyPropertyChanged
    {
        private string _validFilecountFormatted { get; set; }

        #region Databinding Parameters
        public string ValidFileCountFormatted
        {
            get { return _validFilecountFormatted; }
            set
            {
                _validFilecountFormatted = value;
                NotifyPropertyChanged("ValidFileCountFormatted");
            }
        }
        public string ParagraphOne { get; set; }
        public string InvalidFilesLabel { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ObservableCollection<string> InvalidFileList { get; set; }
        #endregion

        #region Command Parameters
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
