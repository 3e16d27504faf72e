/*
 * Holds the bindable state of a dialog that shows progress while connecting to one target: a
 * title, a progress value, status text and a Cancel command. Progress and Status raise
 * PropertyChanged when set. Title is fixed at construction or assigned directly, without
 * notification.
 */
using DotNetPLog;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.ConnectViaConfigViewModels
{
    /// <summary>
    /// Allows communication between a modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class TargetFromConfigConnectionViewModel : INotifyPropertyChanged, IModalViewModel
    {
        int _progress;
        string _status;
        /// <summary>
        /// Leaves Title null, so it must be assigned afterward if the dialog should show one.
        /// </summary>
        public TargetFromConfigConnectionViewModel()
        {
            // Needed for setting Target Name binding to an existing instance of this class
        }

        public TargetFromConfigConnectionViewModel(string targetName)
        {
            // Inserts targetName into the localized title pattern with string.Format. For example,
            // a pattern such as "Connecting to {0}" with target "srv01" gives the title
            // "Connecting to srv01".
            Title = string.Format(Strings.GetString(Strings.StringIndex.ConnectingModalTitlePattern), targetName);
        }

        public string Title { get; set; }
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
        /// Always reads as empty text and ignores assignments, so this dialog never shows a
        /// connecting message through this property.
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
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
