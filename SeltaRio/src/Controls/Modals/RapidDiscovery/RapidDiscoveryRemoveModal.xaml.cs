/*
 * Code-behind for the remove confirmation window; it only loads its XAML and makes the whole
 * window draggable with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery;

/// <summary>
///     Interaction logic for RapidDiscoveryRemoveModal.xaml
/// </summary>
/// <inheritdoc />
public partial class RapidDiscoveryRemoveModal : Window
{
    public RapidDiscoveryRemoveModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    // Drag functionality for custom window
    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
