/*
 * Pure connection step: address, the credentials of the chosen collection method, configuration
 * or with performance, and the duration.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors.Storage.Pure
{
    public partial class _PureClusterSelectionControl : WizardPanelControl
    {
        public _PureClusterSelectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the secure password is copied into the view
        /// model.
        /// </summary>
        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PureClusterSelectionViewModel)DataContext).Password.Value = ((PasswordBox)sender).SecurePassword;
        }
    }
}
