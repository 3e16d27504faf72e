/*
 * Takes a storage array password from a PasswordBox and copies it as a SecureString into the
 * UnityServiceViewModel data context on every change; the window also drags with the left mouse
 * button.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.ViewModels.Modals.ConnectToArrayViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ConnectToArrayModals
{
    public partial class UnityServiceModal : Window, ICredentialModal
    {
        public UnityServiceModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The casts throw unless sender is a PasswordBox and DataContext is a
            // UnityServiceViewModel, and a null DataContext fails on the assignment.
            var pwdBox = (PasswordBox)sender;
            ((UnityServiceViewModel)DataContext).Password = pwdBox.SecurePassword;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        public void SetCachedPasswordDummy()
        {
        }
    }
}
