/*
 * Generic user-name-and-password dialog. The constructor binds an ILoginCredentialsViewModel and
 * focuses the password box when a password is cached, or the user name field otherwise. Yes copies
 * the user name and password into the public properties and sets DialogResult true; Cancel sets it
 * false. The password handler serves both login view models and CredentialsViewModel.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels.Modals.CredentialsViewModels;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.Utility;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;

namespace SeltaRio.Controls.Modals.CredentialsModals
{
    /// <summary>
    ///     Interaction logic for CredentialsModal.xaml
    /// </summary>
    public partial class CredentialsModal : Window, ICredentialModal, ILoginCredentialsModal
    {
        public CredentialsModal() {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public CredentialsModal(ILoginCredentialsViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
            DataContext = viewModel;
            viewModel.YesClicked += (sender, eventArgs) =>
            {
                // The user name is read from the view model's UserName wrapper, not from a text
                // property as in the Linux dialog.
                UserName = viewModel.UserName.Value;
                Password = viewModel.Password.Value;
                DialogResult = true;
            };
            viewModel.CancelClicked += (sender, eventArgs) => { DialogResult = false; };

            // A non-empty cached password is restored into the box as plain text, and the box
            // takes focus with its text selected so typing replaces it.
            if (viewModel.Password.Value != null && viewModel.Password.Value.Length > 0)
            {
                pwdBoxPassword.Password = viewModel.Password.Value.UnSecure();
                pwdBoxPassword.FocusAndSelectAll();
            }
            else
            {
                txtUsername.FocusAndSelectAll();
            }
        }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;
        public Window Window => this;
        public string UserName { get; set; }

        public SecureString Password { get; set; }
        /// <summary>
        /// Puts the shared placeholder into the box, so a cached password appears as masked
        /// characters without its real value.
        /// </summary>
        public void SetCachedPasswordDummy() {
            pwdBoxPassword.Password = SecureStringField.DummyValue;
        }
        /// <summary>
        /// Hides Window.Close, so Dispose runs only when Close is called through a CredentialsModal
        /// reference; a data context that is not an IModalViewModel makes ViewModel null here.
        /// </summary>
        public new void Close()
        {
            ViewModel.Dispose();
            base.Close();
        }
        


        private void pwdBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwdBoxPassword = (PasswordBox) sender;
          // A login view model only receives the secure value and returns early; PasswordIsCached
          // is set only on the fallback path, which runs when this type test fails and requires
          // the data context to be a CredentialsViewModel.
          if (ViewModel is ILoginCredentialsViewModel viewModel) {
                viewModel.Password.Value = pwdBoxPassword.SecurePassword;
                return;
            }
            (DataContext as CredentialsViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
            (DataContext as CredentialsViewModel).Password.Value = pwdBoxPassword.SecurePassword;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
