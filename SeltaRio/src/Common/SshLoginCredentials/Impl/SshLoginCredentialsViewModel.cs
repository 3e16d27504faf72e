/*
 * Backs a two-step SSH credentials dialog. The first step collects the login username and
 * password. The second step, shown through ShowElevationMethodControls, lets the user pick sudo or
 * su and, for su, enter a second username and password. The buttons are commands that either flip
 * that one flag between the steps or raise YesClicked, NoClicked or CancelClicked for the owner to
 * act on, and Next is enabled only when the fields needed by the current step and method are
 * filled. Properties raise PropertyChanged through NotifyPropertyChanged, and an Invalid SSL state
 * turns on a warning.
 */
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.Enums;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Input;

namespace SeltaRio.Common.SshLoginCredentials.Impl
{
    public sealed class SshLoginCredentialsViewModel : ISshLoginCredentialsViewModel
    {
        private string _username;
        private string _suUsername;
        private string _titleText;
        private string _serverName;
        private string _instructionText1;
        private string _instructionText2;
        private string _radioButtonsLabel;
        private string _suElevationInstructionText;
        private string _nextButtonText;
        private string _elevationMethod;
        private bool _showElevationMethodControls;
        private bool _showSslWarning;
        private string _sslWarningText;

        /// <summary>
        /// The SSL state defaults to Passed, so callers that omit it get no warning; only Invalid
        /// shows the warning, and the warning text is empty otherwise.
        /// </summary>
        public SshLoginCredentialsViewModel(string targetDisplayName, string username, SecureString password, SshElevationMethod sshElevationMethod, SslVerificationState sslVerificationState = SslVerificationState.Passed)
        {
            Initialize(targetDisplayName, username, password, sshElevationMethod);
            ShowSslWarning = sslVerificationState == SslVerificationState.Invalid;
            SslWarningText = ShowSslWarning ? "This server has an invalid, expired, or untrusted SSL certificate." : string.Empty;
        }

        // Events
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        // Commands
        public ICommand NoButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand SetElevatedPrivilegeMethod { get; set; }
        

