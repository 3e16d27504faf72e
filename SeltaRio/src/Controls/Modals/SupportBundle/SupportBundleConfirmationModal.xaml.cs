/*
 * Window that loads its markup and can be moved by dragging it with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.SupportBundle;

public partial class SupportBundleConfirmationModal
{
    public SupportBundleConfirmationModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove needs the left button held down, so presses of other buttons are ignored.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
