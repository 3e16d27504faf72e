using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    /// <summary>
    /// Interaction logic for _CloudConnectionControl.xaml (the AWS and Azure connection step)
    /// </summary>
    public partial class _CloudConnectionControl : WizardPanelControl
    {
        public _CloudConnectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the secure secret is copied into the view model.
        /// </summary>
        private void pwdAccessKeySecret_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwdBox = (PasswordBox)sender;

            CloudConnectionViewModel viewModel = (CloudConnectionViewModel)this.DataContext;

            viewModel.AccessKeySecret.Value = pwdBox.SecurePassword;
        }
    }
}
