/*
 * The Pure connection step: address and, by collection method, user name and password (REST 1),
 * issuer, client ID and key ID (REST 2, key based) or the application ID (Pure1); configuration or
 * with performance for a duration; the certificate check of the address; and its buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SeltaRio.Models.Classes;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class PureClusterSelectionViewModel : NotifyPropertyBase, IDisposable
    {
        private SslVerificationState _sslVerificationState;
        private bool _withPerformanceCollection = true;
        private TimeSpan _selectedDuration;
        private string _addressBaseline;

        public PureClusterSelectionViewModel()
        {
            ParagraphTwo = new NotifyObject<string>();
            Issuer = new TextBoxObject();
            ClientId = new TextBoxObject();
            KeyId = new TextBoxObject();
        }

        public string ParagraphOne { get; set; }
        public NotifyObject<string> ParagraphTwo { get; set; }
        public string ParagraphThree { get; set; }
        public string NetAppLimitedPreviewMessage { get; set; }
        public string InfoPopupText { get; set; }
        public string IssuerPopupText { get; set; }
        public string ClientIdPopupText { get; set; }
        public string KeyIdPopupText { get; set; }

        public string AddressLabel { get; set; }
        public string UsernameLabel { get; set; }
        public string ApplicationIdLabel { get; set; }
        public string ConfigAndPerformanceLabel { get; set; }
        public string ConfigOnlyLabel { get; set; }
        public string DurationLabel { get; set; }

        public NotifyObject<string> AddressText { get; set; }
        public NotifyObject<string> UsernameText { get; set; }
        public NotifyObject<string> DomainText { get; set; }
        public SecureStringField Password { get; set; }
        public TextBoxObject Issuer { get; set; }
        public TextBoxObject ClientId { get; set; }
        public TextBoxObject KeyId { get; set; }

        public NotifyObject<Visibility> UsernameVisibility { get; set; }
        public NotifyObject<Visibility> PasswordVisibility { get; set; }
        public NotifyObject<Visibility> ApplicationIdVisibility { get; set; }

        public bool IsPerformanceOptionAvailable { get; set; }

        public bool WithPerformanceCollection
        {
            get => _withPerformanceCollection;
            set { _withPerformanceCollection = value; NotifyPropertyChanged(); }
        }

        public ObservableCollection<KeyValuePair<TimeSpan, string>> DurationOptions { get; set; }

        public TimeSpan SelectedDuration
        {
            get => _selectedDuration;
            set { _selectedDuration = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Setting the state also refreshes the icon and message derived from it and the buttons'
        /// enabled state.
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
                Application.Current?.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        public string SslVerificationIcon => SslVerificationState.GetIconName();
        public string SslVerificationMessage => SslVerificationState.GetDisplayMessage();

        public ICommand ServerAddressGotFocusCommand { get; set; }
        public ICommand ServerAddressLostFocusCommand { get; set; }

        public ButtonObject BackButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject NextButton { get; set; }

        /// <summary>
        /// Records the address when its box gains focus; HasEndpointChanged compares against it.
        /// </summary>
        public void SaveEndpointBaseline()
        {
            _addressBaseline = AddressText?.Value;
        }

        public bool HasEndpointChanged()
        {
            return !string.Equals(_addressBaseline, AddressText?.Value);
        }

        public void Dispose()
        {
            AddressText?.Dispose();
            UsernameText?.Dispose();
            DomainText?.Dispose();
            ParagraphTwo?.Dispose();
            UsernameVisibility?.Dispose();
            PasswordVisibility?.Dispose();
            ApplicationIdVisibility?.Dispose();
        }
    }
}
