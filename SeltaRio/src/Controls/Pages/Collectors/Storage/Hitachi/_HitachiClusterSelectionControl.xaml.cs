/*
 * Hitachi (older flow) array page: address, login, configuration-only or with performance, and
 * the duration.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Pages.Collectors.Storage.Hitachi
{
    public partial class _HitachiClusterSelectionControl : WizardPanelControl
    {
        public _HitachiClusterSelectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the secure password is copied into the view
        /// model.
        /// </summary>
        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ClusterSelectionViewModel)DataContext).Password.Value = ((PasswordBox)sender).SecurePassword;
        }
    }
}
