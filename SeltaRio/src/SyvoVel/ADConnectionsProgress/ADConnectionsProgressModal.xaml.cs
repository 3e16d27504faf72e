/*
 * Hosts the directory connection progress dialog. It binds to the given view model and closes
 * itself when the view model raises YesClicked; its own Close closes the window and then disposes
 * the view model. A left-button press drags the window.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.SyvoVel.LoginCredentials.Impl;

namespace SeltaRio.SyvoVel.ADConnectionsProgress
{
    /// <summary>
    /// Interaction logic for ADConnectionsProgressModal.xaml
    /// </summary>
    public partial class ADConnectionsProgressModal : Window, IADConnectionsProgressModal
    {
        public ADConnectionsProgressModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public ADConnectionsProgressModal(IADConnectionsProgressViewModel viewModel) : this()
        {
            DataContext = viewModel;
            viewModel.YesClicked += (sender, eventArgs) =>
            {
                Close();
                };
        }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;
        public Window Window => this;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// This hides Window.Close rather than overriding it, so a call made through a Window
        /// reference closes the window without disposing the view model.
        /// </summary>
        public new void Close()
        {
            Window.Close();
            ViewModel.Dispose();
        }
    }
}
