/*
 * Asks a yes or no question through a bound view model: the yes and no events set the dialog
 * result to true or false, closing the window, and ViewModel yields null when the data context
 * isn't an IModalViewModel.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.StopCollectorRun;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class StopCollectorModal : Window, IStopCollectorRunView
    {
        public StopCollectorModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the markup and drag handling are set up
        /// before the view model is bound.
        /// </summary>
        public StopCollectorModal(IStopCollectorRunViewModel viewModel) : this()
        {
            DataContext = viewModel;
            viewModel.NoClicked += (sender, args) => { DialogResult = false; };
            viewModel.YesClicked += (sender, args) => { DialogResult = true; };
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
