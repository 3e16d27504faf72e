/*
 * Code-behind for the save prompt window; besides loading its XAML, it hooks MouseDown so that a
 * left-button press anywhere on the window starts a drag move.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery;

/// <summary>
///     Interaction logic for RapidDiscoverySavePromptModal.xaml
/// </summary>
/// <inheritdoc />
public partial class RapidDiscoverySavePromptModal : Window
{
    public RapidDiscoverySavePromptModal()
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
