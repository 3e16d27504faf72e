/*
 * Draggable window that shows discovery progress through its view model and hands out that view
 * model's reporter, so work running elsewhere can post progress to it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GartaTro.Collector.Common.Interfaces;
namespace SeltaRio.Controls.Modals.ProgressBar {
    /// <summary>
    /// Interaction logic for ProgressBarModal.xaml
    /// </summary>
    public partial class ProgressBarModal : Window, IProgressBarModal
    {
        private readonly IProgressBarViewModel _viewModel;

        public ProgressBarModal(IProgressBarViewModel viewModel)
        {
            // The data context is set before InitializeComponent, so XAML bindings resolve against
            // the view model as soon as they are created.
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
        public IModalViewModel ViewModel => DataContext as IModalViewModel;
        public Window Window => this;
        /// <summary>
        /// Reports posted here reach the view model's progress handler, which updates the bound
        /// percentage and message.
        /// </summary>
        public IProgress<IProgressDetails> ProgressReport => _viewModel.ProgressReport;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
