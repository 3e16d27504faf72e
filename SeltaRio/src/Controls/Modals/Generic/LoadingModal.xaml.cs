/*
 * Loading window that only builds its markup and can be dragged with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Generic;

public partial class LoadingModal
{
    public LoadingModal()
    {
        InitializeComponent();

        MouseDown += Window_MouseDown;
    }

    public void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Limited to left presses since DragMove needs that button held.
        if (e.ChangedButton == MouseButton.Left)
            DragMove();
    }
}
