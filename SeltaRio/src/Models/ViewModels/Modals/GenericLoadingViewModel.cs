/*
 * Holds the bindable state of a general loading dialog: a progress value, status text and a
 * connecting message, each raising PropertyChanged when set, plus cancel button text and a cancel
 * command. All three display values store whatever is assigned to them.
 */
using SeltaRio.Controllers.Modals.Interfaces;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals
{
    /// <summary>
    /// Allows communication between a modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class GenericLoadingViewModel : INotifyPropertyChanged, IConnectionViewModelModal
    {
        int _progress;
        string _status;
        string _connectingText;

        /// <summary>
        /// A plain property with no notification, so a change made after the view has read it is
        /// not announced.
        /// </summary>
        public string CancelButtonText { get; set; }

        public string ConnectingText
        {
            get
            {
                return _connectingText;
            }
            set
            {
                _connectingText = value;
                NotifyPropertyChanged();
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                NotifyPropertyChanged();
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                NotifyPropertyChanged();
            }
        }

        // Commands
        public ICommand CancelButtonAction { get; set; }

        // Upstream logic
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Private, so only this class's own setters raise changes. The property name comes from
        /// the calling member through CallerMemberName.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
