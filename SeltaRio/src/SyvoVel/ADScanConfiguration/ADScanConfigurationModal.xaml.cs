/*
 * Hosts the AD scan options dialog. The constructor that takes a view model makes it the data
 * context and subscribes to its button events. On scan it copies the domain, server and both flags
 * into plain properties, then sets DialogResult to true, which ends ShowDialog so the caller can
 * read them. Cancel sets DialogResult to false. Close shuts the window, then disposes the view
 * model.
 */
using SeltaRio.Controls.Modals;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ADScanConfiguration
{
    /// <summary>
    /// Interaction logic for ADScanConfigurationModal.xaml
    /// </summary>
    public partial class ADScanConfigurationModal : Window, IADScanConfigurationModal
    {
        public ADScanConfigurationModal()
        {
            this.InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML is loaded and dragging is
        /// wired before the data context is set.
        /// </summary>
        public ADScanConfigurationModal(IADScanConfigurationViewModel viewModel) : this()
        {
            DataContext = viewModel;
            viewModel.YesClicked += (sender, eventArgs) => {
                Domain = viewModel.Domain.Value;
                ShouldPromptForCredentials = viewModel.PromptForCredentials.Value;
                ServersOnly = viewModel.ServersOnly.Value;
                ADServer = viewModel.ActiveDirectoryServer.Value;
                // The values are copied first because setting DialogResult closes a window opened
                // with ShowDialog. WPF throws here if the window was opened with Show.
                DialogResult = true;
            };
            viewModel.CancelClicked += (sender, eventArgs) => DialogResult = false;
        }

        public IModalViewModel ViewModel { get { return DataContext as IModalViewModel; } }

        public Window Window { get { return this; } }

        public string Domain
        {
            get;
            set;
        }

        public bool ShouldPromptForCredentials
        {
            get;
            set;
        }

        public bool ServersOnly
        {
            get;
            set;
        }

        public string ADServer
        {
            get;
            set;
        }

        public void Close()
        {
            Window.Close();
            ViewModel.Dispose();
        }

        /// <summary>
        /// Needed because WindowStyle is None and there is no title bar. DragMove only works while
        /// the left button is down, hence the check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        #region IModalWindow implementation

        bool? IModalWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IModalWindow.Show()
        {
            Show();
        }

        #endregion
    }
}
