/*
 * Shows a waiting dialog bound to the given view model and closes it once the view model raises
 * yes, giving a true result, or no, giving a false one; the parameterless constructor only loads
 * the markup and makes the window draggable.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.PleaseWait;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class PleaseWaitModal : Window, IPleaseWaitModal
    {
        public PleaseWaitModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public PleaseWaitModal(IModalViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
            DataContext = viewModel;
            // Setting DialogResult closes a window that was opened with ShowDialog.
            viewModel.NoClicked += (sender, args) => { DialogResult = false; };
            viewModel.YesClicked += (sender, args) =>
            {
                // Invoke runs the assignment on the window's own thread, as WPF requires, even
                // when yes is raised on another thread.
                Dispatcher.Invoke(() =>
                {
                    DialogResult = true; return (bool?)true;
                });
            };
        }

        public IModalViewModel ViewModel => this.DataContext as IModalViewModel;

        public Window Window => this;

        #region BasicWindowFunctions
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
