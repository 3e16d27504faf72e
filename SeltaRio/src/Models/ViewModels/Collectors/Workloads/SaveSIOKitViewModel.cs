/*
 * Backs the screen where the user names and places the output package before saving. FileName
 * validates itself on every set and publishes the result through IsFileNameValid, so the view can
 * flag a bad name as it is typed. IsValid is the full check before saving: it needs a path and a
 * name, an existing directory that accepts a new file, and a name that matches the same pattern.
 * IsBeingBackedUp and FilePath raise notices so the screen can follow a save in progress and a
 * browsed location.
 */
using SeltaRio.Utility.Enums;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class SaveSIOKitViewModel : INotifyPropertyChanged
    {
        #region Private members
        private string _filePath;

        private bool _beingBackedUp;

        public bool IsBeingBackedUp
        {
            get => _beingBackedUp;
            set
            {
                _beingBackedUp = value;
                NotifyPropertyChanged(nameof(IsBeingBackedUp));
            }
        }

        private string _fileName;
        #endregion

        #region Properties

        public string HeaderText { get; set; }

        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        

        public string FileSizeValue { get; set; }

        public string BackupNameText { get; set; }

        public string SaveBackupText { get; set; }

        public string BrowseButtonText { get; set; }

        public string SkipButtonText { get; set; }

        public string LabelNoteText { get; set; }

        public string BackButtonText { get; set; }


        public string FilenamePlaceholder { get; set; }

        public string FileLocationPlaceholder { get; set; }

        public string NextButtonText { get; set; }

        /// <summary>
        /// Text above the fields; the server flow V1 (SyvoVelController) sets it.
        /// </summary>
        public string DescriptionText { get; set; }

        public ImageSource StatusIcon { get; set; }

        public ImageSource Icon { get; set; }

        public ICommand BrowseButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        public ICommand SkipButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public CollectorRunOutputOptions RunType { get; set; }
        private bool _isFileNameValid { get; set; }

        public bool IsFileNameValid
        {
            get { return _isFileNameValid; }

            set
            {
                _isFileNameValid = value;
                NotifyPropertyChanged(nameof(IsFileNameValid));
            }
        }

        /// <summary>
        /// The value is stored before ValidFileName runs, because the check reads FileName;
        /// reversing the order would validate the previous name.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set 
            { 
                _fileName = value;
                NotifyPropertyChanged(nameof(FileName));
                IsFileNameValid = ValidFileName();
            }
        }

        /// <summary>
        /// Null or empty fails at once. Otherwise the whole name must consist of word characters,
        /// hyphens, dots or spaces: "kit 01.zip" passes, while "a/b" and "x:y" fail. The 5-second
        /// timeout makes Regex throw RegexMatchTimeoutException if matching runs that long.
        /// </summary>
        private bool ValidFileName()
        {
            if (string.IsNullOrEmpty(FileName))
                return false;

            return System.Text.RegularExpressions.Regex.Match(FileName, "^[\\w\\-. ]+$", RegexOptions.None, TimeSpan.FromSeconds(5)).Success;
        }
        #endregion

        #region Properties

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; NotifyPropertyChanged(nameof(FilePath)); }
		}
		#endregion
		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

        /// <summary>
        /// Probes by creating a randomly named file in _filePath with a 1-byte buffer and
        /// DeleteOnClose, so the file is removed when the using block closes it. Any exception,
        /// such as denied access or a bad path, gives false.
        /// </summary>
        private bool IsDirectoryWritable()
        {
            try
            {
                using (var fs = File.Create(
                    Path.Combine(
                        _filePath,
                        Path.GetRandomFileName()
                    ),
                    1,
                    FileOptions.DeleteOnClose)
                )
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }
       
        #region Validation
        /// <summary>
        /// Checks run cheapest first and stop at the first failure. The existence check comes
        /// before the write probe, so a missing folder returns false before any file is created.
        /// </summary>
        internal bool IsValid()
        {
            if (string.IsNullOrEmpty(_filePath)) return false;

            if (string.IsNullOrEmpty(_fileName)) return false;

            if (Directory.Exists(_filePath) == false) return false;

            if (IsDirectoryWritable() == false) return false;

            if (ValidFileName() == false) return false;

            return true;
        }
        #endregion
	}
}
