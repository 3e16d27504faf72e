/*
 * Draggable directory-login dialog whose password box writes into an ADCredentialsViewModel, which
 * must be the data context, and records whether the box still holds the cached placeholder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels.Modals.CredentialsViewModels;

namespace SeltaRio.Controls.Modals.CredentialsModals
{
    /// <summary>
    ///     Interaction logic for ADCredentialsModal.xaml
    /// </summary>
    public partial class ADCredentialsModal : Window, ICredentialModal
    {
        public ADCredentialsModal() {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
        /// <summary>
        /// Fills the box with the shared dummy value, so a cached password shows as masked
        /// characters while the real secret stays out of the control.
        /// </summary>
        public void SetCachedPasswordDummy() {
            pwdBoxPassword.Password = SecureStringField.DummyValue;
        }
                private void pwdBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Any text equal to DummyValue counts as cached, including the same value typed by
            // hand.
            var pwdBoxPassword = (PasswordBox) sender;
            (DataContext as ADCredentialsViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
            (DataContext as ADCredentialsViewModel).Password.Value = pwdBoxPassword.SecurePassword;
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
