/*
 * Window that loads its markup and moves when dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Pure;

public partial class PublicKeyModal
{
    public PublicKeyModal()
    {
        InitializeComponent();
        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Right and middle presses are ignored because DragMove works only with the left button
        // held.
        if (e.ChangedButton == MouseButton.Left)
        {
            DragMove();
        }
    }
}
