/*
 * Hosts the directory search results dialog. The window binds to the given view model and turns
 * its Yes and Cancel events into a true or false DialogResult, which closes a window shown with
 * ShowDialog and becomes that call's return value. A left-button press anywhere on the window
 * drags it.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.ADSearchResults
{
    /// <summary>
    /// Interaction logic for ADSearchResultsModal.xaml
    /// </summary>
    public partial class ADSearchResultsModal : Window, IADSearchResultsModal
    {
        public ADSearchResultsModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public ADSearchResultsModal(IADSearchResultsViewModel viewModel) : this()
        {
            DataContext = viewModel;
            viewModel.YesClicked += (sender, eventArgs) =>
            {
                // Setting DialogResult is valid only while the window was opened with ShowDialog;
                // on a window opened with Show, WPF throws.
                this.DialogResult = true;
            };
            viewModel.CancelClicked += (sender, eventArgs) =>
            {
                this.DialogResult = false;
            };
        }

        public IModalViewModel ViewModel => DataContext as IModalViewModel;
        public Window Window => this;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
