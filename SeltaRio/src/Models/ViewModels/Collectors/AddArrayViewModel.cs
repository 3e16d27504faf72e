/*
 * Holds the text, input fields and commands for the screen where the user enters an array's
 * address and credentials. It also tracks the result of the certificate check for that address.
 * Commands are assigned from outside, and the view binds to the properties. Setting
 * SslVerificationState raises change notices for the icon and message derived from it and asks WPF
 * to re-query command availability. SaveEndpointBaseline and HasEndpointChanged work as a pair:
 * the first records the current address, and the second later reports whether the address differs
 * from it.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class AddArrayViewModel : INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region Enums        
        #endregion

        #region Actions

        #endregion

        #region Constructors
        public AddArrayViewModel()
        {
        }
        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        public string ParagraphOneText { get; set; }
        public string InputHeaderText { get; set; }

        public StringField Address { get; set; }
        
        public StringField UserName { get; set; }

        public SecureStringField Password { get; set; }

        public string AddArrayButtonText { get; set; }

        public string ArrayListHeaderText { get; set; }

        public string EmptyArrayListText { get; set; }

        public string CancelButtonText { get; set; }

        public string NextButtonText { get; set; }

        public ICommand AddArrayButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ICommand ServerAddressGotFocusCommand { get; set; }
        public ICommand ServerAddressLostFocusCommand { get; set; }

        public Visibility SslVerificationInformationVisibility { get; }
        private SslVerificationState _sslVerificationState;

        /// <summary>
        /// Icon and message are computed from this value, so the setter raises notices for all
        /// three names; without the extra two, the view would keep the previous state's icon and
        /// text. InvalidateRequerySuggested then makes command CanExecute checks run again, so
        /// buttons that depend on the state update at once.
        /// </summary>
        public SslVerificationState SslVerificationState
        {
            get => _sslVerificationState;
            set
            {
                _sslVerificationState = value;
                NotifyPropertyChanged(nameof(SslVerificationState));
                NotifyPropertyChanged(nameof(SslVerificationIcon));
                NotifyPropertyChanged(nameof(SslVerificationMessage));

                // Force UI update
                Dispatcher.CurrentDispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
            }
        }

        public string SslVerificationIcon => SslVerificationState.GetIconName();
        public string SslVerificationMessage => SslVerificationState.GetDisplayMessage();

        #endregion Properties

        #region Commands

        private string _addressBaseline;
        /// <summary>
        /// Must run before HasEndpointChanged is useful; a null Address stores a null baseline.
        /// </summary>
        public void SaveEndpointBaseline()
        {
            _addressBaseline = Address?.Value;
        }

        public bool HasEndpointChanged()
        {
            return !string.Equals(_addressBaseline, Address?.Value);
        }
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Methods

        #endregion
    }
}
