/*
 * Borderless WPF window for the retry dialog. Given a view model, the window makes it the data
 * context and turns its YesClicked and CancelClicked events into DialogResult true or false.
 * Setting DialogResult closes a window shown with ShowDialog. Because the window has no title bar,
 * pressing the left button anywhere on it drags it.
 */
using SeltaRio.Controls.Modals;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RetryErrorMessage
{
    /// <summary>
    /// Interaction logic for RetryErrorModal.xaml
    /// </summary>
    public partial class RetryErrorModal : Window, IRetryErrorMessageModal, IModalWindow
    {
        /// <summary>
        /// Leaves DataContext unset, so the bindings show nothing and ViewModel returns null.
        /// </summary>
        public RetryErrorModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public RetryErrorModal(IRetryErrorMessageViewModel viewModel)
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;

            DataContext = viewModel;

            viewModel.YesClicked += (sender, eventArgs) =>
            {
                // WPF throws InvalidOperationException when DialogResult is set on a window that
                // was not opened with ShowDialog.
                DialogResult = true;
            };

            viewModel.CancelClicked += (sender, eventArgs) =>
            {
                DialogResult = false;
            };
        }
        //Move window
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held down, which is why other buttons are
            // ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Returns null when the data context is missing or is not an IModalViewModel.
        /// </summary>
        public IModalViewModel ViewModel => DataContext as IModalViewModel;

        public Window Window => this;
    }
}
