/*
 * Add-array step of the older array flows: address (with its certificate check), user name and
 * password, and the list of arrays connected so far.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _AddArrayControl : WizardPanelControl
    {
        public _AddArrayControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the secure password is copied into the view
        /// model.
        /// </summary>
        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((AddArrayViewModel)DataContext).Password.Value = ((PasswordBox)sender).SecurePassword;
        }
    }
}
