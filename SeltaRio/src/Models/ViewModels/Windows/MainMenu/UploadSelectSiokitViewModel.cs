/*
 * Holds the labels, commands and error state for a step that browses for a file and uploads it.
 * Label texts, IokitPath and the three commands are plain properties that are assigned from
 * outside. The selected name, the invalid-file flag, the invalid file name and the error message
 * raise PropertyChanged on every assignment, so a view can update them while it is shown. The
 * class has no logic of its own; the commands decide how these values change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Windows.MainMenu
{
    public class UploadSelectSiokitViewModel: INotifyPropertyChanged
    {
        public string UploadTitle { get; set; }
        public string UploadParagraphOne { get; set; }
        public string UploadParagraphTwo { get; set; }
        public string HeaderText { get; set; }
        public string HintText { get; set; }
        public string UploadBrowseButtonText { get; set; }
        public string UploadUploadButtonText { get; set; }

        private string _iokitName;
        private string _uploadInvalidFileName;
        private string _uploadSiokitFileErrorMessage;
        private bool _isInvalidFileError;


        public ICommand BrowseForIokit { get; set; }

        public ICommand UploadIokit { get; set; }

        public ICommand ClearIokitSaved { get; set; }

        /// <summary>
        /// Only IokitName announces changes. A new path alone does not refresh anything bound to
        /// IokitPath.
        /// </summary>
        public string IokitPath { get; set; }

        public string IokitName
        {
            get { return _iokitName; }
            set
            {
                _iokitName = value;
                NotifyPropertyChanged(nameof(IokitName));
            }
        }

        /// <summary>
        /// This flag is independent of UploadInvalidFileName and UploadSiokitFileErrorMessage;
        /// setting or clearing one leaves the others as they were.
        /// </summary>
        public bool IsInvalidFileError
        {
            get { return _isInvalidFileError; }
            set
            {
                _isInvalidFileError = value;
                NotifyPropertyChanged(nameof(IsInvalidFileError));
            }
        }

        public string UploadInvalidFileName
        {
            get { return _uploadInvalidFileName; }
            set
            {
                _uploadInvalidFileName = value;
                NotifyPropertyChanged(nameof(UploadInvalidFileName));
            }
        }

        public string UploadSiokitFileErrorMessage
        {
            get { return _uploadSiokitFileErrorMessage; }
            set
            {
                _uploadSiokitFileErrorMessage = value;
                NotifyPropertyChanged(nameof(UploadSiokitFileErrorMessage));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region NotifyPropertyChanged
        /// <summary>
        /// This method is private, so a derived class cannot raise the event through it.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
