/*
 * Window for adding a remote server. When the view model raises YesClicked, the window copies the
 * typed address and the selected protocol into AddedServerAddress and CommunicationProtocol, then
 * closes with DialogResult true. Cancel closes with false and leaves both properties at their
 * defaults. A left-button press drags the window.
 */
using System.Windows;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    /// <summary>
    /// Interaction logic for RemoteServerConnectionModal.xaml
    /// </summary>
    public partial class RemoteServerConnectionModal : Window, IRemoteServerConnectionModal
    {
        public string AddedServerAddress { get; set; }
        public TargetProtocol CommunicationProtocol { get; set; }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;

        public Window Window => this;

        public RemoteServerConnectionModal(IRemoteServerConnectionViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;

            DataContext = viewModel;

            // Both values are copied before DialogResult is set, because setting it closes the
            // window; SelectedProtocol must be non-null at this point.
            viewModel.YesClicked += (sender, eventArgs) => {
                AddedServerAddress = viewModel.Address.Value;
                CommunicationProtocol = viewModel.SelectedProtocol.TargetProtocol;
                DialogResult = true; 
            };
            viewModel.CancelClicked += (sender, eventArgs) => { DialogResult = false; };
        }

        bool? IModalWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IModalWindow.Show()
        {
            Show();
        }

        void IModalWindow.Close()
        {
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
    }
}
