/*
 * Holds the bindable state of a dialog that loads a server list from a chosen file and lets the
 * user pick servers and their operating system columns. That state is a results collection, a file
 * path, three select-all flags, display text and commands. FilePathText, the three flags and
 * Results raise PropertyChanged when assigned. The header texts, ValidResults, ConnectingText,
 * Status and Progress are plain properties. Nothing in this class links the flags to the rows in
 * Results, and they change only when assigned.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Interfaces;
using System.Collections.ObjectModel;

using SeltaRio.Models.ViewModels.Entities;
namespace SeltaRio.Models.ViewModels.Modals.ImportServerListViewModels
{
    /// <summary>
    /// Allows communication between a modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class ImportServerListViewModel : INotifyPropertyChanged, IConnectionViewModelModal
    {
        /// <summary>
        /// The backing field for Results, not for any property named Servers.
        /// </summary>
        ObservableCollection<ImportServerListResultsViewModel> _servers;
        bool _allServersSelected;
        bool _allWindowsSelected;
        bool _allLinuxSelected;
        string _filePathText;

        /// <summary>
        /// These are plain auto-properties: setting ConnectingText, Status or Progress raises no
        /// PropertyChanged, so a view showing them does not see later changes.
        /// </summary>
        public string ConnectingText { get; set; }
        public string Status { get; set; }
        public int Progress { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public string FileButtonText { get; set; }
        public string ServerNameColumnHeader { get; set; }
        public string WindowsColumnHeader { get; set; }
        public string LinuxColumnHeader { get; set; }
        public string CancelButtonText { get; set; }

        /// <summary>
        /// This is a List rather than an observable collection and raises no notification, so
        /// adding to it or replacing it does not update a bound view. It is separate from Results,
        /// and nothing in this class fills it.
        /// </summary>
        public List<ImportServerListResultsViewModel> ValidResults { get; set; }

        public string FilePathText
        {
            get
            {
                return _filePathText;
            }
            set
            {
                _filePathText = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllServersSelected
        {
            get
            {
                return _allServersSelected;
            }
            set
            {
                _allServersSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllWindowsSelected
        {
            get
            {
                return _allWindowsSelected;
            }
            set
            {
                _allWindowsSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllLinuxSelected
        {
            get
            {
                return _allLinuxSelected;
            }
            set
            {
                _allLinuxSelected = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<ImportServerListResultsViewModel> Results
        {
            get
            {
                // On read, a missing or nulled collection is replaced by a new empty one and kept,
                // without raising PropertyChanged.
                if (_servers == null)
                {
                    _servers = new ObservableCollection<ImportServerListResultsViewModel>();
                }
                return _servers;
            }
            set
            {
                // Only replacing the whole collection notifies Results. Adding or removing rows
                // raises the collection's own CollectionChanged instead.
                _servers = value;
                NotifyPropertyChanged();
            }
        }

        // Commands
        public ICommand ToggleResultIsSelected { get; set; }
        public ICommand ToggleAllResultsSelected { get; set; }
        public ICommand OK { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand OpenFile { get; set; }
        public ICommand SelectAllWindows { get; set; }
        public ICommand SelectAllLinux { get; set; }
        public ICommand ToggleOsSelected { get; set; }

        // Upstream logic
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
