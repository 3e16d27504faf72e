/*
 * Holds the credentials dialog's state: a username field, a secure password field, labels from the
 * string table, and OK and Cancel commands that only raise YesClicked or CancelClicked. OK is
 * enabled only while both fields hold something. An optional line warns about a bad server
 * certificate.
 */
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.LoginCredentials;
using System;
using System.Security;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.LoginCredentials.Impl
{
    public class LoginCredentialsViewModel : ILoginCredentialsViewModel
    {

        public event EventHandler YesClicked;

        public event EventHandler NoClicked;

        public event EventHandler CancelClicked;

        public StringField UserName { set; get; }

        public SecureStringField Password { set; get; }

        public string Title { set; get; }

        public string Notes { set; get; }

        public string OkButtonText { set; get; }

        public string CancelButtonText { set; get; }

        public string SslWarningText { set; get; }

        public ICommand OK { get; set; }

        public ICommand Cancel { get; set; }

        public bool ShowSslWarning { set; get; }

        public LoginCredentialsViewModel(string targetDisplayName, string username, SecureString password, bool showSslWarning = false)
        {
            Initialize(targetDisplayName, username, password, showSslWarning);
        }

        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }

        private void Initialize(string targetDisplayName, string username, SecureString password, bool showSslWarning)
        {
            // A null username becomes an empty string, so the field never starts with null.
            UserName = new StringField()
            {
                Value = username ?? string.Empty
            };

            Password = new SecureStringField()
            {
                Value = password
            };

            // Each edit makes WPF re-run CanExecute, so OK turns on as soon as both fields are
            // filled.
            UserName.PropertyChanged += (sender, args) => CommandManager.InvalidateRequerySuggested();

            Password.PropertyChanged += (sender, args) => CommandManager.InvalidateRequerySuggested();

            // Must come after the fields are created, since it sets labels on both of them.
            InitializeLabels(targetDisplayName);

            // OK needs a non-empty username and a password of at least one character; a null
            // prefilled password keeps it disabled.
            OK = new RelayCommand(
                canExecute => !string.IsNullOrEmpty(UserName.Value) &&
                        Password.Value != null && Password.Value.Length > 0,
                execute => YesClicked?.Invoke(this, EventArgs.Empty));

            Cancel = new RelayCommand(execute => CancelClicked?.Invoke(this, EventArgs.Empty));

            ShowSslWarning = showSslWarning;

            SslWarningText = "This server has an invalid, expired, or untrusted SSL certificate.";
        }

        private void InitializeLabels(string targetDisplayName)
        {
            Title = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.L_Credentials);
            // The note's format string receives the target's display name, which the connect
            // dialog passes as the typed address.
            Notes = string.Format(DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.MD_CredentialsNote), targetDisplayName);
            UserName.Label = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.L_UserName);
            Password.Label = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.L_Password);
            OkButtonText = "OK";
            CancelButtonText = "Cancel";
        }
    }
}
