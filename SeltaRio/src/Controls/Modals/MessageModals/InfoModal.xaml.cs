/*
 * Info dialog driven by a view model, where the yes and cancel events close the window with a true
 * or false result. A window built with the parameterless constructor has no data context and no
 * closing handlers.
 */
using System.Windows;
using System.Windows.Input;
using SeltaRio.SyvoVel.InfoMessage;

namespace SeltaRio.Controls.Modals.MessageModals;

public partial class InfoModal : IInfoModal
{
    public InfoModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public InfoModal(IInfoModalViewModel viewModel)
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;

        DataContext = viewModel;

        viewModel.YesClicked += (sender, eventArgs) =>
        {
            // Assigning DialogResult ends ShowDialog for the caller, which then receives true.
            DialogResult = true;
        };
        viewModel.CancelClicked += (sender, eventArgs) =>
        {
            DialogResult = false;
        };
    }

    /// <summary>
    /// Yields null when the data context is missing or is of another type.
    /// </summary>
    public IModalViewModel ViewModel => DataContext as IModalViewModel;

    public Window Window => this;

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
