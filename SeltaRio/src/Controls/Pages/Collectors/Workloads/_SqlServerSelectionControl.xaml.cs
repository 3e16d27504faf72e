/*
 * SQL Server connection step: server, authentication and credentials.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors.Workloads;

namespace SeltaRio.Controls.Pages.Collectors.Workloads
{
    public partial class _SqlServerSelectionControl : WizardPanelControl
    {
        public _SqlServerSelectionControl()
        {
            InitializeComponent();
        }

        private void pwdPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is SqlServerConnectionViewModel viewModel)
            {
                viewModel.Password.Value = ((System.Windows.Controls.PasswordBox)sender).SecurePassword;
            }
        }
    }
}
