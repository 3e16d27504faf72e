using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels.Collectors;

namespace SeltaRio.Controls.Windows.Collectors.NetApp
{
    /// <summary>
    /// Interaction logic for _ClusterSelectionControl.xaml
    /// </summary>
    public partial class _ClusterSelectionControl : WizardPanelControl
    {
        public _ClusterSelectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the secure password is copied into the view
        /// model.
        /// </summary>
        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwdBox = (PasswordBox)sender;

            // DataContext must be a ClusterSelectionViewModel, or this cast throws.
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel) this.DataContext;

            viewModel.Password.Value = pwdBox.SecurePassword;
      
        }

        /// <summary>
        /// The address box hands its focus changes to the view model's commands (the SSL check
        /// runs when the address loses focus).
        /// </summary>
        private void txtAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ClusterSelectionViewModel)?.ServerAddressGotFocusCommand?.Execute(null);
        }

        private void txtAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ClusterSelectionViewModel)?.ServerAddressLostFocusCommand?.Execute(null);
        }
    }
}
