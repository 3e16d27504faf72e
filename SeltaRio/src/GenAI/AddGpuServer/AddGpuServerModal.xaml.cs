/*
 * Code-behind for a draggable modal that adds a GPU server. When the view model signals Yes, it
 * copies the address, the chosen protocol, the server and its local disks into public properties,
 * then sets the dialog result. Cancel sets a false result. Setting DialogResult closes the window
 * and returns that value from ShowDialog, so the caller reads the properties afterwards.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.GenAI.ServerDiscovery;
using DotNetPLog;

namespace SeltaRio.GenAI.AddGpuServer
{
    public partial class AddGpuServerModal : Window, IAddGpuServerModal
    {
        public AddGpuServerModal(IAddGpuServerViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
            DataContext = viewModel;

            // The values are copied before DialogResult is set, so they are in place when
            // ShowDialog returns true.
            viewModel.YesClicked += (sender, eventArgs) =>
            {
                AddedServerAddress = viewModel.Address.Value;
                CommunicationProtocol = viewModel.SelectedProtocol.TargetProtocol;
                AddedGpuServer = viewModel.AddedGpuServer;
                AddedLocalDisks = viewModel.AddedLocalDisks;
                DialogResult = true;
            };

            viewModel.CancelClicked += (sender, eventArgs) =>
            {
                DialogResult = false;
            };
        }

        public string AddedServerAddress { get; set; }

        public TargetProtocol CommunicationProtocol { get; set; }

        public GpuServerViewModel? AddedGpuServer { get; set; }

        public LocalDiskViewModel[]? AddedLocalDisks { get; set; }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;

        public Window Window => this;
        
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only for the left button, which WPF requires to be pressed during
            // DragMove.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
    }
}
