/*
 * Backs the SQL Server connection step: it stores the server name, authentication choice, user
 * name, password field and performance duration choices, and works out whether the next button may
 * be enabled. Every setter of a changing value goes through OnPropertyChanged, which also
 * announces IsNextButtonEnabled, so the view re-reads IsNextScreenOk after any edit. Switching the
 * authentication mode rewrites Username, which triggers another validation pass of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Windows.Input;
using SeltaRio.Models.Classes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class SqlServerConnectionViewModel : INotifyPropertyChanged
    {
        public SqlServerConnectionViewModel()
        {
            // Starts on SQL Server authentication, and the setter runs, so Username begins as an
            // empty string rather than null.
            UseSqlServerAuthentication = true;
            // Password is created here because IsNextScreenOk reads Password.Value once a server
            // name and user name are filled in.
            Password = new SecureStringField();
        }

        public CollectionType CollectionType { get; set; }
        /// <summary>
        /// Computed on each read and holds no state; the view learns to re-read it from the extra
        /// event that OnPropertyChanged raises.
        /// </summary>
        public bool IsNextButtonEnabled => IsNextScreenOk();
        public string ParagraphOne { get; set; }
        public string AuthenticationTypeLabel { get; set; }
        public string SqlServerAuthenticationLabel { get; set; }
        public string WindowsAuthenticationLabel { get; set; }
        public string UsernameLabel { get; set; }
        public string PasswordLabel { get; set; }
        public string DurationLabel { get; set; }
        public string ServerNameLabel { get; set; }
        public string ServerNamePlaceholder { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public string BackButtonNext { get; set; }
        public ICommand BackButtonAction { get; set; }

        public string ServerName
        {
            get => _serverName;
            set 
            { 
                _serverName = value;
                OnPropertyChanged();
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged();
            }
        }

        public SecureStringField Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }

        public bool UseSqlServerAuthentication
        {
            get => _useSqlServerAuthentication;
            set
            {
                _useSqlServerAuthentication = value;
                if (_useSqlServerAuthentication)
                {
                    Username = string.Empty;
                }
                else
                {
                    Username = WindowsIdentity.GetCurrent().Name;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the whole collection raises a change here, while adding or removing items is
        /// reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<KeyValuePair<TimeSpan, string>> DurationOptions
        {
            get => _durationOptions;
            set 
            {
                _durationOptions = value;
                OnPropertyChanged();
            }
        }

        public bool WithPerformanceCollection
        {
            get => _withPerformanceCollection;
            set
            {
                _withPerformanceCollection = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays TimeSpan.Zero until assigned; nothing in this class checks it against
        /// DurationOptions or WithPerformanceCollection.
        /// </summary>
        public TimeSpan SelectedDuration
        {
            get => _selectedDuration;
            set
            {
                _selectedDuration = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<KeyValuePair<TimeSpan, string>> _durationOptions;
        private TimeSpan _selectedDuration;
        private bool _withPerformanceCollection;
        private bool _useSqlServerAuthentication;
        private string _username;
        private SecureStringField _password;
        private string _serverName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The checks run in order. A blank server name fails at once. Windows authentication then
        /// passes with no credential checks. SQL Server authentication also needs a non-blank user
        /// name and a non-empty password. Example: ServerName "db01" with Windows authentication
        /// gives true; the same server with user "sa" and an empty password gives false.
        /// </summary>
        private bool IsNextScreenOk()
        {
            if (string.IsNullOrWhiteSpace(ServerName))
            {
                return false;
            }

            if (!UseSqlServerAuthentication)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(Username) || Password.Value.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises two events per change, first for the named property and then for
        /// IsNextButtonEnabled, so bindings on the button refresh without each setter naming it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNextButtonEnabled)));
        }
    }
}
