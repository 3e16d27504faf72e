/*
 * The cloud connection step of the AWS and Azure flows: key (client id), secret, and for Azure the
 * tenant and subscription. The secret goes to the view model as a SecureString, never as text.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    public partial class _CloudConnectionControl : WizardPanelControl
    {
        public _CloudConnectionControl()
        {
            InitializeComponent();
        }

        private void pwdAccessKeySecret_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is CloudConnectionViewModel viewModel)
            {
                viewModel.AccessKeySecret.Value = ((PasswordBox)sender).SecurePassword;
            }
        }
    }
}
