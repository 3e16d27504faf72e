/*
 * Backs the legacy Linux credentials dialog, which shows one form in two states. It first asks for
 * the login username and password; after Next for a non-root user, the same form adds sudo and
 * superuser fields through ShowSuperUserPrompt. Input fields are wrapped in StringField and
 * SecureStringField objects whose change events call CommandManager.InvalidateRequerySuggested, so
 * WPF re-asks Next whether it can run as the user types. Labels are looked up from the Strings
 * table at construction, and the owner learns the outcome only through the YesClicked, NoClicked
 * and CancelClicked events.
 */
using DotNetPLog;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Input;

namespace SeltaRio.Common.SshLoginCredentials.Impl
{
    public class LinuxCredentialsViewModel : ILinuxCredentialsViewModel
    {
        // If true- This single view will show the sudo username/password and the superuser password
        // otherwise this form only asks for Username and Password
        private bool _showSuperUserPrompt = false;
        /// <summary>
        /// SudoEnabled and SuperUserEnabled are set true in Initialize, and nothing here changes
        /// them afterwards.
        /// </summary>
        private bool _sudoEnabled;
        private bool _superUserEnabled;

        public LinuxCredentialsViewModel(string targetDisplayName, string username, SecureString password)
        {
            Initialize(targetDisplayName, username, password);
        }

        /// <summary>
        /// This event gets triggered when the 'Next' Button is pressed AND the
        /// current form should get what it needs from the user and return true/no
        /// on whether to continue or not.
        /// </summary>
        public event EventHandler YesClicked;

        /// <summary>
        /// This event that gets triggered when the 'No' button is pressed and
        /// the current form should just return false.
        /// </summary>
        public event EventHandler NoClicked;

        /// <summary>
        /// This event gets triggered when the form is being cancelled or closed by clicking
        /// X on the upper-right, this just returns false.
        /// </summary>
        public event EventHandler CancelClicked;

        //
        // The following are the UI View model elements
        //

        #region user/superuser var/pass

        public StringField UserName { get; set; }
        public SecureStringField Password { get; set; }
        public SecureStringField SudoPassword { get; set; }
        public StringField SuUserName { get; set; }
        public SecureStringField SuperUserPassword { get; set; }
        /// <summary>
        /// UsernameText, not UserName, is what the Next check and the root test read; it is a plain
        /// property with no change notification.
        /// </summary>
        public string UsernameText { get; set; }

        /// <summary>
        /// This is the superuser name the Next check tests, and it starts empty.
        /// </summary>
        public string SuperUserUsernameText { get; set; }

        #endregion user/superuser var/pass

        #region Button text

        public string NextButtonText { get; set; }

        #endregion Button text

        #region UI vars

        public string ServerName { get; set; }

        public bool PasswordIsCached { get; set; }

        public string TitleText { get; set; }
        public string InstructionText { get; set; }
        public string UsernameTextBoxText { get; set; }
        public string SudoInstructionsParagraph { get; set; }
        public string SuperPasswordTextBoxText { get; set; }
        public string SudoPasswordToolTip { get; set; }
        public string SuperUserUsernameToolTip { get; set; }
        public string PasswordTextBoxText { get; set; }
        public string SuperUsernameTextBoxText { get; set; }
        public string SudoPasswordTextBoxText { get; set; }

        #endregion UI vars

        #region Menu commands

        // Commands
        public ICommand NoButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ICommand QuitButtonAction { get; set; }

        #endregion Menu commands
        #region VIEW PROPERTIES
        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowSuperUserPrompt
        {
            get { return _showSuperUserPrompt; }
            set { _showSuperUserPrompt = value; NotifyPropertyChanged(); }
        }

        public bool SudoEnabled
        {
            get { return _sudoEnabled; }
            set { _sudoEnabled = value; NotifyPropertyChanged(); }
        }

        public bool SuperUserEnabled
        {
            get { return _superUserEnabled; }
            set { _superUserEnabled = value; NotifyPropertyChanged(); }
        }
        #endregion
        /// <summary>
        /// Implements IDisposable to empty event handlers
        /// </summary>
        public void Dispose()
        {
            // Clears the click events through the overload below, then suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empties event handlers
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The handlers are cleared whether disposing is true or false.
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }

