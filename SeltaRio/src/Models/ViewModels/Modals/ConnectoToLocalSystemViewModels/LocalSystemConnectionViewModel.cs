/*
 * Holds the bindable state of a dialog that shows progress while connecting to the local system: a
 * progress value, status text, cancel button text and a Cancel command. Progress and Status raise
 * PropertyChanged when set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.ConnectoToLocalSystemViewModels
{
    /// <summary>
    /// Allows communication between a modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class LocalSystemConnectionViewModel : INotifyPropertyChanged, IConnectionViewModelModal
    {
        int _progress;
        string _status;

        /// <summary>
        /// A plain property with no notification, so a change made after the view has read it is
        /// not announced.
        /// </summary>
        public string CancelButtonText { get; set; }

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
        /// <summary>
        /// Always reads as empty text, and the setter discards the value.
        /// </summary>
        public string ConnectingText
        {
            get
            {
                return ""; 
            }
            set
            {
                return;
            }
        }

        // Commands
        public ICommand Cancel { get; set; }

        // Upstream logic
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so code holding this model can raise a change for any name. This covers
        /// properties such as CancelButtonText, whose setter raises none.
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
