/*
 * Window for the retry prompt. The view model's Yes and Cancel events set DialogResult to true or
 * false, which closes a window opened with ShowDialog and returns that value to the caller. A
 * left-button press anywhere on the window drags it.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.RetryErrorMessage
{
    /// <summary>
    /// Interaction logic for RetryErrorModal.xaml
    /// </summary>
    public partial class RetryErrorModal : Window, IRetryErrorMessageModal
    {
        /// <summary>
        /// Sets no DataContext, so ViewModel is null and no button is tied to a dialog result.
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

            viewModel.YesClicked += (sender, eventArgs) => { DialogResult = true; };
            viewModel.CancelClicked += (sender, eventArgs) => { DialogResult = false; };
        }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;

        public Window Window => this;

        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// These explicit interface members forward to the Window methods, so IModalWindow callers
        /// get WPF's normal modal and modeless behaviour.
        /// </summary>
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
    }
}
