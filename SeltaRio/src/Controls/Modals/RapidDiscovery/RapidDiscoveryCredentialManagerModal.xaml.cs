/*
 * Code-behind for a borderless credential manager window: it loads the XAML and hooks MouseDown so
 * that a left-button press anywhere on the window drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery;

/// <summary>
///     Interaction logic for RapidDiscoveryCredentialManagerModal.xaml
/// </summary>
/// <inheritdoc />
public partial class RapidDiscoveryCredentialManagerModal : Window
{
    public RapidDiscoveryCredentialManagerModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    // Drag functionality for custom window
    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove needs the left button held down, so other buttons are ignored.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
