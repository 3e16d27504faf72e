/*
 * Code-behind for a draggable dialog that collects a Linux login: user name, password, sudo
 * password, and a superuser name and password. The view model given to the constructor becomes the
 * data context; its Yes event copies every field into this window's public properties and then
 * sets DialogResult true, while Cancel and No set it false. PasswordBox content cannot be data
 * bound, so the change handlers push each box's SecurePassword into the view model themselves.
 * They also switch the sudo and superuser sections against each other so that only one elevation
 * route is filled in. Each handler serves either the SSH view model type or
 * LinuxCredentialsViewModel, chosen by a type test on the data context.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels.Modals.CredentialsViewModels;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.Utility;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using SshLinuxCredentialsViewModel = SeltaRio.Common.SshLoginCredentials.Impl.LinuxCredentialsViewModel;

namespace SeltaRio.Controls.Modals.CredentialsModals
{
    /// <summary>
    ///     Interaction logic for LinuxCredentialsModal.xaml
    /// </summary>
    public partial class LinuxCredentialsModal : Window, ICredentialModal, ISshLoginCredentialsModal, ILoginCredentialsModal
    {
        public LinuxCredentialsModal() {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public LinuxCredentialsModal(ILinuxCredentialsViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
            DataContext = viewModel;
            // Values are copied only when Yes fires, so callers should read UserName, Password and
            // the other properties after ShowDialog returns true; until then they hold whatever
            // was last assigned, null by default.
            viewModel.YesClicked += (sender, eventArgs) =>
            {
                UserName = viewModel.UsernameText;
                Password = viewModel.Password.Value;
                SudoPassword = viewModel.SudoPassword.Value;
                SuUserName = viewModel.SuperUserUsernameText;
                SuPassword = viewModel.SuperUserPassword.Value;
                // Setting DialogResult ends ShowDialog, so it must come after the copies above.
                DialogResult = true;
            };
            viewModel.CancelClicked += (sender, eventArgs) => { DialogResult = false; };
            viewModel.NoClicked += (sender, eventArgs) => { DialogResult = false; };

            // A cached password is written back into the box as plain text so that it shows as
            // masked characters, and that box takes focus with its text selected so typing
            // replaces it; with no cached password the user name field gets focus instead.
            if (viewModel.Password.Value != null && viewModel.Password.Value.Length > 0)
            {
                txbPassword.Password = viewModel.Password.Value.UnSecure();
                txbPassword.FocusAndSelectAll();
            }
            else
            {
                txbUsername.FocusAndSelectAll();
            }
        }

        /// <summary>
        /// Null when the data context is not an IModalViewModel.
        /// </summary>
        public IModalViewModel ViewModel => DataContext as IModalViewModel;
        public Window Window => this;
        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public SecureString SudoPassword { get; set; }

        public string SuUserName { get; set; }

        public SecureString SuPassword { get; set; }
        public string ElevationMethod {
            get => null;
            set => throw new NotImplementedException();
        }
        public void SetCachedPasswordDummy() { }
        /// <summary>
        /// This hides Window.Close rather than overriding it, so the view model is disposed only
        /// when Close is called through a LinuxCredentialsModal reference; a call through a plain
        /// Window reference skips Dispose. ViewModel must be non-null here.
        /// </summary>
        public new void Close()
        {
            ViewModel.Dispose();
            base.Close();
        }

        /// <summary>
        /// Only the exact, case-sensitive name "root" hides the superuser prompt; any other text
        /// leaves ShowSuperUserPrompt unchanged, so this handler never shows the prompt again.
        /// </summary>
        private void txtBlockText_TextChanged(object sender, RoutedEventArgs e) {
            if (ViewModel is SshLinuxCredentialsViewModel viewModel) {
                if (viewModel.UsernameText == "root") viewModel.ShowSuperUserPrompt = false;
                else return;
            }
            else {
                // This branch assumes the data context is a LinuxCredentialsViewModel; any other
                // type gives a null reference here.
                if((DataContext as LinuxCredentialsViewModel).UsernameText == "root") (DataContext as LinuxCredentialsViewModel).ShowSuperUserPrompt = false;
            }
        }
        private void pwdBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwdBoxPassword = (PasswordBox) sender;
            if (ViewModel is SshLinuxCredentialsViewModel viewModel) {
                // Equality with the shared dummy value marks the password as still the cached one.
                // All three password handlers write the same PasswordIsCached flag, so whichever
                // box was edited last decides it.
                viewModel.PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                viewModel.Password.Value = pwdBoxPassword.SecurePassword;
            }
            else {
                (DataContext as LinuxCredentialsViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                (DataContext as LinuxCredentialsViewModel).UsernamePassword.Value = pwdBoxPassword.SecurePassword;
            }
        }
        
        private void pwdBoxPassword_PasswordChangedSudo(object sender, RoutedEventArgs e)
        {
            var pwdBoxPassword = (PasswordBox) sender;
            if (ViewModel is SshLinuxCredentialsViewModel viewModel) {
                viewModel.PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                viewModel.SudoPassword.Value = pwdBoxPassword.SecurePassword;
                // Any sudo password disables the superuser fields, and clearing the box back to
                // length 0 enables them again. Together with the superuser handlers, which disable
                // sudo, this keeps one elevation route active at a time.
                viewModel.SuperUserEnabled = viewModel.SudoPassword.Value.Length == 0;
            }
            else {
                (DataContext as LinuxCredentialsViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                (DataContext as LinuxCredentialsViewModel).SudoPassword.Value = pwdBoxPassword.SecurePassword;
                (DataContext as LinuxCredentialsViewModel).SuperUserEnabled = (DataContext as LinuxCredentialsViewModel).SudoPassword.Value.Length == 0;
            }
        }
        private void pwdBoxPassword_PasswordChangedSuperUser(object sender, RoutedEventArgs e)
        {
            var pwdBoxPassword = (PasswordBox) sender;
            if (ViewModel is SshLinuxCredentialsViewModel viewModel) {
                viewModel.PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                viewModel.SuperUserPassword.Value = pwdBoxPassword.SecurePassword;
                // Sudo stays enabled only while both the superuser name and the superuser password
                // are empty; a name such as "admin" with an empty password still keeps sudo
                // disabled.
                viewModel.SudoEnabled = 
                    viewModel.SuperUserPassword.Value.Length == 0 && viewModel.SuperUserUsernameText.Length == 0;
            }
            else {
                (DataContext as LinuxCredentialsViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
                (DataContext as LinuxCredentialsViewModel).SuperUserPassword.Value = pwdBoxPassword.SecurePassword;
                (DataContext as LinuxCredentialsViewModel).SudoEnabled = 
                    (DataContext as LinuxCredentialsViewModel).SuperUserPassword.Value.Length == 0 && (DataContext as LinuxCredentialsViewModel).SuperUserUsernameText.Length == 0;
            }
        }

        /// <summary>
        /// Runs on superuser name edits, so the same both-empty rule is checked from the name side
        /// as well as from the password side.
        /// </summary>
        private void txtBlockText_TextChangedSuperUser(object sender, RoutedEventArgs e) {
            if (ViewModel is SshLinuxCredentialsViewModel viewModel) {
                viewModel.SudoEnabled = 
                    viewModel.SuperUserPassword.Value.Length == 0 && viewModel.SuperUserUsernameText.Length == 0;
            }
            else {
                (DataContext as LinuxCredentialsViewModel).SudoEnabled = 
                    (DataContext as LinuxCredentialsViewModel).SuperUserPassword.Value.Length == 0 && (DataContext as LinuxCredentialsViewModel).SuperUserUsernameText.Length == 0;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button press on the window body starts a drag, so the user can move the
            // dialog from anywhere on it.
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
