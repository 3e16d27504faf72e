/*
 * Error dialog whose buttons live in a view model: yes closes the window with a true result,
 * cancel with false. The parameterless constructor sets no data context, so ViewModel is null in
 * that case.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.ErrorMessage;

namespace SeltaRio.Controls.Modals.MessageModals;

public partial class ErrorModal : IErrorMessageModal
{
    public ErrorModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public ErrorModal(IErrorMessageViewModel viewModel)
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;

        DataContext = viewModel;

        viewModel.YesClicked += (sender, eventArgs) =>
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        };
        viewModel.CancelClicked += (sender, eventArgs) =>
        {
            DialogResult = false;
        };
    }

    /// <summary>
    /// Null when DataContext is unset or does not implement IModalViewModel.
    /// </summary>
    public IModalViewModel ViewModel => DataContext as IModalViewModel;

    public Window Window => this;

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
