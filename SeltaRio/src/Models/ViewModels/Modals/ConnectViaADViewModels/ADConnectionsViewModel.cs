/*
 * Holds the bindable state of a progress dialog for connecting to servers found by an Active
 * Directory search: a server list, an overall progress value, a completion flag, column and button
 * text, and the Skip and Continue commands. OverallProgress, AutoConnectComplete and Servers raise
 * PropertyChanged when assigned, but the text properties do not. Progress, ConnectingText and
 * Status hold no state at all.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels
{
    /// <summary>
    /// Allows communication between a modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class ADConnectionsViewModel : INotifyPropertyChanged, IConnectionViewModelModal
    {
        int _overallProgress;
        bool _autoConnectComplete;
        ObservableCollection<ActiveDirectoryScanResultConnectionViewModel> _servers;

        /// <summary>
        /// This and the next two members always read as 0 or empty text and drop any assigned
        /// value, so setting them has no effect on what a view shows.
        /// </summary>
        public int Progress { get { return 0; } set { } }
        public string ConnectingText { get { return ""; } set { } }
        public string Status { get { return ""; } set { } }

        public string Title { get; set; }
        public string ServerColumnHeader { get; set; }
        public string ProgressColumnHeader { get; set; }
        public string StatusColumnHeader { get; set; }
        public string SkipServerColumnHeader { get; set; }
        public string CancelButtonText { get; set; }
        public string ContinueButtonText { get; set; }

        public int OverallProgress
        {
            get
            {
                return _overallProgress;
            }
            set
            {
                _overallProgress = value;
                NotifyPropertyChanged();
            }
        }

        public bool AutoConnectComplete
        {
            get
            {
                return _autoConnectComplete;
            }
            set
            {
                _autoConnectComplete = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<ActiveDirectoryScanResultConnectionViewModel> Servers
        {
            get
            {
                // A missing or nulled list is replaced on read by a new empty one, which is stored
                // for later reads and raises no PropertyChanged.
                if (_servers == null)
                {
                    _servers = new ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>();
                }
                return _servers;
            }
            set
            {
                _servers = value;
                NotifyPropertyChanged();
            }
        }

        // Commands
        public ICommand Skip { get; set; }
        public ICommand Continue { get; set; }

        // Upstream logic
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a change for any property name. One use is after
        /// editing an item inside Servers without replacing the list.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
