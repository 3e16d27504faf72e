/*
 * Warning window with no logic beyond loading its markup and dragging with the left mouse button;
 * excluded from coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.MessageModals;

[ExcludeFromCodeCoverage]
public partial class WarningModal
{
    public WarningModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }
    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove is called only for a left press, the one button it accepts.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
