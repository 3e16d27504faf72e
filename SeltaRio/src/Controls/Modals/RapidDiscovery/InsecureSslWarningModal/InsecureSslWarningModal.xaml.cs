/*
 * Hosts the SSL warning view model in a window and turns the user's choice into a dialog result
 * plus a list of chosen device IDs. Continue leads to YesClicked, which copies the IDs of the
 * selected rows and closes with true. Cancel leads to CancelClicked, which clears the list and
 * closes with false. Closing the window any other way also runs Cancel.
 */
namespace SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for InsecureSslWarningModal.xaml
    /// </summary>
    public partial class InsecureSslWarningModal : Window, IInsecureSslWarningModal
    {
        private readonly IInsecureSslWarningViewModel _viewModel;

        public InsecureSslWarningModal(IInsecureSslWarningViewModel viewModel)
        {
            InitializeComponent();
            this.MouseDown += Window_MouseDown;

            _viewModel = viewModel;
            // The view model becomes the binding source for the XAML, while the typed field keeps
            // it available for the Closing check.
            DataContext = viewModel;

            viewModel.CancelClicked += (sender, eventArgs) =>
            {
                // A null list marks a cancelled dialog, which differs from an empty list when the
                // user continues with nothing checked.
                SelectedDevices = null;
                DialogResult = false;
            };

            viewModel.YesClicked += (sender, eventArgs) =>
            {
                // ToList takes a snapshot, so later changes to the rows do not alter the returned
                // IDs.
                SelectedDevices = viewModel.Devices
                    .Where(device => device.IsSelected)
                    .Select(device => device.Id)
                    .ToList();
                DialogResult = true;
            };
        }

        /// <summary>
        /// Gets the viewModel instance as IModalViewModel
        /// </summary>
        public IModalViewModel ViewModel => _viewModel;

        /// <summary>
        /// Gets the window instance.
        /// </summary>
        public Window Window => this;

        /// <summary>
        /// Gets or sets the list of selected device IDs.
        /// </summary>
        public IList<string> SelectedDevices { get; set; }

        public void Window_MouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            if (eventArgs.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs eventArgs)
        {
            // Any close that did not come from Continue, such as Alt+F4, is routed through Cancel.
            if (_viewModel != null && !_viewModel.UserConfirmed)
            {
                _viewModel.Cancel.Execute(null);
            }
        }
    }

    /// <summary>
    /// Factory class for creating Insecure SSL Warning modal dialogs.
    /// </summary>
    public static class InsecureSslWarningModalFactory
    {
        /// <summary>
        /// Creates a new insecure SSL warning modal instance configured to display the provided devices.
        /// </summary>
        /// <param name="devices">Insecure SSL devices to display.</param>
        /// <returns>Configured modal instance.</returns>
        public static IInsecureSslWarningModal Create(List<GartaTro.RapidDiscovery.Orchestrator.Common.RapidDiscoveryDevice> devices)
        {
            return new InsecureSslWarningModal(new Impl.InsecureSslWarningViewModel(devices));
        }
    }
}
