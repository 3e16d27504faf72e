/*
 * Draggable dialog with a single sudo password box that writes into a SudoPasswordViewModel, the
 * required data context, and flags whether the box still holds the cached placeholder.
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
    ///     Interaction logic for SudoPasswordModal.xaml
    /// </summary>
    public partial class SudoPasswordModal : Window, ICredentialModal
    {
        public SudoPasswordModal() {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
        /// <summary>
        /// Shows a cached sudo password as masked placeholder characters instead of the real
        /// secret.
        /// </summary>
        public void SetCachedPasswordDummy() {
            pwdBoxPassword.Password = SecureStringField.DummyValue;
        }
        private void pwdBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The dummy comparison and the secure copy both run on every keystroke, so the view
            // model always matches the box.
            var pwdBoxPassword = (PasswordBox) sender;
            (DataContext as SudoPasswordViewModel).PasswordIsCached = pwdBoxPassword.Password == SecureStringField.DummyValue;
            (DataContext as SudoPasswordViewModel).Password.Value = pwdBoxPassword.SecurePassword;
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
