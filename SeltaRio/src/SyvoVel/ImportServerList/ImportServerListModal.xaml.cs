/*
 * Code-behind for the server-list import dialog. It uses the view model as its DataContext, closes
 * itself with DialogResult true or false when the view model raises Yes or Cancel, and lets the
 * user drag the window with the left mouse button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using IModalViewModel = SeltaRio.Controls.Modals.IModalViewModel;
using IModalWindow = SeltaRio.Controls.Modals.IModalWindow;

namespace SeltaRio.SyvoVel.ImportServerList;

/// <summary>
/// Interaction logic for ImportServerListModal.xaml
/// </summary>
public partial class ImportServerListModal : IImportServerListModal
{
    #region Constructors

    public ImportServerListModal()
    {
        InitializeComponent();
        MouseDown += Window_MouseDown;
    }

    /// <summary>
    /// Chains to the parameterless constructor so the XAML is loaded and dragging is wired before
    /// the DataContext is set.
    /// </summary>
    public ImportServerListModal(IImportServerListViewModel viewModel)
        : this()
    {
        DataContext = viewModel;

        viewModel.YesClicked += (_, __) => DialogResult = true;
        viewModel.CancelClicked += (_, __) => DialogResult = false;
    }
    #endregion

    #region IModalWindow & IImportServerListModal
    public IModalViewModel ViewModel => DataContext as IModalViewModel;

    public Window Window => this;
    
    /// <summary>
    /// Works only for a window built through the view model constructor; otherwise ViewModel is
    /// null and this throws.
    /// </summary>
    public IReadOnlyList<IServerRowViewModel> SelectedServers => ((IImportServerListViewModel)ViewModel).SelectedServers;

    private void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // WPF's DragMove needs the left button held down, so other buttons are ignored.
        if (e.ChangedButton == MouseButton.Left)
            this.DragMove();
    }

    #endregion
}
