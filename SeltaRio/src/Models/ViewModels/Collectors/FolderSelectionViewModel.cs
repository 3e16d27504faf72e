/*
 * Drives the screen where the user picks folders of exported files. FolderSelectionViewModel holds
 * the screen text, commands, collection type and list of chosen folders. Each FolderAttribs entry
 * describes one folder: its files, its count label and whether the first of two file types is
 * selected. Only CurrentFolderPath, FileCountString and IsFileTypeOneChecked raise notices, so
 * those can change live; other text is read once at binding. The folder list is an
 * ObservableCollection, so adding or removing folders refreshes the view.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class FolderSelectionViewModel : INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region Enums        
        #endregion

        #region Actions

        #endregion

        #region Constructors
        public FolderSelectionViewModel()
        {
        }
        #endregion

        #region Properties
        public string HeaderText { get; set; }

        /// <summary>
        /// Assigning a new NotifyObject raises no notice from this class, so the wrappers should be
        /// created before binding.
        /// </summary>
        public NotifyObject<string> ConfPerfHeaderText { get; set; }

        public NotifyObject<string> ParagraphOneZipCsvText { get; set; }

        public string ParagraphAllowedTypes { get; set; }

        public string ParagraphOneText { get; set; }

        public string ParagraphTwoAText { get; set; }

        public string ParagraphTwoBText { get; set; }

        public string ParagraphWarning { get; set; }

        public string ParagraphThreeText { get; set; }

        public string SelectFolderButtonText { get; set; }

        public string ApplyFolderButtonText { get; set; }

        public string BackButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NextButtonText { get; set; }

        public string FileTypeOne { get; set; }

        public string FileTypeTwo { get; set; }

        public bool MultiFileTypes { get; set; }

        public ICommand SelectFolderButtonAction { get; set; }

        public ICommand ApplyFolderButtonAction { get; set; }

        public ICommand BackButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ICommand ToggleSelectedFileType { get; set; }

        public Action<object> BackAction { get; set; }
        public ObservableCollection<FolderAttribs> FolderAttribs { get; set; }

        public CollectionType CurrentType { get; set; }

        public bool IsLegacy { get; set; }
        #endregion

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Folder properties
        private string _currentFolderPath;
        /// <summary>
        /// Raises a notice on each set, unlike most properties here, so it can change while the
        /// screen is open.
        /// </summary>
        public string CurrentFolderPath
        {
            get
            {
                return _currentFolderPath;
            }
            set
            {
                _currentFolderPath = value;
                NotifyPropertyChanged(nameof(CurrentFolderPath));
            }
        }
        #endregion
    }


    /// <summary>
    /// One selected folder. Its path and file list are set by the code that creates it, and the
    /// count comes from the file list.
    /// </summary>
    public class FolderAttribs : INotifyPropertyChanged
    {
        #region Folder properties
        public string FolderPath { get; set; }
        /// <summary>
        /// Counts FilesInFolderDirectory with LINQ on every read. The list must be set first,
        /// because Enumerable.Count throws ArgumentNullException on null. For a folder with three
        /// entries in the list, the value is 3. No notice is raised, so the view does not see later
        /// changes to the list.
        /// </summary>
        public int TotalFileCount => FilesInFolderDirectory.Count();

        private string _fileCountString;
        /// <summary>
        /// Display text for the count. It is set from outside, separately from TotalFileCount, so
        /// the two can differ if only one is updated.
        /// </summary>
        public string FileCountString
        {
            get
            {
                return _fileCountString;
            }

            set
            {
                _fileCountString = value;
                NotifyPropertyChanged(nameof(FileCountString));
            }
        }

        private bool _isFiletypeOneChecked;
        /// <summary>
        /// Raises a notice, so a toggle command that changes it from code also updates the check
        /// mark in the view.
        /// </summary>
        public bool IsFileTypeOneChecked
        {
            get
            {
                return _isFiletypeOneChecked;
            }

            set
            {
                _isFiletypeOneChecked = value;
                NotifyPropertyChanged(nameof(IsFileTypeOneChecked));
            }
        }

        public string RemoveButtonText { get; set; }
        public bool ShowMultiFileTypes { get; set; }

        public List<Files> FilesInFolderDirectory { get; set; }
        #endregion

        #region Action Props

        public ICommand RemoveButtonAction { get; set; }

        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
