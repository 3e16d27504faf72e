/*
 * Code-behind for the scan summary window: it loads the XAML and routes every MouseDown to
 * Window_MouseDown, which drags the window only for the left button, since DragMove needs that
 * button held.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery;

/// <summary>
///     Interaction logic for RapidDiscoveryScanSummaryModal.xaml
/// </summary>
/// <inheritdoc />
[ExcludeFromCodeCoverage]
public partial class RapidDiscoveryScanSummaryModal : Window
{
    public RapidDiscoveryScanSummaryModal()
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
