/*
 * Backs the cluster connection screen. It holds the address, port, domain, username and password
 * inputs, the duration choices, the performance-collection option and the certificate verification
 * state. SaveEndpointBaseline and HasEnpointChanged work as a pair: the first records the current
 * address and port, and the second later reports whether either has been edited since. Setting
 * SslVerificationState announces the state, its icon and its message together, and asks WPF to
 * re-query command availability. Properties without change notification, such as AddressText,
 * PortText and the labels, must be assigned before binding to show up.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class ClusterSelectionViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<KeyValuePair<TimeSpan, string>> _durationOptions;
        private TimeSpan _selectedDuration;
        private SslVerificationState _sslVerificationState;

        /// <summary>
        /// These baselines stay null until SaveEndpointBaseline runs, so until then
        /// HasEnpointChanged returns true unless both texts are also null.
        /// </summary>
        private string _addressTextBaseline;
        private string _portTextBaseline;
        private string _addressLabel;
        private string _paragraphOne;

        #region Databinding Parameters
        public string ParagraphOne
        {
            get { return _paragraphOne; }
            set
            {
                _paragraphOne = value;
                NotifyPropertyChanged("ParagraphOne");
            }
        }

        public string ParagraphTwo { get; set; }
        public string ParagraphThree { get; set; }
        public string AddressLabel
        {
            get { return _addressLabel; }
            set
            {
                _addressLabel = value;
                NotifyPropertyChanged("AddressLabel");
            }
        }

        public string DomainLabel { get; set; }
        public string UsernameLabel { get; set; }
        public string DurationLabel { get; set; }
        public string ConfigOnlyLabel { get; set; }
        public string ConfigAndPerformanceLabel { get; set; }
        public string NetAppLimitedPreviewMessage { get; set; }
        public string AddressText { get; set; }
        public string PortLabel { get; set; }
        public string PortText { get; set; }
        public Visibility PortVisibility
        {
            get { return _portVisibility; }
            set
            {
                _portVisibility = value;
                NotifyPropertyChanged("PortVisibility");
            }
        }

        public string DomainText { get; set; }
        public string UsernameText { get; set; }
        public Visibility DomainVisibility { get; set; } = Visibility.Collapsed;
        public bool CanGoBack { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public string PasswordLabel { get; set; } = "Password";
        /// <summary>
        /// This property has no setter, so only a constructor can assign it. The parameterless
        /// constructor leaves it Collapsed.
        /// </summary>
        public Visibility SslVerificationInformationVisibility { get; } = Visibility.Collapsed;

        public ClusterSelectionViewModel() { }

        public ClusterSelectionViewModel(bool doSslVerification) : this()
        {
            SslVerificationInformationVisibility = doSslVerification ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// These field initializers run before any constructor body, whatever their position in the
        /// class. Performance collection therefore starts selected and the port field starts
        /// hidden.
        /// </summary>
        private bool _withPerformanceCollection = true;
        private Visibility _portVisibility = Visibility.Collapsed;

        /// <summary>
        /// The setter always raises notifications, even when the new state equals the old one.
        /// </summary>
        public SslVerificationState SslVerificationState
        {
            get
            {
                return _sslVerificationState;
            }
            set
            {
                _sslVerificationState = value;
                NotifySslVerificationPropertiesChanged();
            }
        }

        /// <summary>
        /// These two have no backing field and are derived from SslVerificationState on each read.
        /// Their change notifications come only from the SslVerificationState setter.
        /// </summary>
        public string SslVerificationIcon { get { return SslVerificationState.GetIconName(); } }

        public string SslVerificationMessage { get { return SslVerificationState.GetDisplayMessage(); } }

        public bool IsPerformanceOptionAvailable { get; set; }
        public CollectionType CollectionType { get; set; }

        public bool WithPerformanceCollection
        {
            get { return _withPerformanceCollection; }

            set
            {
                _withPerformanceCollection = value;
                NotifyPropertyChanged("WithPerformanceCollection");
            }
        }

        public SecureStringField Password { get; set; }

        #endregion

        #region Command Parameters
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand ServerAddressGotFocusCommand { get; set; }
        public ICommand ServerAddressLostFocusCommand { get; set; }
        #endregion

        /// <summary>
        /// Each option pairs a TimeSpan with its display text. SelectedDuration is stored
        /// separately and is TimeSpan.Zero until something assigns it.
        /// </summary>
        public ObservableCollection<KeyValuePair<TimeSpan, string>> DurationOptions
        {
            get { return _durationOptions; }
            set
            {
                _durationOptions = value;
                NotifyPropertyChanged("DurationOptions");
            }
        }
        public TimeSpan SelectedDuration
        {
            get { return _selectedDuration; }
            set
            {
                _selectedDuration = value;
                NotifyPropertyChanged("SelectedDuration");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void SaveEndpointBaseline()
        {
            _addressTextBaseline = AddressText;
            _portTextBaseline = PortText;
        }
        /// <summary>
        /// The comparison is ordinal and case-sensitive. For example, with a baseline of "cluster1"
        /// and "443", changing only the port to "8443" returns true, and changing the address to
        /// "Cluster1" also returns true.
        /// </summary>
        public bool HasEnpointChanged()
        {
            return !string.Equals(_addressTextBaseline, AddressText) || !string.Equals(_portTextBaseline, PortText);
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF call CanExecute again on its commands. Without it,
        /// a command whose availability depends on the verification state stays as it was until
        /// some other input triggers a re-query.
        /// </summary>
        private void NotifySslVerificationPropertiesChanged()
        {
            NotifyPropertyChanged(nameof(SslVerificationState));
            NotifyPropertyChanged(nameof(SslVerificationIcon));
            NotifyPropertyChanged(nameof(SslVerificationMessage));
            CommandManager.InvalidateRequerySuggested();
        }

    }
}
