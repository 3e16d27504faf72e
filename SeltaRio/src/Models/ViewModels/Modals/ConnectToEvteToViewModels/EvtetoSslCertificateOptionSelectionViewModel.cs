/*
 * Holds the state that an SSL certificate choice dialog binds to: a list of certificate options,
 * the chosen option, display text, and the commands that the controlling code assigns. Only
 * CertificateOptions raises PropertyChanged when it is replaced. The other members are plain
 * properties that the dialog's owner reads or writes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Modals.ConnectToEvteToViewModels
{
    /// <summary>
    /// Allows commuication between the SSL certificate selection modal and the underlying COLLECTOR
    /// thats controlling the modal & the modal view
    /// </summary>
    public class EvtetoSslCertificateOptionSelectionViewModel : INotifyPropertyChanged
    {
        ObservableCollection<EvteToSslCertificateOptionViewModel> _certificateOptions;
        EvtetoSslCertificateOption _selectedOption;

        #region View Model variables

        public string Title { get; set; }

        public string Notes { get; set; }

        public ObservableCollection<EvteToSslCertificateOptionViewModel> CertificateOptions
        {
            get
            {
                // Reading this when no collection is set, or after null was assigned, stores and
                // returns a new empty collection. That creation raises no PropertyChanged, and a
                // binding never receives null.
                return _certificateOptions ?? (_certificateOptions = new ObservableCollection<EvteToSslCertificateOptionViewModel>());
            }
            set
            {
                _certificateOptions = value;
                NotifyPropertyChanged();
            }
        }
        public EvtetoSslCertificateOption SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                // Stores the value without raising PropertyChanged, so a view bound to
                // SelectedOption is not told about changes made through this setter.
                _selectedOption = value;
            }
        }

        #endregion

        #region Commands

        public ICommand SelectOption { get; set; }

        public ICommand OK { get; set; }
        public string OkButtonText { get; set; }

        public ICommand Cancel { get; set; }
        public string CancelButtonText { get; set; }

        /// <summary>
        /// Nothing in this class sets this flag, so it stays false until assigned, and changing it
        /// raises no notification.
        /// </summary>
        public bool Cancelled { get; set; }

        #endregion

        #region View Model Flow Logic

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