        /// <summary>
        /// Initialize the properties/ commands/ Buttons.
        /// </summary>
        /// <param name="targetDisplayName"> Ip/ hostname of server.</param>
        /// <param name="username"> Username</param>
        /// <param name="password"> Password.</param>
        private void Initialize(string targetDisplayName, string username, SecureString password)
        {
            InitializeLabels(targetDisplayName);

            // A null username becomes empty, so the length checks and the lower-casing in GoNext
            // never meet null.
            UsernameText = username ?? string.Empty;

            UserName = new StringField { Value = username ?? string.Empty };
            // Password may hold null here; the Next check treats a null value as empty because
            // null?.Length > 0 is false.
            Password = new SecureStringField { Value = password };
            SuUserName = new StringField { Value = string.Empty };

            // The sudo and superuser passwords start as empty SecureStrings rather than null, so
            // SuperUserPassword.Value?.Length == 0 can be true and the superuser pair may be left
            // entirely blank.
            SudoPassword = new SecureStringField { Value = new SecureString() };
            SuperUserPassword = new SecureStringField { Value = new SecureString() };
            SuperUserUsernameText = string.Empty;

            // Each field change asks WPF to re-query CanExecute, which is how Next becomes enabled
            // as typing fills the required fields.
            UserName.PropertyChanged += delegate { UsernameText = UserName.Value ?? string.Empty; CommandManager.InvalidateRequerySuggested(); };
            Password.PropertyChanged += delegate { CommandManager.InvalidateRequerySuggested(); };
            SudoPassword.PropertyChanged += delegate { CommandManager.InvalidateRequerySuggested(); };
            SuUserName.PropertyChanged += delegate { SuperUserUsernameText = SuUserName.Value ?? string.Empty; CommandManager.InvalidateRequerySuggested(); };
            SuperUserPassword.PropertyChanged += delegate { CommandManager.InvalidateRequerySuggested(); };

            SudoEnabled = true;
            SuperUserEnabled = true;
            QuitButtonAction = new RelayCommand(execute =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });

            // No is always enabled.
            NoButtonAction = new RelayCommand(canExecute => true, execute =>
            {
                NoClicked?.Invoke(this, EventArgs.Empty);
            });

            // Check to see if the "next/login/submit" form/method is enable/disable
            var canExecuteNextButton = new Predicate<object>(canExecute => (!(ShowSuperUserPrompt == true) && (UsernameText.Length > 0) && (Password.Value?.Length > 0)) ||
                                                                           (ShowSuperUserPrompt == true && (UsernameText.Length > 0) && (Password.Value?.Length > 0) &&
                                                                           (((SuperUserUsernameText.Length > 0) && (SuperUserPassword.Value?.Length > 0)) ||
                                                                           ((SuperUserUsernameText.Length == 0) && (SuperUserPassword.Value?.Length == 0)))));
            // "Next" button clicked
            var executeNextButton = new Action<object>(execute =>
            {
                GoNext();
            });

            // Before the superuser prompt is shown, Next needs a username and a non-empty
            // password. Once the prompt is shown, it also needs the superuser name and password to
            // be both filled or both empty, and the sudo password is never checked. For example,
            // superuser name "admin" with an empty superuser password disables Next, while leaving
            // both blank enables it.
            NextButtonAction = new RelayCommand(canExecuteNextButton, executeNextButton);
        }

        /// <summary>
        /// Initializes the static lables in the form
        /// </summary>
        /// <param name="targetDisplayName"> Ip/ hostname of server.</param>
        private void InitializeLabels(string targetDisplayName)
        {
            TitleText = Strings.GetString(Strings.StringIndex.ELITE_LINUX_LOGIN_CREDENTIALS);
            InstructionText = Strings.GetString(Strings.StringIndex.ELITE_LOGIN);
            UsernameTextBoxText = Strings.GetString(Strings.StringIndex.ELITE_USERNAME);
            SudoInstructionsParagraph = Strings.GetString(Strings.StringIndex.ELITE_AUTOMATIC_SUDO_INSTRUCTIONS);
            SuperPasswordTextBoxText = Strings.GetString(Strings.StringIndex.ELITE_SUPERUSER_PASSWORD);
            SudoPasswordToolTip = Strings.GetString(Strings.StringIndex.ELITE_OPTIONAL);
            SuperUserUsernameToolTip = Strings.GetString(Strings.StringIndex.ELITE_OPTIONAL);
            SuperUsernameTextBoxText = Strings.GetString(Strings.StringIndex.ELITE_SUPERUSER);
            SudoPasswordTextBoxText = Strings.GetString(Strings.StringIndex.ELITE_SUDO_PASSWORD);
            ServerName = targetDisplayName;
            PasswordTextBoxText = Strings.GetString(Strings.StringIndex.ELITE_PASSWORD);
            NextButtonText = Strings.GetString(Strings.StringIndex.ELITE_NEXT);
        }

        /// <summary>
        /// Goes to the next form, if there is one or calls the YesClicked() handler.
        /// </summary>
        private void GoNext()
        {
            // If we're not ready to show the superuser prompt, check if we can
            // The superuser prompt is shown if the username isn't root and
            // ShowSuperUserPrompt hasn't already been shown.
            if (!ShowSuperUserPrompt)
            {
                // The comparison lower-cases the name, so "Root" counts as root and finishes
                // immediately without showing the superuser fields.
                if (UsernameText.ToLowerInvariant() == "root")
                {
                    YesClicked?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Any other user stays on the form, which now shows the superuser fields; the
                    // next Next click raises YesClicked.
                    ShowSuperUserPrompt = true;
                }
            }
            else
            {
                YesClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling setter's property name.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