        // Properties
        public bool ShowElevationMethodControls
        {
            // True while the elevation step is shown; Back, Next and the Next enablement check all
            // branch on it.
            get => _showElevationMethodControls;
            set { _showElevationMethodControls = value; NotifyPropertyChanged(); }
        }
        public bool ShowSslWarning
        {
            get => _showSslWarning;
            // Unlike most setters here, this one, SslWarningText and ElevationMethod notify only
            // when the value actually changes.
            set { if (_showSslWarning != value) { _showSslWarning = value; NotifyPropertyChanged(); } }
        }
        public string SslWarningText
        {
            get => _sslWarningText;
            set { if (_sslWarningText != value) { _sslWarningText = value; NotifyPropertyChanged(); } }
        }
        public string Username { get => _username; set { _username = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Password and SuPassword raise no change notification; the Next check reads them directly
        /// whenever it is re-evaluated.
        /// </summary>
        public SecureString Password { get; set; }
        public string SuUsername { get => _suUsername; set { _suUsername = value; NotifyPropertyChanged(); } }
        public SecureString SuPassword { get; set; }
        /// <summary>
        /// Holds the lower-case method name, such as "sudo" from SshElevationMethod.Sudo; the Next
        /// check compares it with "su" exactly.
        /// </summary>
        public string ElevationMethod
        {
            get => _elevationMethod;
            set 
            {
                // Skipping equal values avoids a redundant notification when the same method is
                // selected again.
                if (_elevationMethod == value)
                {
                    return;
                }
                _elevationMethod = value;
                NotifyPropertyChanged();
            } 
        }
        public string ServerName { get => _serverName; set { _serverName = value; NotifyPropertyChanged(); } }
        public string TitleText { get => _titleText; set { _titleText = value; NotifyPropertyChanged(); } }
        public string InstructionText1 { get => _instructionText1; set { _instructionText1 = value; NotifyPropertyChanged(); } }
        public string InstructionText2 { get => _instructionText2; set { _instructionText2 = value; NotifyPropertyChanged(); } }
        public string RadioButtonsLabel { get => _radioButtonsLabel; set { _radioButtonsLabel = value; NotifyPropertyChanged(); } }
        public string SuElevationInstructionText { get => _suElevationInstructionText; set { _suElevationInstructionText = value; NotifyPropertyChanged(); } }
        public string NextButtonText { get => _nextButtonText; set { _nextButtonText = value; NotifyPropertyChanged(); } }

        /// <summary>
        /// Drops every subscriber, so a disposed instance can no longer raise events to its former
        /// owner or bound view.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
            GC.SuppressFinalize(this);
        }

        private void Initialize(string targetDisplayName, string username, SecureString password, SshElevationMethod sshElevationMethod)
        {
            InitializeLabels(targetDisplayName);

            // A blank username leaves Username null, and an empty password leaves Password null,
            // so Next stays disabled until the user types them.
            if (!string.IsNullOrWhiteSpace(username))
            {
                Username = username;
            }

            if (password != null && password.Length > 0)
            {
                Password = password;
            }

            QuitButtonAction = new RelayCommand((sender) =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });

            NoButtonAction = new RelayCommand((sender) =>
            {
                NoClicked?.Invoke(this, EventArgs.Empty);
            });

            // Back from the elevation step returns to the login step, and from the login step it
            // behaves like No.
            BackButtonAction = new RelayCommand((sender) =>
            {
                if (ShowElevationMethodControls)
                {
                    ShowElevationMethodControls = false;
                    return;
                }

                NoClicked?.Invoke(this, EventArgs.Empty);
            });

            // Decides whether Next is enabled. The login username and password are always
            // required, and the su username and password are also required on the elevation step
            // when su is chosen. For example, with "sudo" selected and empty su fields, Next is
            // enabled once the SSH username and password are filled.
            bool CanExecute(object sender)
            {
                bool sshInfoFilledIn = !string.IsNullOrWhiteSpace(Username) &&
                                       Password != null &&
                                       Password.Length > 0;

                if (!ShowElevationMethodControls)
                {
                    return sshInfoFilledIn;
                }

                bool suInfoFilledIn = !string.IsNullOrWhiteSpace(SuUsername) &&
                                      SuPassword != null &&
                                      SuPassword.Length > 0;
                if (ElevationMethod == "su")
                {
                    return sshInfoFilledIn && suInfoFilledIn;
                }

                return sshInfoFilledIn;
            }

            NextButtonAction = new RelayCommand(CanExecute, (sender) => { GoNext(); });
            // The enum name is lower-cased to match the strings used elsewhere, e.g. Su becomes
            // "su" and satisfies the Next check's su test.
            ElevationMethod = sshElevationMethod.ToString().ToLowerInvariant();

            // A preselected method other than None opens the dialog straight on the elevation
            // step, skipping the login-only step.
            ShowElevationMethodControls = sshElevationMethod != SshElevationMethod.None;

            // The command parameter carries the method name, and an unchanged choice is ignored.
            SetElevatedPrivilegeMethod = new RelayCommand(commandParameter =>
            {
                var elevationMethod = commandParameter.ToString();
                if (ElevationMethod == elevationMethod)
                {
                    return;
                }
                ElevationMethod = commandParameter.ToString();
            });
        }

        private void InitializeLabels(string targetDisplayName)
        {
            ServerName = targetDisplayName;
            TitleText = "Login Credentials";
            InstructionText1 = "Provide an account username and password for establishing the SSH login";
            InstructionText2 = "Certain commands require elevated privileges to collect data. Please choose the method configured for your credentials to execute these commands.";
            RadioButtonsLabel = "Elevated Privilege Method:";
            SuElevationInstructionText = "Please provide the credentials for establishing an SSH connection and the root credentials for execution of the data collection commands.";

            NextButtonText = "Next";
        }

        /// <summary>
        /// goes to the next page(if there is one) or call the "YesClicked()" method.
        /// </summary>
        private void GoNext()
        {
            // On the login step, a root user (compared case-insensitively, so "ROOT" matches)
            // finishes at once with the method forced to "none", since no elevation step is shown.
            // Any other user is moved to the elevation step instead of finishing.
            if (!ShowElevationMethodControls)
            {
                if (string.Equals(Username, "root", StringComparison.OrdinalIgnoreCase))
                {
                    ElevationMethod = SshElevationMethod.None.ToString().ToLowerInvariant();
                    YesClicked?.Invoke(this, EventArgs.Empty);
                    return;
                }

                ShowElevationMethodControls = true;
                // Entering the elevation step with no method or "none" preselects "sudo", so the
                // step opens with a real method chosen.
                if (string.IsNullOrEmpty(ElevationMethod) || string.Equals(ElevationMethod, SshElevationMethod.None.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    ElevationMethod = SshElevationMethod.Sudo.ToString().ToLowerInvariant();
                }
                return;
            }

            // On the elevation step, Next completes the dialog by raising YesClicked.
            YesClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters need not pass it.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
